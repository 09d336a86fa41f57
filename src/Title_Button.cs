/*
 * Button with an icon sprite and translated label, set up either by Init from a string or by
 * assigning a gift type to Type; each renames the game object and sets the sprite and term. A
 * click runs action and then actionIndexEvent with the current Type, each only when set.
 */
using UnityEngine;

public class Title_Button : GUIButton {
	public UILabel iconName;
	public UISprite icon;
	public System.Action action = null;
	public System.Action<GiftBag.GiftType> actionIndexEvent = null;

	private GiftBag.GiftType type;
	// The label's term, set again in the current language each time the button shows
	private string term;
	public GiftBag.GiftType Type{
		get{
			return type;
		}
		set{
			type = value;
            this.name = "button_" + type;
			icon.spriteName = "icon_giftbag_"+type;
			term = "Gift_" + type;
			GUIUtils.SetTerm(iconName,term);
		}
	}
	
	public void Init(string str){
		this.name = str + "_Button";
		term = ("title_" + str).ToUpper();
		GUIUtils.SetTerm(iconName,term);
		icon.spriteName = "icon_" + str;
	}

	protected override void OnEnable(){
		base.OnEnable();
		if(term != null){
			GUIUtils.SetTerm(iconName,term);
		}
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
