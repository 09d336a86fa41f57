/*
 * Offers two one-time map gift products, tracking in the save whether each was bought and
 * disabling its button with a shadow once it has been. SetCurrentScreen records where the panel
 * was opened from and an event label, both reused in the analytics events. Each button subscribes
 * to the StoreManager purchase events, remembers the product id in m_currentItem and starts the
 * purchase; both handlers unsubscribe, and success writes the purchase flag, refreshes the buttons
 * and updates whichever of the shop, main missions or game over screen is open. The gift textures
 * are loaded on show and cleared on hide.
 */
using UnityEngine;
public class GUIPiece_MapGift : GUIPiece
{
    public GUIButton Gift48Button;
    public GUIButton Gift52Button;
    public GUIButton CloseButton;
    public UISprite m_gift48Shadow;
    public UISprite m_gift52Shadow;
    public UITexture m_gift48Texture;
    public UITexture m_gift52Texture;
    public UIGrid m_gird;

    #region Audio

    [Header("Audio")]
    public AudioSourceSettings audioSourceSettings;

    public Sound coinRainLoop;
    public Sound coinRainCompleteSound;
    public Sound[] iceHitSounds;
    public FloatRange iceHitSoundVolume = new FloatRange(0.6f, 1.0f);
    public FloatRange iceHitSoundInterval = new FloatRange(0.15f, 0.25f);
    public Sound notEnoughCoinsSound;

    #endregion

    /// <summary>
    /// Product id of the purchase in progress; the success handler uses it to pick the save key,
    /// event suffix and mission.
    /// </summary>
    private string m_currentItem;

    private string m_eventLabel;
    private MapGiftShowType m_type;


    protected override void Awake() {
        base.Awake();
        Gift48Button.Clicked += Buy48GiftDelegate;
        Gift52Button.Clicked += Buy52GiftDelegate;
        CloseButton.Clicked += CloseDelegate;
    }

    public override bool OnBack() {
        Hide();
        return true;
    }

    protected override void OnShowing() {
        base.OnShowing();
        UpdateGiftState();
        // Textures are loaded from Resources each time the panel shows and dropped in OnHiding, so
        // the panel holds no reference to them while hidden.
        m_gift48Texture.mainTexture = Resources.Load("Texture/valdedor_Map_Gift48") as Texture;
        m_gift52Texture.mainTexture = Resources.Load("Texture/valdedor_Map_Gift52") as Texture;
    }

    protected override void OnHiding() {
        base.OnHiding();
        m_gift48Texture.mainTexture = null;
        m_gift52Texture.mainTexture = null;
    }

    /// <summary>
    /// The press and success events reuse these values; until this is called m_type is SHOP, the
    /// enum's zero value. The show event name is the type name plus a suffix, e.g.
    /// SHOP_SHOW_MAPGIFT.
    /// </summary>
    public void SetCurrentScreen(string value, MapGiftShowType type) {
        m_eventLabel = value;
        m_type = type;
        Yodo1SDKManager.EventWithJson(type.ToString() + "_SHOW_MAPGIFT", value);
    }

    public void UpdateGiftState() {
        // A stored value of 1 means bought: the button is disabled and its shadow shown; any other
        // value leaves it enabled with the shadow hidden.
        Gift48Button.IsDisabled = SaveGameManager.GetMapGiftArr("gift48Purchase") == 1 ? true : false;
        (m_gift48Shadow).gameObject.SetActive(Gift48Button.IsDisabled);
        Gift52Button.IsDisabled = SaveGameManager.GetMapGiftArr("gift52Purchase") == 1 ? true : false;
        (m_gift52Shadow).gameObject.SetActive(Gift52Button.IsDisabled);
        SaveGameManager.Save();
    }

    private void Buy48GiftDelegate(GUIButton button) {
        Yodo1SDKManager.EventWithJson(m_type.ToString() + "_PRESS_MAPGIFT_ZHULUOJI", m_eventLabel);
        m_currentItem = "product_map_gift_48";
        Singleton<StoreManager>.Instance.OnPurchaseProductSucceeded += OnPurchaseSuccess;
        Singleton<StoreManager>.Instance.OnPurchaseProductFailed += OnPurechaseFailed;
        Singleton<StoreManager>.Instance.PurchaseProduct(ItemManager.Instance.FindProduct("product_map_gift_48"), false);
    }

    private void Buy52GiftDelegate(GUIButton button) {
        Yodo1SDKManager.EventWithJson(m_type.ToString() + "_PRESS_MAPGIFT_XIAGU", m_eventLabel);
        m_currentItem = "product_map_gift_52";
        Singleton<StoreManager>.Instance.OnPurchaseProductSucceeded += OnPurchaseSuccess;
        Singleton<StoreManager>.Instance.OnPurchaseProductFailed += OnPurechaseFailed;
        Singleton<StoreManager>.Instance.PurchaseProduct(ItemManager.Instance.FindProduct("product_map_gift_52"), false);
    }

    /// <summary>
    /// @description: 购买成功
    /// </summary>
    private void OnPurchaseSuccess(string value) {
        //改变状态
        SaveGameManager.SetMapGiftArr(string.Equals(m_currentItem, "product_map_gift_48") ? SaveGameManager.CurrentSaveGame.m_MapGift48Key : SaveGameManager.CurrentSaveGame.m_MapGift52Key, 1);
        // Any id other than product_map_gift_48 is treated as the 52 gift here and below. Example:
        // with product_map_gift_52 pending, the 52 key is set to 1, the event ends in
        // _PURCHASE_SUCCESSFUL_XIAGU, and main missions update Mission_Main_TwisterCanyon.
        string typeStr = string.Equals(m_currentItem, "product_map_gift_48") ? "_ZHULUOJI" : "_XIAGU";
        Yodo1SDKManager.EventWithJson(m_type.ToString() + "_PURCHASE_SUCCESSFUL" + typeStr, string.Empty);
        UpdateGiftState();

        Singleton<StoreManager>.Instance.OnPurchaseProductSucceeded -= OnPurchaseSuccess;
        Singleton<StoreManager>.Instance.OnPurchaseProductFailed -= OnPurechaseFailed;

        // Only the first open screen in this order is updated; the game over branch also needs
        // GetMapGiftState to be false, and then hides this panel.
        if (GUIScreen.Get<GUIScreen_HubShop>().IsOpen) {
            GUIScreen.Get<GUIScreen_HubShop>().updateGiftState();
        } else if (GUIScreen.Get<GUIScreen_HubMainMissions>().IsOpen) {
            GUIScreen.Get<GUIScreen_HubMainMissions>().UpdateMainMissionState(string.Equals(m_currentItem, "product_map_gift_48") ? "Mission_Main_JurassicLark" : "Mission_Main_TwisterCanyon");
        } else if (GUIScreen.Get<GUIScreen_GameOver>().IsOpen && !SaveGameManager.GetMapGiftState()) {
            GUIScreen.Get<GUIScreen_GameOver>().SetMapGiftUnvisible();
            GUIPiece.Get<GUIPiece_MapGift>().Hide();
        }
    }

    /// <summary>
    /// @description: 购买失败
    /// </summary>
    private void OnPurechaseFailed(string value) {
        // Removing both handlers here, as on success, keeps a later press from adding a second
        // pair.
        Singleton<StoreManager>.Instance.OnPurchaseProductSucceeded -= OnPurchaseSuccess;
        Singleton<StoreManager>.Instance.OnPurchaseProductFailed -= OnPurechaseFailed;
        GameTools.PopWindows("GIFT_FAIL", "GIFT_FAIL_DES", null);
    }

    private void CloseDelegate(GUIButton button) {
        Hide();
    }

    public enum MapGiftShowType {
        SHOP = 0,
        MAINMISSION = 1,
        GAMEOVER = 2
    }
}
