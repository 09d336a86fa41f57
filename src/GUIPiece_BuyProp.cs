/*
 * Shows a purchase panel for one item, as opened from the in-game booster list, with its name,
 * description, cost, owned count and a 3D preview model. Init releases any previous preview,
 * stores the item, fills the labels and instantiates the model, adding a bundle reference that
 * UnloadCurrentItem later removes. Buying either spends coins (saved plus pending mission coins)
 * on one unit and reports back through CallRefreshBack, or, when coins fall short, closes the
 * panel and starts a coin product purchase through StoreManager. Closing and the coin-purchase
 * callbacks lead to ReSetGameStart, which restores the game HUD and the time scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUIPiece_BuyProp : GUIPiece
{
    string CountText = "Index_Count";

    #region Public

    public delegate void DelegateRefresh(Item_Booster booster);

    public Transform modelNode;

    public UILabel title;
    public UILabel des;
    public UILabel count;
    public UILabel price;

    public GUIButton Buy;
    public GUIButton Close;

    public GUITransition transition;

    public GUIButtonTheme buyButtonEnabledTheme;
    public GUIButtonTheme buyButtonDisabledTheme;

    /// <summary>
    /// Invoked after a successful booster purchase; it may be null, so the call is guarded.
    /// GUIPiece_GameProp.ClickBooster assigns it after Init.
    /// </summary>
    public DelegateRefresh CallRefreshBack;

    #endregion

    #region Private members

    /// <summary>
    /// Preview model instantiated under modelNode; destroyed and nulled by UnloadCurrentItem.
    /// </summary>
    GUIModel m_currentItemModelInstance;
    /// <summary>
    /// Item being shown; its previewBundles reference is held from SetModel until
    /// UnloadCurrentItem.
    /// </summary>
    Item m_currentItem;
    #endregion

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

    #region Timing

    public float modelHideDuration = 0.5f;

    #endregion

    #region Animation

    public Vector3 modelExitPosition = new Vector3(0, -2000);

    #endregion

    /// <summary>
    /// True when the current item is a booster with fewer than 10 owned, i.e. when one more may be
    /// bought. Reading it also sets the Buy button theme, enabled below 10 and disabled at 10 or
    /// more, so each read refreshes the button. Non-booster items return false and leave the theme
    /// untouched.
    /// </summary>
    bool MaxCount
    {
        get
        {
            if (m_currentItem is Item_Booster)
            {
                Item_Booster count = m_currentItem as Item_Booster;

                Buy.Theme = count.CurrentCount < 10 ? buyButtonEnabledTheme : buyButtonDisabledTheme;

                if (count.CurrentCount < 10)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Back behaves like the Close button, so the model is unloaded and the game HUD restored.
    /// </summary>
    public override bool OnBack()
    {
        CloseClick(Close);
        return true;
    }

    #region GUIScreen implementation

    protected override void Awake()
    {
        base.Awake();
        Buy.Clicked += OnBuyClick;
        Close.Clicked += CloseClick;
    }

    protected override void OnShowing()
    {
        base.OnShowing();
    }

    #endregion

    #region Public

    /// <summary>
    /// Order matters: HideCurrentItem must run while m_currentItem still points at the previous
    /// item, so its bundle reference is released before the field is overwritten; SetModel then
    /// reads the new m_currentItem for its bundle reference.
    /// </summary>
    public void Init(Item item)
    {
        HideCurrentItem();

        m_currentItem = item;
        Refresh();
        SetModel(item);
    }

    void Refresh()
    {
        // Reading MaxCount updates the Buy button theme; the branch itself does nothing.
        if (MaxCount)
        {
        }

        GUIUtils.SetTerm(title, m_currentItem.displayName);
        des.text = m_currentItem.Description;
        // N0 formats with group separators and no decimals, e.g. 12500 becomes 12,500 in an en-US
        // culture.
        price.text = m_currentItem.CurrentCost.ToString("N0");
        // Only boosters have a count, so for other items the count label keeps its previous text.
        if (m_currentItem is Item_Booster)
        {
            Item_Booster item = m_currentItem as Item_Booster;
            count.text = item.CurrentCount.ToString("N0");
        }
    }
    void SetModel(Item item)
    {
        BundleManager.Instance.AddReference(m_currentItem.previewBundles, this);

        m_currentItemModelInstance = TransformUtils.Instantiate(item.model, modelNode);

        // Positioning is applied to the instance's parent, not the instance, and only two boosters
        // get a custom pose; others keep the parent's existing transform.
        Transform model = m_currentItemModelInstance.transform.parent;

        if (item.name.Equals("Item_Booster_PocketRocket", System.StringComparison.CurrentCultureIgnoreCase))
        {
            model.localPosition = new Vector3(2, 385, -165f);
            model.localEulerAngles = new Vector3(-27f, 44f, -21f);
        }
        else if (item.name.Equals("Item_Booster_SuperBlueBoost", System.StringComparison.CurrentCultureIgnoreCase))
        {
            model.localPosition = new Vector3(3f, 401, -169f);
            model.localEulerAngles = new Vector3(-21f, 43f, -20f);
        }
        m_currentItemModelInstance.transform.localScale = Vector3.one;

        int layer = modelNode.gameObject.layer;
        // Puts the whole instantiated model tree on modelNode's layer.
        NGUITools.SetChildLayer(modelNode, layer);
    }

    void HideCurrentItem()
    {
        UnloadCurrentItem();
    }

    /// <summary>
    /// Each part is guarded and its field nulled, so calling this again with nothing loaded does
    /// nothing.
    /// </summary>
    void UnloadCurrentItem()
    {
        if (m_currentItemModelInstance)
        {
            Destroy(m_currentItemModelInstance.gameObject);
            m_currentItemModelInstance = null;
        }

        if (m_currentItem)
        {
            BundleManager.Instance.RemoveReference(m_currentItem.previewBundles, this);
            m_currentItem = null;
        }
    }

    #endregion
    #region Private

    void OnBuyClick(GUIButton button)
    {
        // Pending mission coins count toward affordability. Example: 50 saved plus 80 pending
        // against a cost of 100 passes; 50 plus 30 does not, and the panel closes and a coin
        // product purchase starts instead.
        if (SaveGameManager.Coins + Mission.Instance.PendingCoinCount < m_currentItem.CurrentCost)
        {
            SoundManager.Instance.PlaySound(notEnoughCoinsSound, SoundGroup.UI);
            HideCurrentItem();

            StartCoroutine(HideTransion());
            // Both purchase callbacks remove these handlers again, so repeated shortfalls do not
            // stack subscriptions.
            Singleton<StoreManager>.Instance.OnPurchaseProductSucceeded += OnPurchaseProductSucceeded;
            Singleton<StoreManager>.Instance.OnPurchaseProductFailed += OnPurchaseProductFailed;
            Singleton<StoreManager>.Instance.PurchaseProduct(ItemManager.Instance.FindProduct("product_coin_1"), true, "COIN_NOT_ENOUGH");
            return;
        }
        // At 10 or more owned nothing happens and the panel stays open with the disabled theme.
        if (MaxCount)
        {
            //buy
            Item item = m_currentItem;
            if (item is Item_Booster)
            {
                // If saved coins alone cannot pay, the pending coins are moved into the save
                // first. With 50 saved, 80 pending and a cost of 100, saved becomes 130 and
                // pending 0 before BuyItem runs. This only happens while
                // currntPendingCoinCountChanged is set, and the flag is cleared.
                if (Mission.Instance.currntPendingCoinCountChanged && SaveGameManager.Coins < m_currentItem.CurrentCost)
                {
                    Mission.Instance.currntPendingCoinCountChanged = false;
                    SaveGameManager.AddCoins(Mission.Instance.PendingCoinCount);
                    Mission.Instance.PendingCoinCount = 0;
                }
                Item_Booster booster = item as Item_Booster;
                SaveGameManager.BuyItem(item.CurrentCost, item.name, 1);
                SaveGameManager.Save();
                Yodo1SDKManager.EventWithJson("BUY_BOOSTER", item.name);
                AnalyticsManager.SendEvent("buy_booster", "item", item.name);
                // Refresh updates the count label before the panel closes, and the callback lets
                // the booster list update its coin display and elements.
                Refresh();
                if (CallRefreshBack != null)
                    CallRefreshBack(booster);
                CloseClick(Close);
            }
        }
    }

    void OnPurchaseProductSucceeded(string productid)
    {
        ReSetGameStart();
        Singleton<StoreManager>.Instance.OnPurchaseProductSucceeded -= OnPurchaseProductSucceeded;
        Singleton<StoreManager>.Instance.OnPurchaseProductFailed -= OnPurchaseProductFailed;
    }

    void OnPurchaseProductFailed(string msg)
    {
        Singleton<StoreManager>.Instance.OnPurchaseProductSucceeded -= OnPurchaseProductSucceeded;
        Singleton<StoreManager>.Instance.OnPurchaseProductFailed -= OnPurchaseProductFailed;
        // A cancelled purchase returns to the game without a message; any other failure shows a
        // single-button popup whose callback is ReSetGameStart.
        if (msg != "__cancel")
        {
            GameTools.PopWindows("VALDEDOR_TIP_BACK_TITLE", "DES_TOKEN_BUY_FAILED", ReSetGameStart, null, GUIPiece_Tip.ETipType.singleButton);
        }
        else
        {
            ReSetGameStart();
        }
    }

    /// <summary>
    /// Undoes what GUIPiece_GameProp.ClickBooster changed when it opened this panel: reshows the
    /// pause toggle and challenge list, returns the coin count panel to its own depth (dropping the
    /// +100) and hides its coins, then calls TimeScaleManager.Reset after the game was paused with
    /// a 0 scale.
    /// </summary>
    void ReSetGameStart()
    {
        GUIPiece.Get<GUIPiece_GamePauseToggle>().Show();
        GUIPiece.Get<GUIPiece_GameChallengeList>().Show();
        GUIPiece_GameCoinCount pieceCoinCount = GUIPiece.Get<GUIPiece_GameCoinCount>();
        if (pieceCoinCount != null)
        {
            pieceCoinCount.ShowCoins = false;
            pieceCoinCount.GetComponent<UIPanel>().depth = pieceCoinCount.depth;
        }
        TimeScaleManager.Reset();
    }

    public void CloseClick(GUIButton button)
    {
        HideCurrentItem();

        StartCoroutine(HideTransion());

        ReSetGameStart();
    }

    /// <summary>
    /// Hide runs as soon as the coroutine starts; the coroutine then ends after one frame.
    /// </summary>
    IEnumerator HideTransion()
    {

        Hide();
        yield return null;
    }
    #endregion
}
