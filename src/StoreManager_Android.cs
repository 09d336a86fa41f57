#if PLATFORM_ANDROID
using UnityEngine;


public class StoreManager_Android : StoreManager
{

    // Accessors
    public override bool IsBillingSupported
    {
        get { return m_billingSupported; }
    }

    public override bool IsRestoreTransactionsSupported
    {
        get { return true; }
    }

    // Members
    Item_Product purchasingProduct = null;
    bool m_billingSupported = true;


    // Functions

    // Overrides
    public override bool GetProductFormattedCost(Item_Product product, ref string cost, ref string currency)
    {
        cost = Yodo1AndroidManager.instance.GetPrice(product.productId);
        currency = "元";

        return true;
    }

    public override bool CanPurchaseProduct(Item_Product product)
    {
        return true;

    }

    public override void LoadProductList(string[] productIds)
    {
    }

    void ConfirmePurchase()
    {
        if (purchasingProduct)
        {
            Yodo1AndroidManager.goCall += new Yodo1AndroidManager.GoCall(CallBack);
            Yodo1AndroidManager.Pay(purchasingProduct.productId);
        }
        else
        {
            HandlePurchaseProductFailed("error");
        }
    }

   void CancelPurchase()
    {
        HandlePurchaseProductFailed("__cancel");
    }
    public override void PurchaseProduct(Item_Product product,bool showConfirm = false,string title = "")
    {
        purchasingProduct = product;
        if (!showConfirm)
        {
            ConfirmePurchase();
            return;
        }

        string payStr =string.Format(GUIUtils.GetTermTranslation("YODO1_BUY_CONFIRM_DES"), Yodo1AndroidManager.instance.GetPrice(product.productId), GUIUtils.GetTermTranslation(product.displayName));
        GameTools.PopWindows(title, payStr, ConfirmePurchase, CancelPurchase, GUIPiece_Tip.ETipType.buyButton);
    
}
 

    public void CallBack(string str)
    {
        Yodo1AndroidManager.goCall -= new Yodo1AndroidManager.GoCall(CallBack);
        if (str.Equals("pay_success"))
        {
            HandlePurchaseProductSucceeded(purchasingProduct.productId);
        }
        else if (str.Equals("pay_fail"))
        {
            HandlePurchaseProductFailed("fail");
        }
        else if (str.Equals("pay_cancel"))
        {
            HandlePurchaseProductFailed("__cancel");
        }
    }

}
#endif
