using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The save game manager is a singleton class that loads, manages and saves the game state.
/// </summary>
public class SaveGameManager : MonoBehaviour {
	//
	//	Events
	//
	public static Action Synchronised;
	public static Action<SaveGame, SaveGame> Conflicted;
	
	//
	//	Constants
	//
	public static string DefaultPlayerName = 	"Sven";
	public static string	LocalPlayerNameKey = 		"local_player_name";
	public static string	LocalPlayerAvatarKey = 		"local_player_avatar";
	
	
	//
	//	Enumerations
	//
	public enum ProfileMode { Persistent, Temporary }
	
	
	//
	//	Private data
	//
	static string 			s_saveGamePath;
	static SaveGame			s_saveGame;
	static string			s_saveGameToken;
	static ProfileMode		s_profileMode;
	
	//	Why is this one not through s_saveGame?  Because we never want this state to get synchronized into the save game data stream.
	static bool				s_requireUploadSaveGame;
	
	
	//
	//	Public properties
	//
	public static int CurrentMissionTotalCoins {
        get { return s_saveGame.CurrentMissionTotalCoins; }
        set { s_saveGame.CurrentMissionTotalCoins = value; }
    }
	
	public static int CurrentMissionTotalTokens {
        get { return s_saveGame.CurrentMissionTotalTokens; }
        set { s_saveGame.CurrentMissionTotalTokens = value; }
    }
	
	public static bool HasUsedRedemptionCode {
        get { return s_saveGame.HasUsedRedemptionCode; }
        set { s_saveGame.HasUsedRedemptionCode = value; }
    }
	public static int IsFristShare {
        get { return s_saveGame.IsFristShare; }
        set { s_saveGame.IsFristShare = value; }
    }
	
	public static bool IsNobilityGift {
        get { return s_saveGame.IsNobilityGift; }
        set { s_saveGame.IsNobilityGift = value; }
    }
	
	public static int ShowBasicPromotion {
        get { return s_saveGame.ShowBasicPromotion; }
        set { s_saveGame.ShowBasicPromotion = value; }
    }
	public static int CurrentDayGameCount {
        get { return s_saveGame.CurrentDayGameCount; }
        set { s_saveGame.CurrentDayGameCount = value; }
    }
	
	public static int MissionGameCount {
        get { return s_saveGame.MissionGameCount; }
        set { s_saveGame.MissionGameCount = value; }
    }
	public static int MissionPauseCount {
        get { return s_saveGame.MissionPauseCount; }
        set { s_saveGame.MissionPauseCount = value; }
    }
	public static bool IsInstantiated {
		get { return (s_saveGame != null); }
	}
	
	public static bool RemoveAd {
        get { return s_saveGame.RemoveAd; }
        set { s_saveGame.RemoveAd = value; }
    }
	
	public static bool QGiftBag {
        get { return s_saveGame.QGiftBag; }
        set { s_saveGame.QGiftBag = value; }
    }
	
	public static string QuitGameTime {
        get { return s_saveGame.QuitGameTime; }
        set { s_saveGame.QuitGameTime = value; }
    }
	
	public static SaveGame CurrentSaveGame {
		get { return s_saveGame; }
	}
	public static bool IsModified {
		get { return s_saveGame.IsModified; }
	}
	
	
	//
	//	Accessors for commonly-used data from LocalDevice
	//
	public static int Coins {
		get { return s_saveGame.Coins; }
	}
	public static int Tokens {
		get { return s_saveGame.Tokens; }
	}
	
	
	public static string LocalPlayerName {
		get {
			string name = PlayerPrefs.GetString(LocalPlayerNameKey);
			return !string.IsNullOrEmpty(name) ? name : DefaultPlayerName;
		}
		
		set {
			string newValue = value;
			string prevValue = PlayerPrefs.GetString(LocalPlayerNameKey);
			if (newValue != prevValue) {
				PlayerPrefs.SetString(LocalPlayerNameKey, newValue);
			}
		}
	}
	
	public static Item LocalPlayerAvatar {
		get {
			// Get the avatar item set from the item manager
			// Can't just use 'DefaultItem' because we need to select the ACTUAL Item (instance) in the itemset, not the one in Resources/Data/Items!
			ItemSet avatars = ItemManager.Instance.GetItemSet("avatar", "IOS");
			
			string avatarName = PlayerPrefs.GetString(LocalPlayerAvatarKey);
			if (!string.IsNullOrEmpty(avatarName)) {
				Item ret = ListUtils.Find(avatars.items, delegate(Item i) {
					return (i.name == avatarName);
				});
				if (ret) {
					return ret;
				}
			}
			
			return avatars.DefaultItem;
		}
		
		set {
			string prevItem = PlayerPrefs.GetString(LocalPlayerAvatarKey);
			if (value.name != prevItem) {
				PlayerPrefs.SetString(LocalPlayerAvatarKey, value.name);
			}
		}
	}
	
	
	
	public static ProfileMode CurrentProfileMode {
		get {
			return s_profileMode;
		}
		
		set {
			s_profileMode = value;
		}
	}
	
	
	
	//
	//	Mission-related
	//
	public static List<SaveGameFriend> Friends {
		get {
			return s_saveGame.Friends;
		}
	}
	public static List<SaveGameMission> Missions {
		get {
			return s_saveGame.Missions;
		}
	}
	public static SaveGameMission GetMisson(string missionId) {
		return s_saveGame.GetMission(missionId);
	}
	public static List<string> RecentPlayerNames {
		get { return s_saveGame.RecentPlayerNames; }
	}
	
	
	//
	//	Methods
	//
	public static void AddExternalModification() {
		s_saveGame.AddExternalModification();
	}
	
	public static void AddCoinsToCurrentDevice(int coins) {
		s_saveGame.AddCoinsToCurrentDevice(coins);
	}
	
	public static void AddTokensToCurrentDevice(int tokens) {
		s_saveGame.AddTokensToCurrentDevice(tokens);
	}
	
	public static bool HasTransaction(string transactionId) {
		return s_saveGame.HasTransaction(transactionId);
	}

	public static void BuyItem(int coinCost, string itemName, int itemCount = 1, string transactionId = "") {
		s_saveGame.BuyItem(coinCost, itemName, itemCount, transactionId);		
	}
	
	public static void BuyTokenItem(int tokenCost, string itemName, int itemCount = 1, string transactionId = "") {
		s_saveGame.BuyTokenItem(tokenCost, itemName, itemCount, transactionId);	
	}
	
	public static void ConsumeItem(string itemName, int itemCount = 1) {
		s_saveGame.ConsumeItem(itemName, itemCount);
	}
	
	public static void AddRewardItem(string itemName, int itemCount, string transactionId = "") {
		s_saveGame.AddRewardItem(itemName, itemCount, transactionId);		
	}
	
	public static void AddCoins(int coins, string transactionId = "") {
		s_saveGame.AddCoins(coins, transactionId);
	}
	
    public static void RemoveCoins(int coins) {
        s_saveGame.RemoveCoins(coins);
    }

	public static void AddTokens(int tokens, string transactionId = "") {
		s_saveGame.AddTokens(tokens, transactionId);
	}
    public static void RemoveTokens(int tokens) {
        s_saveGame.RemoveTokens(tokens);
    }
	public static void SetProperty(string key, int value) {
		s_saveGame.SetProperty(key, value);
	}
	public static void SetMapGiftArr(string key, int value) {
        s_saveGame.SetMapGiftArr(key, value);
    }
	
	public static int GetProperty(string key) {
		return s_saveGame.GetProperty(key);
	}
	
	public static int GetMapGiftArr(string key) {
        return s_saveGame.GetMapGiftIndex(key);
    }
	
	public static bool GetMapGiftState() {
		bool hasMapGift48 = s_saveGame.HasMapGift(  s_saveGame.m_MapGift48Key );
		bool hasMapGift52 = s_saveGame.HasMapGift(  s_saveGame.m_MapGift52Key );
		
		if(hasMapGift48 && hasMapGift52)
		{
			return false;
		}
		else
		{
			return true;
		}
	}

	public static int GetProperty(string key, int defaultValue) {
		return s_saveGame.GetProperty(key, defaultValue);
	}	
	
	
	public static int GetMapGiftArr(string key, int defaultValue) {
        return s_saveGame.GetMapGiftIndex(key, defaultValue);
    }
	
	public static bool HasProperty(string key) {
		return s_saveGame.HasProperty(key);
	}
	public static bool HasMapGiftArr(string key) {
        return s_saveGame.HasMapGift(key);
    }
	
	public static void DeleteProperty(string key) {
		s_saveGame.DeleteProperty(key);
	}
	public static void DeleteMapGift(string key) {
        s_saveGame.DeleteMapGift(key);
    }
	
	public static void SetString(string key, string value) {
		s_saveGame.SetString(key, value);
	}
	
	public static string GetString(string key) {
		return s_saveGame.GetString(key);
	}
	
	public static string GetString(string key, string defaultValue) {
		return s_saveGame.GetString(key, defaultValue);
	}
	
	public static bool HasString(string key) {
		return s_saveGame.HasString(key);
	}
	
	public static void DeleteString(string key) {
		s_saveGame.DeleteString(key);
	}
	
	public static SaveGameItem GetItem(string itemName) {
		return s_saveGame.GetItem(itemName);
	}
	
	public static void SetChallengeValue(string challengeName, int value) {
		s_saveGame.SetChallengeValue(challengeName, value);
	}
	public static int GetChallengeValue(string challengeName) {
		return s_saveGame.GetChallengeValue(challengeName);
	}
	
	public static void SetChallengeIsNew(string challengeName, bool isNew) {
		s_saveGame.SetChallengeIsNew(challengeName, isNew);
	}
	public static bool GetChallengeIsNew(string challengeName) {
		return s_saveGame.GetChallengeIsNew(challengeName);
	}
	
	public static void SetChallengeIsFinalised(string challengeName, bool isFinalised) {
		s_saveGame.SetChallengeIsFinalised(challengeName, isFinalised);
	}
	public static bool GetChallengeIsFinalised(string challengeName) {
		return s_saveGame.GetChallengeIsFinalised(challengeName);
	}
	
	public static void CreateMission(string missionId, LeaderboardUnits units, LeaderboardSorting sorting) {
		s_saveGame.CreateMission(missionId, units, sorting);
	}
	public static void CreateMedal(string missionId, string medalId) {
		s_saveGame.CreateMedal(missionId, medalId);
	}
	public static void SetMedalIsFinalised(string missionId, string medalId, bool isFinalised) {
		s_saveGame.SetMedalIsFinalised(missionId, medalId, isFinalised);
	}
	public static bool GetMedalIsFinalised(string missionId, string medalId) {
		return s_saveGame.GetMedalIsFinalised(missionId, medalId);
	}
	public static void SetStartingMountIsFinalised(string missionId, string medalId, bool isFinalised) {
		s_saveGame.SetStartingMountIsFinalised(missionId, medalId, isFinalised);
	}
	public static bool GetStartingMountIsFinalised(string missionId, string medalId) {
		return s_saveGame.GetStartingMountIsFinalised(missionId, medalId);
	}
	
	public static int GetMissionRating(string missionId) {
		return s_saveGame.GetMissionRating(missionId);
	}
	public static void SetMissionRating(string missionId, int rating) {
		s_saveGame.SetMissionRating(missionId, rating);
	}
	public static void SetMissionRatingSubmitted(string missionId, int rating) {
		s_saveGame.SetMissionRatingSubmitted(missionId, rating);
	}

	public static SaveGameLeaderboard GetLeaderboard(string missionId) {
		return s_saveGame.GetLeaderboard(missionId);
	}
	
	public static SaveGameLeaderboardEntry GenerateLeaderboardEntry(string iconName, string playerName, int score) {
		return new SaveGameLeaderboardEntry(iconName, playerName, score);
	}
	public static bool AddLeaderboardEntry(string missionId, SaveGameLeaderboardEntry entry) {
		return s_saveGame.AddLeaderboardEntry(missionId, entry);
	}
	public static void SetHighScoreSubmitted(string missionId, int score) {
		s_saveGame.SetHighScoreSubmitted(missionId, score);
	}
	
	//
	//	Best distance methods
	//
	public static void UpdateBestDistance(string missionId, int distance) {
		s_saveGame.UpdateBestDistance(missionId, distance);
	}
	
	public static int GetBestDistance(string missionId) {
		return s_saveGame.GetBestDistance(missionId);
	}
	
	
	/******************************/
	/********** FRIENDS ***********/
	/******************************/
	public static void AddFriend(string playerId, string playerName) {
		s_saveGame.AddFriend(playerId, playerName);
	}
	public static void RemoveFriend(string playerId) {
		s_saveGame.RemoveFriend(playerId);
	}
	
	// Recent Player Names
	public static void AddRecentPlayerName(string playerName) {
		s_saveGame.AddRecentPlayerName(playerName);
	}
	
	
	//
	//	Public static methods
	//
	public static void SetProfileString(string key, string value) {
		if (s_profileMode == ProfileMode.Persistent) {
			PlayerPrefs.SetString(key, value);
		}
	}
	
	public static string GetProfileString(string key) {
		return PlayerPrefs.GetString(key);
	}
	
	public static void Synchronise(bool forceDownload = false) {
		Save();
		// A forced sync downloads (and merges); otherwise a saved change goes up once logged in
		if (forceDownload) {
			DownloadSaveGame();
		} else if (s_requireUploadSaveGame && OnlineManager.Instance.IsLoggedIn) {
			UploadSaveGame();
		}
	}
	public static void DeleteAll() {
		s_saveGame.ClearAll();
		s_saveGame.AddExternalModification();
		s_saveGameToken = string.Empty;
		Save();
	}
	
	
	static void DownloadSaveGame() {
		OnlineTask existingTask = OnlineManager.Instance.FindTask<OnlineTask_DownloadSaveGame>();
		if (existingTask == null) {
			OnlineManager.Instance.AddTask(new OnlineTask_DownloadSaveGame(), OnDownloadSaveGameTaskFinished);
		}
	}
	
	static void UploadSaveGame() {
		OnlineTask existingTask = OnlineManager.Instance.FindTask<OnlineTask_UploadSaveGame>();
		if (existingTask == null) {
			s_requireUploadSaveGame = false;
			OnlineManager.Instance.AddTask(new OnlineTask_UploadSaveGame(s_saveGameToken), OnUploadSaveGameTaskFinished);
		}
	}
	
	static void UpdateProfile() {
		if (!ItemManager.Instance.IsLoaded) {
			return;
		}
		
		OnlineTask existingTask = OnlineManager.Instance.FindTask<OnlineTask_UpdateProfile>();
		if (existingTask == null) {
			OnlineManager.Instance.AddTask(new OnlineTask_UpdateProfile(), OnUpdateProfileTaskFinished);
		}
	}
	
	static void OnUpdateProfileTaskFinished(OnlineTask task)
	{
		if (task.LastResult == OnlineClient.Result.Success) {
			OnlineManager.Instance.SetPlayer(((OnlineTask_UpdateProfile)task).UpdatedPlayer);
		}
	}
	
	static void OnDownloadSaveGameTaskFinished(OnlineTask task) {
		if (task.LastResult == OnlineClient.Result.Success) {
			try {
				OnlineTask_DownloadSaveGame downloadTask = (OnlineTask_DownloadSaveGame)task;
				SaveGame dsg = downloadTask.SaveGame;
				
				// set missing id from downloaded save
				if (string.IsNullOrEmpty(dsg.Id)) {
					if ( string.IsNullOrEmpty(s_saveGame.Id) ) {
						dsg.SetId(OnlineManager.Instance.Player.id);
					} else {
						dsg.SetId(s_saveGame.Id);   
					}
				}
				
				
				switch (downloadTask.MergeMode) {
					case SaveGameMergeMode.Normal: MergeLocalWithDownloadedSaveGame(downloadTask); break;
					case SaveGameMergeMode.Overwrite: OverwriteLocalWithDownloadedSaveGame(downloadTask); break;
				}
			} catch (Exception) {
			}
		}
	}
	
	static void MergeLocalWithDownloadedSaveGame(OnlineTask_DownloadSaveGame task) {
		SaveGame remote = task.SaveGame;
		
		//	Clear the modified flag on the downloaded remote save
		remote.ClearIsModified();
		
		//	Apply any changes that have happened locally to the remote save
		remote.ApplyLocalChanges(s_saveGame);
		
		bool uploadRequired = remote.IsModified;
		
		if (string.IsNullOrEmpty(s_saveGame.Id)) {
			uploadRequired = true;
		}
		
		remote.IsFristShare = s_saveGame.IsFristShare;
		
		//	Set the merged local save to the combined save
		s_saveGame = remote;
		s_saveGame.AddExternalModification();
		
		//	Save the combined save to disk
		s_saveGame.Save(s_saveGamePath);
		
		//	Store the new token
		s_saveGameToken = task.Token;
		
		//	If re-upload is required, do it
		if (uploadRequired) {
			UploadSaveGame();
		}
		
		//	Reload ranks
		Singleton<RankManager>.Instance.Load();
		
		//	Reload items (only if already loaded, that is, not Title_Load)
		if (ItemManager.Instance.IsLoaded) {
			ItemManager.Instance.Load(false);
			
			//	Reload missions (unless we're currently running a mission)
			if (Mission.Instance.IsRunningOrStopped == false) {
				Singleton<MissionManager>.Instance.Load();
			}
		}
		
		//	Raise event
		if (Synchronised != null) {
			Synchronised();
		}
	}
	
	static void OverwriteLocalWithDownloadedSaveGame(OnlineTask_DownloadSaveGame task) {
		//	Set the local save game to the downloaded one
		s_saveGame = task.SaveGame;
		s_saveGame.AddExternalModification();
		
		//	Save the new save to disk
		s_saveGame.Save(s_saveGamePath);
		
		//	Store the new token
		s_saveGameToken = task.Token;
		
		//	We lost a server conflict, so remove all tasks
		OnlineManager.Instance.RemoveAllTasks<OnlineTask>();
		
		//	Reload ranks
		Singleton<RankManager>.Instance.Load();
		
		//	Reload items
		ItemManager.Instance.Load(true);

		//	Reload mission progress and medals
		Singleton<MissionManager>.Instance.Load();
			
		//	If the user is on the hub, refresh it
		GUIPiece.SnapHideAll();
		
		GUIScreen.Get<GUIScreen_TitleLoad>().ShowAndTranisitionToHub();
	}
	
	
	static void OnUploadSaveGameTaskFinished(OnlineTask task) {
		if (task.LastResult == OnlineClient.Result.Success) {
			OnlineTask_UploadSaveGame uploadTask = (OnlineTask_UploadSaveGame)task;
			s_saveGameToken = uploadTask.Token;
				
			UpdateProfile();
		} else {
			s_requireUploadSaveGame = true;
			//	There was a data conflict, which means we need to re-download
			if (task.LastResult == OnlineClient.Result.DataConflict) {
				DownloadSaveGame();
			}
		}
	}
	
	
	public static void Save() {
		if (s_saveGame.Save(s_saveGamePath)) {
			s_requireUploadSaveGame = true;
		}
	}
	
	
	
	
	void OnLoggedIn() {
		DownloadSaveGame();
		s_saveGame.SubmitMissionRatings();
	}
	
	void OnSubmitHighScores() {
		s_saveGame.SubmitHighScores();
	}
	
	
	void Awake() {
		DontDestroyOnLoad(gameObject);
		
		
		string path = Application.persistentDataPath;
		#if UNITY_ANDROID && !UNITY_EDITOR
			using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity");
				using (AndroidJavaClass pathUtils = new AndroidJavaClass("com.altedor.skisafari2.PathUtils")) {
					path = pathUtils.CallStatic<string>("getDataPath", activity, "data");
				}
			}
		#endif
		s_saveGamePath = path + "/default.savegame";
		
		s_saveGame = new SaveGame();
		s_saveGame.Load(s_saveGamePath);
	}
	
	void Start() {
		// Register for notifications
		OnlineManager.Instance.LoggedIn += OnLoggedIn;
		GameManager.Instance.SubmitHighScores = OnSubmitHighScores;
	}
	
	[System.Diagnostics.Conditional("LOCAL_DEBUG")]
	static void LocalLog(string log) {
	}
	
	void OnApplicationPause(bool pause) { 
		if (!pause) {
			Synchronise(false);
		}
	}
}
