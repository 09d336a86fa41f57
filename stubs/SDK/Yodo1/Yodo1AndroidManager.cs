// Stands in for the Yodo1 Android bridge: billing, online switches and parameters, video ads, analytics, share, exit and redemption dialogs of the publisher SDK.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Yodo1AndroidManager
{
	public delegate void GoCall(string result);

	public static Yodo1AndroidManager instance = new Yodo1AndroidManager();

	// Billing answers, on the frame after the payment: "pay_success" or "pay_fail"
	public static GoCall goCall;

	// Answer of a redemption-code dialog: true when a code was accepted
	public static event Action<bool> redemptionCallBack;

	// Only a test sets this: payments then succeed instead of failing
	public static bool TestAnswerPaid;

	// What the ad network grants for a watched video
	public static int videoAwards = 50;

	// Last analytics event sent, last share (image, text and, for a post, its network), and how many times each dialog or interstitial was shown
	public static string lastEvent;
	public static string[] lastShare;
	public static int exitGameShown;
	public static int moreGameShown;
	public static int interstitialShown;

	// No billing service takes the payment, so it fails unless a test said otherwise; the store answers on the next frame
	public static void Pay(string productId)
	{
		bool paid = TestAnswerPaid;
		EngineLoop.NextFrame(() => {
			if (goCall != null)
				goCall(paid ? "pay_success" : "pay_fail");
		});
	}

	// The billing service's price of the product, in yuan, from the settings ("price_" and its id); empty when it knows none
	public string GetPrice(string productId)
	{
		return GetOnlineParams("price_" + productId);
	}

	// The publisher's remote settings, read from online-settings.txt beside the program: "key = value" lines
	static Dictionary<string, string> Settings
	{
		get
		{
			Dictionary<string, string> settings = new Dictionary<string, string>();
			foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "online-settings.txt")))
			{
				string[] pair = line.Split('=', 2);
				if (!line.StartsWith("#") && pair.Length == 2)
					settings[pair[0].Trim()] = pair[1].Trim();
			}
			return settings;
		}
	}

	// An online parameter; empty when the settings have none of that name
	public static string GetOnlineParams(string key)
	{
		string value;
		return Settings.TryGetValue(key, out value) ? value : string.Empty;
	}

	// A switch is on when its parameter reads "on"
	public static bool GetSwitchByKey(string key)
	{
		return GetOnlineParams(key) == "on";
	}

	// The ad network always has a video; it plays to the end and answers on the next frame that it was watched
	public static bool HasAdVideo()
	{
		return true;
	}

	public static void ShowAdVideo(Yodo1Manager.Callback callback)
	{
		EngineLoop.NextFrame(() => callback("{\"finished\":1,\"awards\":" + videoAwards + "}"));
	}

	// The ad network always has an interstitial; it shows at once and each showing is recorded
	public static void ShowInterstitialAd()
	{
		interstitialShown++;
	}

	// A post to a social network is recorded and answered on the next frame as posted
	public static void PostStatus(string text, string network, string imagePath, Yodo1Manager.Callback callback)
	{
		lastShare = new[] { imagePath, text, network };
		EngineLoop.NextFrame(() => callback("{\"result\":1}"));
	}

	public static void EventWithJson(string eventId, string json)
	{
		lastEvent = eventId + " " + json;
	}

	// The redemption-code entry is a remote switch; the more-games wall and the OPPO channel are not offered
	public static bool isActCodeOpen()
	{
		return GetSwitchByKey("isActCodeOpen");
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
