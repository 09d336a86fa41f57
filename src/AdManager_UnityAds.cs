using UnityEngine;

// Ad manager implementation for unity ads
public class AdManager_UnityAds : AdManager {

    // Variables
    public string appId;

}
