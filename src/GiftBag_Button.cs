/*
 * Floating gift-bag buttons on a host screen: Init, run from Awake, creates one button for each
 * gift type the save data still allows, and a click opens the matching panel and logs an analytics
 * event. buttonList maps each type to its Title_Button and is shared by the layout, particle
 * toggling and shake timer. Adding or removing a button lays all the buttons out again under the
 * transition. The host screen has to be set through SetParenScreentUI before clicks here and
 * GiftBag's analytics can name it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GiftBag_Button : GUIPiece
{
	public GUITransition transition;
	public GameObject buttonSrc;
	
	private Dictionary<GiftBag.GiftType , Title_Button > buttonList;
	private GUIScreen ScreenUI;
	/// <summary>
	/// Flipped by Shake each period, so the icons alternate between rocking and resting.
	/// </summary>
	private bool act;
	/// <summary>
	/// Vertical step between slots; it is negative, so the second slot sits below the first.
	/// </summary>
	private float btnGap = -300f;
	/// <summary>
	/// Tween length in seconds; a value of zero or less makes AddRotation snap to the end pose and
	/// disable the tween.
	/// </summary>
	private float duration = 0.08f;

    protected override void Awake()
    {
        base.Awake();
		Init();
    }
	
	protected override void OnShowing ()
	{
		base.OnShowing ();
		transition.Show();
		ParticleActive(true);
	}
	
	protected override void OnHiding ()
	{
		base.OnHiding();
		ParticleActive(false);
	}
	
	/// <summary>
	/// Finds the FX_Burst_Ring child that LoadParticle attaches; GetComponentsInChildren includes
	/// the object itself, so the root system is switched in the loop and again after it.
	/// </summary>
	private void ParticleActive (bool act)
	{
		foreach(Title_Button btn in buttonList.Values)
		{
			GameObject go = btn.transform.FindChild("FX_Burst_Ring").gameObject;
			ParticleSystem[] particals = go.GetComponentsInChildren<ParticleSystem>();
			if (particals != null) {
				for (int j = 0; j < particals.Length; j++) {
					particals[j].enableEmission = act;
					if(!act)particals[j].Clear();	
				}
			}
			ParticleSystem particle = go.GetComponent<ParticleSystem>();
			if(!act)particle.Clear();
			particle.enableEmission = act;
			go.SetActive(act);
		}
	}
	
	/// <summary>
	/// Skips QGiftBag once bought, DayGiftBag unless QGiftBag is bought and a new day has passed,
	/// and LuxuryGiftBag once IsNobilityGift is set; a fresh save shows only QGiftBag and
	/// LuxuryGiftBag.
	/// </summary>
	private void Init()
	{
		buttonList = new Dictionary<GiftBag.GiftType, Title_Button>();
		GiftBag.GiftType type = GiftBag.GiftType.QGiftBag;
		for (int i = 0; i < (int)GiftBag.GiftType.GiftTypeMax; i++) 
		{
			type = (GiftBag.GiftType)i;
			if(SaveGameManager.QGiftBag && type == 0)
				continue;
			
			if(type == GiftBag.GiftType.DayGiftBag
			&& (!GameTools.IsPassDay() || !SaveGameManager.QGiftBag))
				continue;
			
			if(SaveGameManager.IsNobilityGift && type == GiftBag.GiftType.LuxuryGiftBag)
			{
				continue;
			}
			AddButton(type);
		}
		
		UpdateButtonsPos();
	}
	
	/// <summary>
	/// Throws KeyNotFoundException if the type has no button; the button is deactivated first
	/// because Destroy only takes effect at the end of the frame.
	/// </summary>
	public void RemoveButton(GiftBag.GiftType type)
	{
		Title_Button obj = buttonList[type];
		obj.gameObject.SetActive(false);
		GameObject.Destroy(obj.gameObject);
		
		buttonList.Remove(type);
		UpdateButtonsPos();
	}

	/// <summary>
	/// A duplicate type throws ArgumentException at buttonList.Add, after the object is already
	/// instantiated. LoadParticle runs to its yield inside StartCoroutine, so the FX child exists
	/// before the next line runs; starting it by name ties the call to that method name.
	/// </summary>
	public void AddButton(GiftBag.GiftType type)
	{
		GameObject obj = GameObject.Instantiate(buttonSrc) as GameObject;
		obj.layer = LayerMask.NameToLayer("NGUI");

		Title_Button titleButton = obj.GetComponent<Title_Button>();
		titleButton.Type = type;
		
		AddRotation(titleButton.icon.gameObject);
		StartCoroutine("LoadParticle", obj.transform);
		
		buttonList.Add(type , titleButton);
		UpdateButtonsPos();
	}
	
	private IEnumerator LoadParticle(Transform parent)
	{
		GameObject ParticleObj = GameObject.Instantiate(Resources.Load("FX/FX_Burst_Ring")) as GameObject;
		ParticleObj.transform.parent = parent;
		ParticleObj.name = "FX_Burst_Ring";
		yield return new WaitForEndOfFrame();
	}
	
	
	/// <summary>
	/// Reparents every button under the transition and places it by type: QGiftBag or DayGiftBag in
	/// slot 0 at y 0, LuxuryGiftBag in slot 1 at y -300; each click handler is also set again.
	/// </summary>
	private void UpdateButtonsPos()
	{
		float x = 0f;
		float y = 0f;
		float z = 0f;
		int index = 0;
		foreach(KeyValuePair<GiftBag.GiftType , Title_Button> tempButton in buttonList)
		{
			Title_Button button = tempButton.Value;
			button.transform.parent = transition.transform;
			button.transform.localScale = Vector3.one;
			
			switch (tempButton.Key) 
			{
				case GiftBag.GiftType.QGiftBag:
				case GiftBag.GiftType.DayGiftBag:
					index = 0;
					break;
				case GiftBag.GiftType.LuxuryGiftBag:
					index = 1;
					break;
				default:
					break;
			}
			y = index * btnGap;
			index ++;
			button.transform.localPosition = new Vector3(x,y,z);
			button.actionIndexEvent = OnButtonClick;
		}
	}
	
	/// <summary>
	/// Parent stays empty when no host screen is set or it is another type; the panel is shown
	/// before Init, and DayGiftBag, for example, logs OPEN_DAYGIFTBAG.
	/// </summary>
	private void OnButtonClick( GiftBag.GiftType type )
	{
		string Parent = string.Empty;
		string suffix = string.Empty;
		if(ScreenUI is GUIScreen_Hub){
			Parent = "GUIScreen_Hub";
		}
		else if(ScreenUI is GUIScreen_Title){
			Parent = "GUIScreen_Title";
		}
		
		switch (type) 
		{
		case GiftBag.GiftType.QGiftBag:
		case GiftBag.GiftType.DayGiftBag:
			GiftBag giftbag = GUIPiece.Get<GiftBag>();
			giftbag.Show();
			giftbag.Init(type);
			suffix = "OPEN_"+type.ToString().ToUpper();
			break;
		case GiftBag.GiftType.LuxuryGiftBag:
			GUIPiece.Get<GUIPiece_NobilityGift>().Show();
			GUIPiece.Get<GUIPiece_NobilityGift>().EventWithJson(Parent);
			suffix = "OPEN_NOBILITYGIFT";
			break;
		}
		Yodo1SDKManager.EventWithJson(suffix,Parent);
	}
	
	public Title_Button GetButton( GiftBag.GiftType type )
	{
		if (buttonList.ContainsKey(type)) {
			return buttonList[type];	
		}
		return null;
	}
	
	public void SetParenScreentUI<T>(T t) where T:GUIScreen
	{
		ScreenUI = t as GUIScreen;
	}
	
	/// <summary>
	/// Casts the stored screen directly, so it throws InvalidCastException when T does not match
	/// the stored screen's actual type.
	/// </summary>
	public T GetParentUI<T>() where T:GUIScreen
	{
		if(ScreenUI is GUIScreen){
			return (T)ScreenUI;
		}
		else{
			return null;	
		}
	}
	
	/// <summary>
	/// Rocks the icon about z between 15 and -10 degrees, and restarts one repeating Shake every
	/// 1.5 seconds that all buttons share, so each added button resets the timer.
	/// </summary>
	private void AddRotation(GameObject go)
	{
        TweenRotation rotation = UITweener.Begin<TweenRotation>(go, duration);
        rotation.from = new Vector3(0f, 0f, 15f);
        rotation.to = new Vector3(0f, 0f, -10f);
        rotation.style = UITweener.Style.PingPong;
		if(duration <= 0f)
		{
			rotation.Sample(1f, true);
			rotation.enabled = false;
		}
		CancelInvoke("Shake");
		InvokeRepeating("Shake", 1.5f, 1.5f);
	}
	
	/// <summary>
	/// Every 1.5 seconds this either enables each icon's tween or disables it and zeroes the
	/// rotation, so the icons rock for 1.5 seconds and then rest for 1.5 seconds.
	/// </summary>
	private void Shake()
	{
		act = !act;
		foreach(Title_Button btn in buttonList.Values)
		{
			btn.icon.GetComponent<TweenRotation>().enabled = act;
			if(!act)
				btn.icon.transform.localEulerAngles = Vector3.zero;
		}
	}
}
