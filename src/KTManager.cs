using UnityEngine;
using System.Runtime.InteropServices;
using KTPlay;

public class KTManager : MonoBehaviour {

	//Use this plugin method on iOS
	public const string LIB_NAME = "__Internal";
	
	public static KTManager Instance;
	public static int TryShowInterstitialNotificationCount = 0;
	
	[DllImport (LIB_NAME)]
	private static extern void unityStartInitKT();
	[DllImport (LIB_NAME)]
	private static extern void unityShowKT();
	[DllImport (LIB_NAME)]
	private static extern void unityShowInterstitialNotification(string s);
	[DllImport (LIB_NAME)]
	private static extern void unitySetDidDispatchRewardsBlock(string callbackGameObj,string callbackMethod);
	[DllImport (LIB_NAME)]
	private static extern void unitySetActivityStatusChangedBlock(string callbackGameObj,string callbackMethod);
	
    private void Awake()  
    {  
		Instance = this;
    }  
	public static void StartInitKT()
	{
#if UNITY_IOS
		unityStartInitKT();
#endif
	}
	
	public static void ShowKT()
	{
#if UNITY_IOS
		unityShowKT();
#endif
	}
	
	public static void showInterstitialNotification(string s)
	{
#if UNITY_IOS
		unityShowInterstitialNotification(s);
#endif
	}
	
	public static void setDidDispatchRewardsBlock (MonoBehaviour obj,KTPlay.Callback callbackMethod)
	{
#if UNITY_IOS
		unitySetDidDispatchRewardsBlock (obj.name, callbackMethod.Method.Name);
#endif
	}

	public static void setActivityStatusChangedBlock (MonoBehaviour obj,KTPlay.Callback callbackMethod)
	{
#if UNITY_IOS
		unitySetActivityStatusChangedBlock (obj.name, callbackMethod.Method.Name);
#endif
	}
	
	private void onKTPlay(string param)
	{
		KTPlayCallbackParams callbackParams = new KTPlayCallbackParams(param);

		switch (callbackParams.KTPlayEventResult)
		{
		case KTPlayCallbackParams.KTPlayEvent.KTPlayEventResultLogin:
			break;
		case KTPlayCallbackParams.KTPlayEvent.KTPlayEventResultPostGame:
			break;
		case KTPlayCallbackParams.KTPlayEvent.KTPlayEventResultRewards:
			int tempCount = callbackParams.rewards.Count;
			for (int i=0; i<tempCount; i++) {
				KTPlayRewardsItem tempItem = (KTPlayRewardsItem)(callbackParams.rewards[i]);
			}
			break;
		case KTPlayCallbackParams.KTPlayEvent.KTPlayEventResultPlayerInfoChanged:
			break;
			
		case KTPlayCallbackParams.KTPlayEvent.KTPlayEventResultError:
			KTError error = callbackParams.playError;
			break;
		case KTPlayCallbackParams.KTPlayEvent.KTPlayEventResultDeeplink:
			break;
		}
	}
}
