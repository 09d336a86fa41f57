using UnityEngine;

public class Title_Button : GUIButton {
	public UILabel iconName;
	public UISprite icon;
	public System.Action action = null;
	public System.Action<GiftBag.GiftType> actionIndexEvent = null;

	private GiftBag.GiftType type;
	public GiftBag.GiftType Type{
		get{
			return type;
		}
		set{
			type = value;
            this.name = "button_" + type;
			icon.spriteName = "icon_giftbag_"+type;
			string str = "Gift_" + type;
			GUIUtils.SetTerm(iconName,str);
		}
	}
	
	public void Init(string str){
		this.name = str + "_Button";
		string str1 = "title_" + str;
		GUIUtils.SetTerm(iconName,str1.ToUpper());
		icon.spriteName = "icon_" + str;
	}

	public void OnClick(){	
		if(action != null){
			action ();
		}
		if(actionIndexEvent != null)
		{
			actionIndexEvent(Type);
		}
	}

	private string SetIcon(string str,bool lbl){
		string name = string.Empty;
		name = "icon_" + str;
		return name;
	}
}
