/*
 * An animation event target whose StartTrick forwards to the tutorial trick GUI piece.
 */
using UnityEngine;

public class Yodo1TutorialAnimatorEventHandler : MonoBehaviour 
{

    #region EventAnimator
    private void StartTrick()
    {
        GUIPiece.Get<GUIPiece_Yodo1TutorialTrick>().StartTrick();
    }
    #endregion
}
