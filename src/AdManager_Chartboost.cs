using UnityEngine;

// Ad manager implementation for Chartboost
public class AdManager_Chartboost : AdManager {

    // Classes
    [System.Serializable]
    public class AppId
    {
        public string id;
        public string signature;
    }

    // Variables
    public AppId appId;
    /// <summary>
    /// A second id and signature pair, kept beside appId.
    /// </summary>
    public AppId freeAppId;
    public float interstitialDelay = 2f;

}
