/*
 * Shows a star that is empty, full or partly filled from a count. Setup(bool, bool) gives a plain
 * empty or full star. The count overloads compare current against maximum stars and turn on each
 * fill piece whose threshold the ratio reaches.
 */
using System;
using UnityEngine;

public class GUIElement_CommonStar : GUIElement_Base
{
    [Serializable]
    public struct Piece
    {
        public float fillThreshold;

        public UISprite sprite;
    }

    public UISprite emptySprite;

    public Piece[] pieces;

    public UISprite filledSprite;

    public GameObject glowObject;

    public UILabel countLabel;

    public void Setup(bool filled, bool glowWhenFilled)
    {
        emptySprite.enabled = !filled;
        filledSprite.enabled = filled;
        // Glow needs both a filled star and glowWhenFilled; all fill pieces are hidden.
        glowObject.SetActive(filled && glowWhenFilled);
        for (int i = 0; i < pieces.Length; i++)
        {
            pieces[i].sprite.enabled = false;
        }
    }

    public void Setup(Item item)
    {
        // An item with a zero maximum leaves the star untouched, whereas the int overload hides
        // it.
        int maxStars = item.MaxStars;
        if (maxStars > 0)
        {
            int currentStars = item.CurrentStars;
            Setup(currentStars, maxStars);
        }
    }

    public void Setup(int currentStars, int maxStars)
    {
        if (maxStars > 0)
        {
            if ((bool)countLabel)
            {
                countLabel.text = StringUtils.Concat(currentStars.ToString(), "/", maxStars.ToString());
            }
            // Only an exact match counts as full; a count above the maximum takes the partial path
            // with a ratio above one, which shows every piece.
            if (currentStars == maxStars)
            {
                filledSprite.enabled = true;
                emptySprite.enabled = false;
                glowObject.SetActive(true);
            }
            else
            {
                filledSprite.enabled = false;
                emptySprite.enabled = true;
                // For 3 of 5 stars the ratio is 0.6, so pieces with thresholds up to 0.6 are
                // shown.
                float fillRatio = (float)currentStars / (float)maxStars;
                for (int i = 0; i < pieces.Length; i++)
                {
                    pieces[i].sprite.enabled = (fillRatio >= pieces[i].fillThreshold);
                }
                glowObject.SetActive(false);
            }
            base.gameObject.SetActive(true);
        }
        else
        {
            base.gameObject.SetActive(false);
        }
    }
}
