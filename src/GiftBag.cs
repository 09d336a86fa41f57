/*
 * A purchasable gift-bag panel: Init picks the background texture and product for a gift type,
 * Click_Buy starts a store purchase, and the store's success or failure callback ends it. tempType
 * and tempProductId carry the choice from Init to the purchase, and m_hasClickBuy blocks repeat
 * purchases while one is pending. The handlers subscribe to StoreManager events just before buying
 * and unsubscribe on either outcome. A success updates save flags, swaps buttons on
 * GiftBag_Button, saves, synchronises, refreshes the hub GUI and hides the panel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class GiftBag : GUIPiece 
{
	/// <summary>
	/// GiftBag_Button.Init loops over these values as integers, so GiftTypeMax must stay last; here
	/// only QGiftBag and DayGiftBag get a texture and a product.
	/// </summary>
	public enum GiftType
	{
		QGiftBag = 0,
		LuxuryGiftBag ,
		DayGiftBag ,
		GiftTypeMax,
	}
	
	/// <summary>
	/// Product identifiers passed to ItemManager.FindProduct; LuxuryGiftBag has none in this class.
	/// </summary>
	public static readonly string productIdPaid_QGiftBag = "product_fresh";	
	public static readonly string productIdPaid_DayGiftBag = "product_daily_gift";
	
	public UITexture bg_texture;
	public GUITransition transition;
	public GameObject buttonBuy;
	public GUIButton buttonClose;
	
	private GiftType tempType;
	private string tempProductId;
	
	/// <summary>
	/// True while a purchase is pending; Click_Buy returns at once while it is set.
	/// </summary>
	[HideInInspector]
	public bool m_hasClickBuy;
	
	/// <summary>
	/// The buy button is wired through an NGUI UIEventTrigger added here, and the close button
	/// through its Clicked event.
	/// </summary>
	protected override void Awake ()
	{
		base.Awake();
		UIEventTrigger trigger = buttonBuy.gameObject.AddComponent<UIEventTrigger>();
		EventDelegate.Add( trigger.onClick ,Click_Buy);
		buttonClose.Clicked += ClickClose;
	}
	
	/// <summary>
	/// Unsubscribes first so a single purchase runs this handler once. A QGiftBag success marks it
	/// bought and replaces its button with the daily one; a DayGiftBag success stores the current
	/// time as QuitGameTime, so GameTools.IsPassDay reports false until the date changes. Other
	/// types skip the switch but are still saved, and the panel is still hidden.
	/// </summary>
	public void ProductSucceeded(string parm)
	{
		Singleton<StoreManager>.Instance.OnPurchaseProductSucceeded -= ProductSucceeded;
		Singleton<StoreManager>.Instance.OnPurchaseProductFailed -= ProductFailed;
		m_hasClickBuy = false;
		
		switch (tempType) 
		{
		case GiftType.QGiftBag:
			SaveGameManager.QGiftBag = true;
			GUIPiece.Get<GiftBag_Button>().RemoveButton(GiftType.QGiftBag);
			GUIPiece.Get<GiftBag_Button>().AddButton(GiftType.DayGiftBag);
			break;
		case GiftType.DayGiftBag:
			GUIPiece.Get<GiftBag_Button>().RemoveButton(GiftType.DayGiftBag);
			SaveGameManager.QuitGameTime = System.DateTime.Now.ToString();
			break;
		}

		// DayGiftBag, for example, gives the event name BUY_SUCCESS_DAYGIFTBAG.
		string suffix = "BUY_SUCCESS_" + tempType.ToString().ToUpper();//购买成功
		Yodo1SDKManager.EventWithJson(suffix,GetParentUI());
		
		SaveGameManager.Save();
		SaveGameManager.Synchronise(false);
		Singleton<GUIWorldHub>.Instance.UpdateGUI();
		Hide();
	}
		
	/// <summary>
	/// Only releases the handlers and the lock so the player can try again; the panel stays open.
	/// </summary>
	public void ProductFailed(string parm)
	{
		Singleton<StoreManager>.Instance.OnPurchaseProductSucceeded -= ProductSucceeded;
		Singleton<StoreManager>.Instance.OnPurchaseProductFailed -= ProductFailed;
		m_hasClickBuy = false;
	}
		
	public override bool OnBack()
	{
		Hide();
		return true;
	}
	
	protected override void OnShowing ()
	{
		base.OnShowing();
		transition.Show();
	}
	
	/// <summary>
	/// Only QGiftBag and DayGiftBag load a texture; for any other type the texture, product id and
	/// layout keep their previous values. A coroutine runs up to its first yield inside
	/// StartCoroutine, so the texture and tempProductId are already set when Init returns.
	/// </summary>
	public void Init(GiftType type)
	{
		string path = string.Empty;
		switch (type) 
		{
		case GiftType.QGiftBag:
			path = "Texture/bg_QGiftBag";
			StartCoroutine(LoadTexture(path , LoadQGiftBag));
			break;
		case GiftType.DayGiftBag:
			path = "Texture/bg_DayGiftBag";
			StartCoroutine(LoadTexture(path , LoadDayGiftBag));
			break;
		}
		tempType = type;
	}
	
	/// <summary>
	/// Loads synchronously through Resources.Load before the yield; the callback receives null if
	/// nothing is found at the path or the asset is not a Texture.
	/// </summary>
	private IEnumerator LoadTexture(string path , Action<Texture> actionEvent)
	{
		if(actionEvent != null)
		{
			actionEvent(Resources.Load(path) as Texture);
		}
		yield return new WaitForEndOfFrame();
	}
	
	/// <summary>
	/// Fixed sizes and offsets that fit each background image; tempProductId is assigned here
	/// rather than in Init, so it changes only for types that load a texture.
	/// </summary>
	private void LoadQGiftBag(Texture texture)
	{
		bg_texture.mainTexture = texture;
		bg_texture.width = 1240;
		bg_texture.height = 1104;
		bg_texture.transform.localPosition = new Vector3(0f,50f,0f);
		
		tempProductId = productIdPaid_QGiftBag;
		buttonBuy.transform.localPosition = new Vector3(0f,-660f,0f);
		buttonClose.transform.localPosition = new Vector3(700f,350f,0f);
	}
	
	private void LoadDayGiftBag(Texture texture)
	{
		bg_texture.mainTexture = texture;
		bg_texture.width = 1594;
		bg_texture.height = 826;
		bg_texture.transform.localPosition = new Vector3(0f,-50f,0f);
	
		tempProductId = productIdPaid_DayGiftBag;
		buttonBuy.transform.localPosition = new Vector3(0f,-650f,0f);
		buttonClose.transform.localPosition = new Vector3(770f,300f,0f);
	}
	
	/// <summary>
	/// Drops the texture reference before hiding.
	/// </summary>
	public void ClickClose(GUIButton button)
	{
		bg_texture.mainTexture = null;
		Hide();
	}
	
	public void Click_Buy()
	{
		if(m_hasClickBuy)
		{
			return;	
		}
		PurchaseProduct();
	}
	
	/// <summary>
	/// Subscribes and sets the lock before calling the store, so a result raised during
	/// PurchaseProduct itself is still handled; QGiftBag, for example, logs BUY_QGIFTBAG.
	/// </summary>
	private void PurchaseProduct()
	{
		Singleton<StoreManager>.Instance.OnPurchaseProductSucceeded += ProductSucceeded;
		Singleton<StoreManager>.Instance.OnPurchaseProductFailed += ProductFailed;
		
		string suffix = "BUY_"+tempType.ToString().ToUpper();//点击购买
		Yodo1SDKManager.EventWithJson(suffix,GetParentUI());

		m_hasClickBuy = true;
		Item_Product itemProduct = ItemManager.Instance.FindProduct(tempProductId);
		Singleton<StoreManager>.Instance.PurchaseProduct ( itemProduct,false,string.Empty);
	}
	
	/// <summary>
	/// Names the screen that hosts the gift buttons, for analytics; the result is an empty string
	/// for any other screen or when none is set.
	/// </summary>
	string GetParentUI ()
	{
		GUIScreen screen = GUIPiece.Get<GiftBag_Button>().GetParentUI<GUIScreen>();
		string Parent = string.Empty;
		if (screen is GUIScreen_Hub) {
						Parent = "GUIScreen_Hub";
				} else if (screen is GUIScreen_Title) {
						Parent = "GUIScreen_Title";
				}
		return Parent;
	}
}
