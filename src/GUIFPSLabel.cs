/*
 * Shows 1 / deltaTime as the frame rate, so 0.02 seconds reads "50 FPS"; zero-length frames keep
 * the previous text.
 */
using UnityEngine;

public class GUIFPSLabel : MonoBehaviour
{
    public UILabel label;

    private void LateUpdate()
    {
        if (Time.deltaTime > Mathf.Epsilon)
        {
            label.text = string.Format("{0:0} FPS", 1f / Time.deltaTime);
        }
    }
}
