/*
 * Sets a shared coin multiplier to 2 once the product is owned and to 1 otherwise, refreshing it
 * on Init and after purchase.
 */
using UnityEngine;
using Prime31;

public class Item_CoinDoubler : Item_NonConsumableProduct
{
	static int s_coinMultiplier = 1;
	public static int CoinMultiplier { get { return s_coinMultiplier; } }

    public override void Init()
    {
        base.Init();

        UpdateMultiplier();
    }

    public override void OnPurchase()
    {
        base.OnPurchase();

        UpdateMultiplier();
    }

    void UpdateMultiplier()
	{
		s_coinMultiplier = Unlocked ? 2 : 1;
	}
}
