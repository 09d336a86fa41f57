/*
 * Static facade that the game calls for ads, reward videos, social posts, analytics events and
 * login. Each request it handles is forwarded to Yodo1AndroidManager or Yodo1AndroidSDK. It keeps
 * no state of its own, and interstitial ads also check the saved remove-ads flag.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class Yodo1SDKManager : MonoBehaviour
{

    public static bool VALDEDOR_CHINA = true;
    /// <summary>
    /// The native function is resolved from code linked into the app itself, which is what
    /// "__Internal" means for Unity plugins.
    /// </summary>
    [DllImport("__Internal")]
    static extern void _verifyIAP(string userID, string nickName, string orderID, string itemCode, string amount, string currencyCode, string trxReceipt, bool isSandBox, string appKey, string channelId, string gameRegionCode, string GameObject, string method);

    public static void VerifyIAP(string orderID, string itemCode, string amount, string currencyCode, string trxReceipt)
    {
        bool isSandBox = false; //Dont Change
    }

    public static void InitYodo1Manager()
    { 
    }

    public static void ShowInterstitialAd()
    { 
        // Players who removed ads never see an interstitial, because the call returns before
        // reaching the ad network.
        if (SaveGameManager.RemoveAd)
            return;
        Yodo1AndroidManager.ShowInterstitialAd();
    }

    /// <summary>
    /// True when the ad network has a video ready to play.
    /// </summary>
    public static bool HasAdVideo()
    {
        return Yodo1AndroidManager.HasAdVideo();
    }

    public static void ShowAdVideo(MonoBehaviour obj, Yodo1Manager.Callback callbackMethod)
    {
        Yodo1AndroidManager.ShowAdVideo(callbackMethod);
    }

    public static void PostStatus(string status, string snstype, string imageName, string appIcon, string withUrl, MonoBehaviour obj, Yodo1Manager.Callback callbackMethod)
    {
        Yodo1AndroidManager.PostStatus(status, snstype, imageName, callbackMethod);
    }

    public static void ShowReviewAd()
    {
    }

    public static void ShowYodo1BasicPromotion()
    { 
       
    }

    public static bool IsInstalledWithType(string type)
    {
        return false;
    }

    /// <summary>
    /// The Umeng online parameter of that name.
    /// </summary>
    public static string GetUMOnlineParams(string key)
    { return Yodo1AndroidManager.GetOnlineParams(key); }


    public static void mobClickEvent(string eventId)
    { 
         
    }

    public static void EventWithLabel(string eventId, string label)
    { 
    }

    public static void EventWithAcc(string eventId, int accumulation)
    { 
    }

    public static void EventWithJson(string eventId, string label)
    {
        // An empty label becomes "default". A null label is not caught here; it concatenates as
        // empty, giving {"":1}.
        if (label == string.Empty)
        {
            label = "default";
        }
        // Builds a one-entry JSON object that counts the label once. For example,
        // EventWithJson("SHOW_SHOP", "UI") sends {"UI":1}. The label is inserted as it is.
        string str = "{\"" + label + "\":1}";
        Yodo1AndroidManager.EventWithJson(eventId, str);
    }

    /// <summary>
    /// These three calls pass straight through to Yodo1AndroidSDK for the OPPO check and the login
    /// prompt.
    /// </summary>
    public static bool isUseOPPO()
    {
        return Yodo1AndroidSDK.isUseOPPO(); 
    }

    public static void ShowLogin()
    {
        Yodo1AndroidSDK.ShowLogin();
    }

    public static bool ifShowLogin()
    {
       return Yodo1AndroidSDK.ifShowLogin();
    }
}
