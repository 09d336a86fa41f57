/// <summary>
/// Shows a modal tip with a title, a translated description and either one button or a confirm and
/// cancel pair, running the matching callback and then hiding. ShowTip sets up the buttons from
/// ETipType and stores the callbacks; SetLabel lets a caller switch to the alternate nextTitle
/// label, which the next ShowTip switches back.
/// </summary>
public class GUIPiece_Tip : GUIPiece
{
    public enum ETipType
    {
        singleButton,
        doubleButton,
        buyButton
    }

    public UILabel nextTitle;
    UILabel Copy;

    public UILabel titleLabel;
    public UILabel desLabel;

    public GUIButton doButton;
    public GUIButton SureButton;
    public GUIButton CancelButton;

    public GUITransition transition;

    public delegate void delegateDo();
    delegateDo ClickSureBack;
    delegateDo ClickCancelBack;

    protected override void Awake()
    {
        base.Awake();
        doButton.Clicked += ClickDo;
        SureButton.Clicked += ClickSure;
        CancelButton.Clicked += ClickCancel;
        Copy = new UILabel();
        // Copy keeps the original titleLabel reference so ShowTip can restore it.
        Copy = titleLabel;
    }
    public override bool OnBack()
    {
        Hide();
        return true;
    }

    protected override void OnShowing()
    {
        base.OnShowing();
        transition.Show();
    }

    /// <summary>
    /// Calls OnShowing directly, which plays the show transition. singleButton shows only doButton;
    /// doubleButton and buyButton show Sure and Cancel, with Sure labelled SURE or BUY.
    /// </summary>
    public void ShowTip(string title, string des, delegateDo CallSure, delegateDo CallCancel = null, ETipType type = ETipType.singleButton)
    {
        OnShowing();
        bool _isShow = false;
        titleLabel = Copy;

        NGUITools.SetActive(nextTitle.gameObject, false);
        NGUITools.SetActive(titleLabel.gameObject, true);

        switch (type)
        {
            case ETipType.singleButton:
                _isShow = false;
                break;
            case ETipType.doubleButton:
                NGUITools.SetActive(SureButton.gameObject, true);
                GUIUtils.SetTerm(SureButton.contentLabels[0], "SURE");
                _isShow = true;
                break;
            case ETipType.buyButton:
                NGUITools.SetActive(SureButton.gameObject, true);
                GUIUtils.SetTerm(SureButton.contentLabels[0], "BUY");
                _isShow = true;
                break;
        }

        NGUITools.SetActive(doButton.gameObject, !_isShow);
        NGUITools.SetActive(SureButton.gameObject, _isShow);
        NGUITools.SetActive(CancelButton.gameObject, _isShow);

        // A null or empty title blanks titleLabel, and nextTitle keeps its previous text.
        if (!string.Empty.Equals(title) && title != null)
        {
            GUIUtils.SetTerm(titleLabel, title);
            GUIUtils.SetTerm(nextTitle, title);
        }
        else
        {
            titleLabel.text = string.Empty;
        }
        // The description is a term key, replaced by its translation.
        desLabel.text = ReplaceLine(des);
        ClickSureBack = CallSure;
        ClickCancelBack = CallCancel;
    }


    public UILabel SetLabel()
    {
        NGUITools.SetActive(nextTitle.gameObject, true);
        NGUITools.SetActive(titleLabel.gameObject, false);
        return nextTitle;
    }

    string ReplaceLine(string str)
    {
        string replaceStr = GUIUtils.GetTermTranslation(str);
        return replaceStr;
    }


    /// <summary>
    /// The single button runs the same confirm callback as Sure.
    /// </summary>
    void ClickDo(GUIButton button)
    {
        if (ClickSureBack!=null)
        {
            ClickSureBack();
        }
        Hide();
    }

    void ClickSure(GUIButton button)
    {
        if (ClickSureBack != null)
        {
            ClickSureBack();
        }
        Hide();
    }

    /// <summary>
    /// A null cancel callback, the ShowTip default, just hides.
    /// </summary>
    void ClickCancel(GUIButton button)
    {
        if (ClickCancelBack != null)
        {
            ClickCancelBack();
        }
        Hide();
    }
}
