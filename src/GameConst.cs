/*
 * Groups fixed values shared across the game into nested types: title model positions, booster
 * item names, layer names, leaderboard paging numbers, language names, slash-separated asset paths
 * and tip text keys. Every member is a compile-time const except the two POSISSION vectors, which
 * are public static fields that are not readonly, so any code can reassign them at runtime.
 */
using UnityEngine;

public class GameConst 
{
	/// <summary>
	/// Static Vector3 fields instead of consts, because C# allows const only for primitive types
	/// and strings; since they are not readonly, a value assigned by one caller is what every later
	/// reader sees.
	/// </summary>
	public class POSISSION
	{
		public static Vector3 Title_Model = new Vector3( 35f , 231f , 1273f );
		public static Vector3 Title_Model_Main = new Vector3( -1.53f , -0.1f , 5.58f );
	}

	/// <summary>
	/// Each public value is the private ItemBooster prefix followed by the booster's own name.
	/// </summary>
	public struct ITEMBOOSTER
	{
		const string ItemBooster = "Item_Booster_" ;
		public const string Item_Booster_PocketRocket = "Item_Booster_PocketRocket" ;
		public const string Item_Booster_CoinMagnet = "Item_Booster_CoinMagnet" ;
		public const string Item_Booster_SuperBlueBoost = "Item_Booster_SuperBlueBoost" ;
	}

	/// <summary>
	/// Layer names kept as strings; a caller still has to resolve them to a layer index, for
	/// example through LayerMask.NameToLayer, which GiftBag_Button calls with the literal "NGUI"
	/// rather than this const.
	/// </summary>
	public struct LAYERS
	{
		public const string Actor_Player = "Actor_Player";
		public const string Actor_NPC = "Actor_NPC";
		public const string Actor_PlayerTumble = "Actor_PlayerTumble";
		public const string Actor_PlayerRail = "Actor_PlayerRail";
		public const string Trigger_Player = "Trigger_Player ";
		public const string Trigger_NPC = "Trigger_NPC";
		public const string Trigger_Actor = "Trigger_Actor";
		public const string Hazard = "Hazard";
		public const string Platform_Player = "Platform_Player";
		public const string Platform_PlayerRail = "Platform_PlayerRail";
		public const string Platform_Actor = "Platform_Actor ";
		public const string Terrain = "Terrain";
		public const string Cave = "Cave";	
		public const string CoinMagnet = "CoinMagnet";
		public const string Bridge = "Bridge";
		public const string CameraHeightTest = "CameraHeightTest";
		public const string NGUI = "NGUI";
		public const string NGUI_Background = "NGUI_Background";
		public const string GUI_Scene = "GUI_Scene";
		public const string Postcard = "Postcard";
		public const string Sky = "Sky";
	}
	
	/// <summary>
	/// A zero-based start index paired with an entry count of 20.
	/// </summary>
	public struct LEADERBOARD
	{
		public const int StartIndex = 0;
		public const int LeaderBoardCount = 20;
	}

	/// <summary>
	/// English and Chinese carry a region qualifier in parentheses, while the other languages are
	/// bare names.
	/// </summary>
	public struct LANGUAGE
	{
		public const string English = "English (United States)";
		public const string French = "French";
		public const string Italian = "Italian";
		public const string German = "German";
		public const string Spanish = "Spanish";
		public const string Chinese = "Chinese (PRC)";
	}
	
	/// <summary>
	/// TITLE_MODEL holds a CN and an EN variant for both the plain title model and the Main title
	/// model.
	/// </summary>
	public struct PATH
	{
		public struct ADVERT_REVIVE
		{
			public const string GUIElement_Advert_Revive = "Yodo1Extend/GUIElement_Advert_Revive";
			public const string GUIElement_Token_Revive = "Yodo1Extend/GUIElement_Token_Revive";
		}
		public struct TITLE_MODEL
		{
			public const string title_model_CN = "Title_Model/title_model_CN";
			public const string title_model_EN = "Title_Model/title_model_EN";
			public const string title_model_Main_CN = "Title_Model/title_model_Main_CN";
			public const string title_model_Main_EN = "Title_Model/title_model_Main_EN";
		}
	}
	
	/// <summary>
	/// Values are uppercase key strings, not readable text; TOKEN_NOT_ENOUGH holds the key
	/// COIN2_NOT_ENOUGH, and TIP_SURE and TIP_BUY drop the TIP_ prefix in their values.
	/// </summary>
	public struct Tip
	{
		public const string TOKEN_NOT_ENOUGH = "COIN2_NOT_ENOUGH";
		public const string COIN_NOT_ENOUGH = "COIN_NOT_ENOUGH";
		public const string TIP_BUY_SHOP = "TIP_BUY_SHOP";
		public const string TIP_BUY_TOKEN_DIRECT = "TIP_BUY_TOKEN_DIRECT";
		public const string TITLE_CANNOT_BUY = "TITLE_CANNOT_BUY";
		public const string DES_CANNOT_BUY = "DES_CANNOT_BUY";
		public const string TOKEN_BUY_FAILED = "TOKEN_BUY_FAILED";
		public const string DES_TOKEN_BUY_FAILED = "DES_TOKEN_BUY_FAILED";
		public const string DES_TOKEN_BUY_SCESS = "DES_TOKEN_BUY_SCESS";
		public const string TIP_SURE = "SURE";
		public const string TIP_BUY = "BUY";
		
		public const string GIFT_FAIL = "GIFT_FAIL";
		public const string GIFT_FAIL_DES = "GIFT_FAIL_DES";
	}
}
