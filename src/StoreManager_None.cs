using System;
using UnityEngine;

// Store for platforms without billing: products are listed but every purchase fails
public class StoreManager_None : StoreManager
{
	string[] m_productIds = new string[0];

	public override bool IsBillingSupported
	{
		get { return false; }
	}

	public override bool IsRestoreTransactionsSupported
	{
		get { return false; }
	}

	public override bool CanPurchaseProduct(Item_Product product)
	{
		return IsBillingSupported && Array.IndexOf(m_productIds, product.productId) >= 0;
	}

	// No store prices are known, so the caller shows its default text.
	public override bool GetProductFormattedCost(Item_Product product, ref string cost, ref string currency)
	{
		return false;
	}

	public override void LoadProductList(string[] productIds)
	{
		m_productIds = productIds;
	}

	public override void PurchaseProduct(Item_Product product, bool showConfirm = false, string title = "")
	{
		HandlePurchaseProductFailed("error");
	}
}
