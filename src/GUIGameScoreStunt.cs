/*
 * Displays one stunt award. Setup fills in the localized stunt name, the points and an optional
 * flame icon, then starts a bounce on the name. AnimateMoveUp shifts the entry up by a given
 * spacing. AnimateAddPoints waits, fades everything out and reports the points. The points
 * callback runs once per Setup: during that fade, or from OnDisable if the entry is switched off
 * first. FinishedAnimating is raised at the very end, handing this entry back to its owner.
 */
using UnityEngine;
using System;
using System.Collections;

public class GUIGameScoreStunt : MonoBehaviour
{
    public UILabel nameText;
    public UILabel scoreText;
    public UISprite flameSprite;
    public Color nameTextColour = Color.yellow;
    public float nameTextStartScale = 0.75f;
    public Color scoreTextColour = Color.white;
    public int flameSpriteNameOffset = -80;
    public string[] flameLevelSpriteNames;

    /// <summary>
    /// Must be assigned before AnimateAddPoints completes, because it is invoked without a null
    /// check.
    /// </summary>
    public Action<GUIGameScoreStunt> FinishedAnimating;

    public int Points
    {
        get;
        private set;
    }

    public int Combo
    {
        get;
        private set;
    }
    
    // Get the last score text to move to the top
    public bool ShortAndSweet { get; set; }

    /// <summary>
    /// Receives the base points and the combo multiplier separately, not their product.
    /// </summary>
    public delegate void PointsAddedCallbackDelgate(int points, int combo);
    
    public PointsAddedCallbackDelgate Callback
    {
        get;
        private set;
    }
    
    private bool m_hasMovedUp;

    public void Setup(int points, int combo, string stuntName, bool ignited, PointsAddedCallbackDelgate callback)
    {
        transform.localScale = Vector3.one;
        m_hasMovedUp = false;

        Points = points;
        Combo = combo;
        ShortAndSweet = false;
        Callback = callback;

        // Setup Name
        nameText.enabled = true;
        nameText.color = nameTextColour;
        GUIUtils.SetTerm(nameText, stuntName);

        // The flame icon sits further left the wider the printed name is; a name 200 wide with the
        // default -80 puts it at x = -280.
        flameSprite.transform.localPosition = (Vector3)new Vector2(flameSpriteNameOffset - nameText.printedSize.x, 0);

        nameText.transform.localScale = Vector3.one * nameTextStartScale;

        // Setup Score
        scoreText.enabled = true;
        scoreText.color = scoreTextColour;
        scoreText.text = string.Format("+{0:N0}", points);
        scoreText.transform.localPosition = Vector3.zero;
        
        if (ignited)
        {
            FlamePowerup.Level ignitionLevel;

            if (Player.Instance && Player.Instance.FlamePowerup)
            {
                ignitionLevel = Player.Instance.FlamePowerup.IgnitionLevel;
            }
            else
            {
                ignitionLevel = FlamePowerup.Level.None;
            }

            // The sprite index is the level value minus one, clamped into the array. With two
            // names, a level value of 3 uses the second, and any value below 1 uses the first.
            flameSprite.spriteName = flameLevelSpriteNames[Mathf.Clamp((int)ignitionLevel - 1, 0, flameLevelSpriteNames.Length - 1)];
            flameSprite.enabled = true;
        }
        else
        {
            flameSprite.enabled = false;
        }

        // Start Animating
        m_hasMovedUp = false;

        // Stops move or scale tweens on the root that are left over from an earlier use of this
        // entry.
        Go.killAllTweensWithTarget(transform);

        // The root starts shrunk; AnimateAddPoints restores it, either with a tween after a move
        // up or instantly.
        transform.localScale = Vector3.one * nameTextStartScale;

        Go.to(nameText.transform, 0.5f, new GoTweenConfig()
            .setEaseType(GoEaseType.BounceOut)
            .scale(1.25f)
        );
    }

    public void AnimateMoveUp(int spacing)
    {
        // The true flag makes the move relative, so each call adds another spacing step to the
        // current position.
        Go.to(transform, 0.4f, new GoTweenConfig()
            .setEaseType(GoEaseType.QuadInOut)
            .localPosition(new Vector3(0, spacing), true)
        );

        m_hasMovedUp = true;
    }

    public void AnimateAddPoints()
    {
        StartCoroutine(AnimateAddPointsInternal());
    }

    public IEnumerator AnimateAddPointsInternal()
    {
        // An entry that has moved up only eases back to full size; otherwise the name gets a fresh
        // bounce.
        if (m_hasMovedUp)
        {
            Go.to(transform, 0.5f, new GoTweenConfig()
                .setEaseType(GoEaseType.QuadInOut)
                .scale(1)
            );
        }
        else
        {
            transform.localScale = Vector3.one;
            nameText.transform.localScale = Vector3.one;

            Go.killAllTweensWithTarget(nameText.transform);

            Go.to(nameText.transform, 0.5f, new GoTweenConfig()
                .setEaseType(GoEaseType.BounceOut)
                .scale(1.25f)
            );
        }

        // ShortAndSweet skips the one second hold so the fade starts right away.
        float duration = ShortAndSweet ? 0.0f : 1.0f;
        
        // Wait
        float startTime = Time.time;
        
        while (Time.time - startTime < duration)
        {
            yield return null;
        }

        // Fade Text And Icon
        
        Color nameTextEndColour = nameTextColour;
        nameTextEndColour.a = 0;
        Go.to(nameText, 0.5f, new GoTweenConfig()
            .setEaseType(GoEaseType.QuadInOut)
            .colorProp("color", nameTextEndColour)
        );

        // If we have combo then show combo score
        if (Combo > 1)
        {
            // For example, 250 points with combo 3 now reads "+750"; a combo of 0 or 1 keeps the
            // base amount.
            scoreText.text = string.Format("+{0:N0}", Points * Combo);
        }

        Color scoreTextEndColour = scoreTextColour;
        scoreTextEndColour.a = 0;
        Go.to(scoreText.transform, 0.4f, new GoTweenConfig()
            .setEaseType(GoEaseType.QuadInOut)
            .localPosition(new Vector3(0, 80), true)
        );
        Go.to(scoreText, 0.4f, new GoTweenConfig()
            .setEaseType(GoEaseType.QuadInOut)
            .colorProp("color", scoreTextEndColour)
        );

        // The callback fires partway through the 0.4 second score fade, and FinishedAnimating only
        // after it has ended (0.1 + 0.3 seconds).
        yield return new WaitForSeconds(0.1f);
        
        PointsAdded();

        // Wait for the text to fade out
        yield return new WaitForSeconds(0.3f);
        
        FinishedAnimating(this);
    }

    private void PointsAdded()
    {
        // Clearing Callback makes this run at most once per Setup, whether it is reached from the
        // coroutine or from OnDisable.
        if (Callback != null)
        {
            Callback(Points, Combo);
            Callback = null;
        }
    }

    private void OnDisable()
    {
        // Credits the points even if the entry is turned off before its animation gets that far.
        // It then stops every tween and the coroutine, so a disabled entry never raises
        // FinishedAnimating.
        PointsAdded();
        nameText.enabled = false;
        scoreText.enabled = false;

        Go.killAllTweensWithTarget(transform);
        Go.killAllTweensWithTarget(nameText);
        Go.killAllTweensWithTarget(nameText.transform);
        Go.killAllTweensWithTarget(scoreText);
        Go.killAllTweensWithTarget(scoreText.transform);

        StopAllCoroutines();
    }
}
