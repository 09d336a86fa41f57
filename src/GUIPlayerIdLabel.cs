/*
 * Each time the component is enabled, fills the label with a translated term that includes the
 * last player id when logged in, and clears it otherwise.
 */
using UnityEngine;

public class GUIPlayerIdLabel : MonoBehaviour
{
    public UILabel label;
    public string text = "SETTINGS_PLAYER";
    
    private void OnEnable()
    {
        if (OnlineManager.Instance && OnlineManager.Instance.IsLoggedIn)
        {
            GUIUtils.SetTerm(label, text, OnlineManager.Instance.LastPlayerId);
        }
        else
        {
            label.text = string.Empty;
        }
    }
}
