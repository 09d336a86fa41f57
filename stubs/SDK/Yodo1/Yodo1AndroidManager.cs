// Stands in for the Yodo1 Android bridge: billing, online switches, analytics, share, exit and redemption dialogs of the publisher SDK.
using System;
using System.Collections.Generic;

public class Yodo1AndroidManager
{
	public delegate void GoCall(string result);

	public static Yodo1AndroidManager instance = new Yodo1AndroidManager();

	// Billing answers: "pay_success" or "pay_fail"
	public static GoCall goCall;

	// Answer of a redemption-code dialog: true when a code was accepted
	public static event Action<bool> redemptionCallBack;

	// Only a test sets this: payments then succeed instead of failing
	public static bool TestAnswerPaid;

	// The billing service's price text per product id
	public Dictionary<string, string> prices = new Dictionary<string, string>();

	// Last analytics event sent, last share, and how many times each dialog was opened
	public static string lastEvent;
	public static string[] lastShare;
	public static int exitGameShown;
	public static int moreGameShown;

	// No billing service takes the payment, so it fails unless a test said otherwise
	public static void Pay(string productId)
	{
		if (goCall != null)
			goCall(TestAnswerPaid ? "pay_success" : "pay_fail");
	}

	// Empty when the billing service knows no price for the product
	public string GetPrice(string productId)
	{
		string price;
		return prices.TryGetValue(productId, out price) ? price : string.Empty;
	}

	// The online configuration cannot be reached, so every switch is off
	public static bool GetSwitchByKey(string key)
	{
		return false;
	}

	public static void EventWithJson(string eventId, string json)
	{
		lastEvent = eventId + " " + json;
	}

	// Redemption codes, the more-games wall and the OPPO channel are not offered
	public static bool isActCodeOpen()
	{
		return false;
	}

	public static bool isShowMoreGame()
	{
		return false;
	}

	public static bool isUseOPPO()
	{
		return false;
	}

	public static void share(string imagePath, string text)
	{
		lastShare = new[] { imagePath, text };
	}

	public static void ShowExitGame()
	{
		exitGameShown++;
	}

	public static void ShowMoreGame()
	{
		moreGameShown++;
	}

	// Nobody enters a code, so the dialog answers that none was accepted
	public static void showRedemption()
	{
		if (redemptionCallBack != null)
			redemptionCallBack(false);
	}
}
