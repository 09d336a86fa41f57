/*
 * Builds the title screen's row of buttons from a name-to-action map and centres the row through
 * the panel's transition positions. It also swaps the shared text atlas to a Chinese or English
 * version, and repeats the swap whenever the language changes. Start must fill the map before
 * creating the buttons, because the buttons are made by walking the map. The language handler is
 * removed on destroy, so the static event stops calling into this screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class UI_Title : GUIPiece
{
    Dictionary<string, Action> centerButtonActions;

    List<Title_Button> centernButtons;
    public GameObject TitleButton;
    public UIAtlas atlas_Text;
    public UIAtlas atlas_Text_CN;
    public UIAtlas atlas_Text_EN;
    int wide = 300;
    float height = -480;
    protected override void Start()
    {
        AddActions();
        InitCenterButton();
        SetText();
        LocManager.LanguageChanged += SetText;
        base.Start();
    }

    protected override void OnDestroy()
    {
        LocManager.LanguageChanged -= SetText;
        base.OnDestroy();
    }

    void InitCenterButton()
    {
        centernButtons = new List<Title_Button>();
        int index = 0;

        // Buttons are laid out left to right in the map's enumeration order. Each button gets its
        // key as its name and its action as its click handler.
        foreach (var actionItem in centerButtonActions)
        {
            var go = TransformUtils.Instantiate(TitleButton, transform);
            go.transform.localPosition = new Vector3(index * wide, 0, 0);
            go.transform.localScale = Vector3.one;
			go.layer=LayerMask.NameToLayer("NGUI");
            var tb = go.GetComponent<Title_Button>();
            tb.Init(actionItem.Key);
            tb.action = actionItem.Value;
            centernButtons.Add(tb);
            index++;
        }

        // This is half the button count, used to shift the row left by half its width. With five
        // buttons, amount is 2.5 and the shown x is -2.5 * 300 + 85 = -665.
        decimal amount = (decimal)index / 2;

        transform.GetComponent<GUITransition>().showPos = new Vector3(-(float)amount * wide + 85, -565, 0);
        transform.GetComponent<GUITransition>().hidePos = new Vector3(-(float)amount * wide + 85, -1000, 0);
    }

    void ClearTarget()
    {
        for (int i = 0; i < centernButtons.Count; i++)
        {
            if (centernButtons[i] != null)
                NGUITools.Destroy(centernButtons[i].gameObject);
        }
        centernButtons.Clear();
    }

    void AddActions()
    {
        centerButtonActions = new Dictionary<string, Action>();
        centerButtonActions.Add("exit", () => Yodo1AndroidManager.ShowExitGame());
        centerButtonActions.Add("about", () =>
        {
            var helpType = GUIPiece_Yodo1Help.Yodo1HelpType.Normal;
            // Builds on the "telecom3" channel get the special help layout; all other channels get
            // the normal one.
            if (Yodo1AndroidSDK.getChannelName().Equals("telecom3"))
            {
                helpType = GUIPiece_Yodo1Help.Yodo1HelpType.Special;
            }
            GUIPiece.Get<GUIPiece_Yodo1Help>().Init(helpType); GUIPiece.Get<GUIPiece_Yodo1Help>().Show();
        });
        if (Yodo1AndroidManager.isShowMoreGame())
        {
            centerButtonActions.Add("moregame_android", () => Yodo1AndroidManager.ShowMoreGame());  
        }
        centerButtonActions.Add("shop", () =>
        {
            Yodo1SDKManager.EventWithJson("SHOW_SHOP", "UI");  GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(GUIScreen.Get<GUIScreen_HubShop>(), "shop",false);
        });
        centerButtonActions.Add("versus", () => GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(GUIScreen.Get<GUIScreen_HubVersus>(), "versus",false));
    }

    bool AddUMengConfig()
    {
        bool addYodo1SDK = false;
        // The ContainsKey checks let this run more than once without Add throwing on a duplicate
        // key. The result is true only if at least one button was added.
        if (!centerButtonActions.ContainsKey("community") && UmengOnlineConfig.GetSwitchByKey(UmengOnlineConfig.SWITCH_COMMUNITY))
        {
            centerButtonActions.Add("community", () => KTManager.ShowKT());
            addYodo1SDK = true;
        }

        if (!centerButtonActions.ContainsKey("more") && UmengOnlineConfig.GetSwitchByKey(UmengOnlineConfig.SWITCH_MORE))
        {
            centerButtonActions.Add("more", () => Yodo1SDKManager.ShowYodo1BasicPromotion());
            addYodo1SDK = true;
        }
        return addYodo1SDK;
    }

    public void SetText()
    {
        string curLanguageType =  LocalizationManager.CurrentLanguage;
        // If no language is set yet, the current replacement atlas is left as it is.
        if (string.IsNullOrEmpty(curLanguageType))
            return;
        // Both sides are lowered, so the match ignores case. Every language other than Chinese
        // (PRC) gets the English atlas.
        if (curLanguageType.ToLower().Equals("Chinese (PRC)".ToLower()))
            atlas_Text.replacement = atlas_Text_CN;
        else
            atlas_Text.replacement = atlas_Text_EN;
    }
}
