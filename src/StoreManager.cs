using System;
using UnityEngine;

/// <summary>
/// Base of the platform stores. A purchase ends with HandlePurchaseProductSucceeded or
/// HandlePurchaseProductFailed, which tell the listeners.
/// </summary>
public abstract class StoreManager : Singleton<StoreManager>
{
	// Product id on success, the reason on failure ("__cancel" when the player cancelled)
	public Action<string> OnPurchaseProductSucceeded;
	public Action<string> OnPurchaseProductFailed;

	// The store page where the player can rate the game
	public string ratingURL;

	public string RatingURL { get { return ratingURL; } }

	public abstract bool IsBillingSupported { get; }
	public abstract bool IsRestoreTransactionsSupported { get; }

	public abstract bool CanPurchaseProduct(Item_Product product);
	public abstract bool GetProductFormattedCost(Item_Product product, ref string cost, ref string currency);
	public abstract void LoadProductList(string[] productIds);
	public abstract void PurchaseProduct(Item_Product product, bool showConfirm = false, string title = "");

	// The one place a bought product is granted, before the listeners hear of it
	public void HandlePurchaseProductSucceeded(string productId)
	{
		ItemManager.Instance.FindProduct(productId).OnPurchase();
		if (OnPurchaseProductSucceeded != null)
		{
			OnPurchaseProductSucceeded(productId);
		}
	}

	public void HandlePurchaseProductFailed(string reason)
	{
		if (OnPurchaseProductFailed != null)
		{
			OnPurchaseProductFailed(reason);
		}
	}
}
