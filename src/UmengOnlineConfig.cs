/// <summary>
/// Holds the key names of remotely configured on/off switches and parameters for ads, sharing,
/// rating, promotion and gifts. It answers switch queries by handing the key to the Android
/// manager.
/// </summary>
public class UmengOnlineConfig
{
    const string ON_VALUE = "on";
    /// <summary>
    /// This is a plain value of 2, unlike the string constants around it, which are key names.
    /// </summary>
    public const int MinRunsSinceLastRating = 2;

    public const string SWITCH_RATING = "Rating_Switch";
    public const string RATING_MinRunsSinceLastRating = "RATING_MinRunsSinceLastRating";

    public const string SWITCH_VIDEO_AD_ALL = "VideoAd_All";
    public const string SWITCH_KT_NOTIFICATION_ROUND4 = "KT_Notification_round4";
    public const string SWITCH_KT_NOTIFICATION_DAY_ONCE = "KT_Notification_day_once";
    public const string SWITCH_COMMUNITY = "Yodo1SDK_KTPlay";
    public const string SWITCH_MORE = "Yodo1SDK_GMG";
    public const string SWITCH_KT_REDEMPTION = "KT_REDEMPTION"; 
    public const string SNS_Share_Reward = "SNS_ShareReward";
    public const string AdVideo_Reward_Type = "AdVideoRewardType"; 
    public const string  SWITCH_ShowVideo_Reward = "IsShowReward";

    public const string  SWITCH_SNS = "Switch_SNS";

    // Gmg 打开间隔
    public const string SWITCH_GMG_OPEN_INTERVAL = "Yodo1SDK_GMG_Interval";
    public const string SWITCH_GMG_FORCEPOP = "Yodo1SDK_GMG_FORCEPOP";
    public const string Interstital_Interval_Count = "Interstital_Interval_Count";
    public const string SWITCH_Nobility_Gift = "SWITCH_Nobility_Gift";
    public const string SWITCH_Map_Gift = "SWITCH_Map_Gift";

    /// <summary>
    /// The result comes from Yodo1AndroidManager.GetSwitchByKey, with the key passed unchanged.
    /// </summary>
    public static bool GetSwitchByKey(string key)
    {
        return Yodo1AndroidManager.GetSwitchByKey(key);
    }
}
