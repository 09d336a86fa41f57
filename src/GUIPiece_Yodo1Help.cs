/*
 * Help panel showing the app version through a translated format string, with an optional extra
 * description section; it closes by its button or Back.
 */
using UnityEngine;

public class GUIPiece_Yodo1Help : GUIPiece
{
    public GUIButton m_closeButton;
    public UILabel m_version;
    public UILabel m_invokeDes;
    public UISprite m_bg;
    public enum Yodo1HelpType
    {
        Normal, Special
    }
    protected override void Awake()
    {
        base.Awake();
        m_closeButton.Clicked += CloseDelegate;
    }
    public void Init(Yodo1HelpType type)
    {
         m_version.text =string.Format( GUIUtils.GetTermTranslation("VALDEDOR_HELP_VERSION_DES"),AppInfo.Version);
         // Special grows the background by the description's height, e.g. 600 + 120 = 720; Normal
         // keeps 600 and hides the description.
         m_bg.height = 600 + (type.Equals(Yodo1HelpType.Special) ? m_invokeDes.height : 0);
        m_invokeDes.gameObject.SetActive(type.Equals(Yodo1HelpType.Special));
    }

    void CloseDelegate(GUIButton button)
    {
        Hide();
    }

    public override bool OnBack()
    {
        Hide();
        return true;
    }
}
