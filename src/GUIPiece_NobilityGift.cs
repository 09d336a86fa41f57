/*
 * Popup offering the nobility gift purchase. Buying shows a loading piece and subscribes to the
 * store's success and failure events for that purchase only; each handler unsubscribes both before
 * acting. On success the IsNobilityGift flag is set, saved and synchronised, and the open shop or
 * game-over screen is updated. The luxury gift button is also removed, and the analytics events
 * carry the label stored earlier through EventWithJson.
 */
using UnityEngine;

public class GUIPiece_NobilityGift : GUIPiece
{
	public GUIButton buyButton;
	public GUIButton closeButton;
	public UITexture giftTexture;
	/// <summary>
	/// Label sent with the analytics events; stays null unless EventWithJson is called before a
	/// purchase.
	/// </summary>
	private string eventlabel;

	protected override void Awake ()
	{
		base.Awake ();
		buyButton.Clicked += OnBuyClick;
		closeButton.Clicked += CloseClick;
	}

	protected override void OnShowing ()
	{
		base.OnShowing ();
		// Loaded on show and dropped on hide, so the popup holds no texture reference while
		// hidden.
		giftTexture.mainTexture = Resources.Load("Texture/yodo1_nobility_Gift")as Texture;
	}

	protected override void OnHiding ()
	{
		base.OnHiding ();
		giftTexture.mainTexture = null;
	}

	/// <summary>
	/// Back input closes the popup and reports the back press as handled.
	/// </summary>
	public override bool OnBack ()
	{
		Hide();
		return true;
	}
		
	private void OnBuyClick(GUIButton button){
		Yodo1SDKManager.EventWithJson("BUY_NOBILITYGIFT",eventlabel);
		Item_Product product = ItemManager.Instance.FindProduct("product_nobility_gift");
		GUIPiece.Get<GUIPiece_Yodo1Loading>().Show();
		// Handlers are attached per click and detached by whichever result handler runs.
		StoreManager.Instance.OnPurchaseProductFailed +=  OnPurchaseProductFailed;
		StoreManager.Instance.OnPurchaseProductSucceeded +=  OnPurchaseProductSucceeded;
		StoreManager.Instance.PurchaseProduct(product, false, string.Empty);
	}

	public void CloseClick(GUIButton button)
	{
		GUIPiece.Get<GUIPiece_NobilityGift>().Hide();
	}
	/// <summary>
	/// Only stores the label used by the later analytics events; sends nothing itself.
	/// </summary>
	public void EventWithJson(string label)
	{
		eventlabel= label;
	}
	private void OnPurchaseProductFailed(string reason)
	{
		GUIPiece.Get<GUIPiece_Yodo1Loading>().Hide();
		StoreManager.Instance.OnPurchaseProductSucceeded -=  OnPurchaseProductSucceeded;
		StoreManager.Instance.OnPurchaseProductFailed -=  OnPurchaseProductFailed;
		GameTools.PopWindows("GIFT_FAIL","GIFT_FAIL_DES",null);
	}
	
	public void OnPurchaseProductSucceeded(string productId)
	{
		StoreManager.Instance.OnPurchaseProductSucceeded -=  OnPurchaseProductSucceeded;
		StoreManager.Instance.OnPurchaseProductFailed -=  OnPurchaseProductFailed;
		GUIPiece.Get<GUIPiece_Yodo1Loading>().Hide();
		GUIPiece.Get<GUIPiece_NobilityGift>().Hide();
		//更新玩家数据
		SaveGameManager.IsNobilityGift = true;
		SaveGameManager.Save();
		SaveGameManager.Synchronise(false);
		refreshView();
		//更新UI数据
		Singleton<GUIWorldHub>.Instance.UpdateGUI();//更新商城状态的变化
	}
	/// <summary>
	/// Only the open one of the shop or game-over screens is updated, while the gift button is
	/// removed either way.
	/// </summary>
	public void refreshView()
	{
		//移除购买等级礼包
		if(GUIScreen.Get<GUIScreen_HubShop>().IsOpen){
			GUIScreen.Get<GUIScreen_HubShop>().updateGiftState();
		}else if(GUIScreen.Get<GUIScreen_GameOver>().IsOpen)
		{
			GUIScreen.Get<GUIScreen_GameOver>().nobilityGiftHide();
		}
		GUIPiece.Get<GiftBag_Button>().RemoveButton(GiftBag.GiftType.LuxuryGiftBag);
		Yodo1SDKManager.EventWithJson("BUY_SUCCESS_NOBILITYGIFT",eventlabel);
	}


}
