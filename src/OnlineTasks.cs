/*
 * Defines the asynchronous server requests the online layer runs, each a subclass of a shared task
 * base. The base moves a task from Waiting to Processing to Finished. Start calls DoStart, which
 * by default calls Process. Process sends a POST when GetPostData returns data and a GET
 * otherwise, with OnRequestFinished as the callback. That callback stores the result, object and
 * headers, then routes to DoHandleRequestSuccess or DoHandleRequestError, which subclasses
 * override to parse their response or to retry. Finish raises Finished once per run, while Restart
 * puts a task back into Waiting and raises Restarted for whoever drives it.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

// --------------------------------------------------------------
// Base class for all asynchronous online tasks
// --------------------------------------------------------------
public abstract class OnlineTask {
	// Events
	public System.Action<OnlineTask> Restarted;
	/// <summary>
	/// Raised by Finish once each time the task enters Finished; listeners read the results from
	/// the task passed in.
	/// </summary>
	public System.Action<OnlineTask> Finished;
	
	// State data
	private OnlineTaskStatus m_status;
	/// <summary>
	/// Stays Unknown until a response or an Abort sets it.
	/// </summary>
	private OnlineClient.Result m_lastResult = OnlineClient.Result.Unknown;
	private object m_resultObj;
	private Dictionary<string, string> m_responseHeaders;
	
	// Constructor
	protected OnlineTask() {}

	// -------------------------------------------------------
	// Public
	// -------------------------------------------------------

	// Synchronous properties
	public OnlineTaskStatus Status { get { return m_status; } }
	public OnlineClient.Result LastResult { get { return m_lastResult; } }
	public object ResultObj { get { return m_resultObj; } }
	public Dictionary<string, string> ResponseHeaders { get { return m_responseHeaders; } }
	public abstract OnlineTaskPriority Priority { get; }
	public abstract string Url { get; }

	/// <summary>
	/// Status becomes Waiting before DoStart, so a subclass that declines to send, such as login or
	/// account linking, leaves the task Waiting and not in its previous state.
	/// </summary>
	public void Start() {
		m_status = OnlineTaskStatus.Waiting;
		DoStart();
	}
	
	/// <summary>
	/// Does nothing to a task already Finished, so its result is not overwritten. Otherwise it
	/// records the given result and finishes, without acting on a request already sent.
	/// </summary>
	public void Abort(OnlineClient.Result result = OnlineClient.Result.Aborted) {
		if (m_status != OnlineTaskStatus.Finished) {
			m_lastResult = result;
			Finish();
		}
	}
	
	/// <summary>
	/// Only a task that has been started can be restarted. It does not call DoStart; it only sets
	/// Waiting and raises Restarted, leaving the next start to whoever handles that event.
	/// </summary>
	public void Restart() {
		// Allow re-starting a finished task
		if (m_status != OnlineTaskStatus.Idle) {
			m_status = OnlineTaskStatus.Waiting;
			if (Restarted != null) {
				Restarted(this);
			}
		}
	}

	// -------------------------------------------------------
	// Protected
	// -------------------------------------------------------

	// Get data to append to POST request
	protected virtual Hashtable GetPostData() {
		return null;
	}

	// Single point to mark request processing started
	protected void Process() {
		m_status = OnlineTaskStatus.Processing;
		DoProcess();
	}

	// Single point to mark request finish for outside callers
	protected void Finish() {
		// The status check makes Finish idempotent within one run: repeated calls from a handler
		// and from Abort raise Finished only once.
		if (m_status != OnlineTaskStatus.Finished) {
			m_status = OnlineTaskStatus.Finished;
			if (Finished != null) {
				Finished(this);
			}
		}
	}
	
	// Force the task to process
	protected virtual void DoStart() {
		Process();
	}

	// Send the request to the server
	protected virtual void DoProcess() {
		// The method depends only on GetPostData: null sends a GET to Url, and any hashtable, even
		// an empty one, sends a POST.
		var postData = GetPostData();
		if (postData != null) {
			OnlineClient.Instance.Post(Url, postData, OnRequestFinished);
		}
		else {
			OnlineClient.Instance.Get(Url, OnRequestFinished);
		}
	}

	// Handle a request error
	protected virtual void DoHandleRequestError() {
		// Lets the manager react to the failure before listeners see the task finished; subclasses
		// that retry replace this with Restart.
		OnlineManager.Instance.HandleRequestError(this);
		Finish();
	}

	// Handle a request success
	protected virtual void DoHandleRequestSuccess() {
		Finish();
	}

	// Handle request finished
	protected void OnRequestFinished(OnlineClient.Result result, object obj, Dictionary<string, string> responseHeaders) {
		m_lastResult = result;
		m_resultObj = obj;
		m_responseHeaders = responseHeaders;
		// A handler that throws, including on a failed cast of the result object, still finishes
		// the task with the result as received, so it does not stay in Processing.
		try {
			if (m_lastResult == OnlineClient.Result.Success) {
				DoHandleRequestSuccess();
			}
			else {
				DoHandleRequestError();
			}
		}
		catch (InvalidCastException) {
			Finish();
		}
		catch (System.Exception) {
			Finish();
		}
	}

	// Debug string
	public override string ToString() {
		return this.GetType().Name + ", " + m_status + ", " + m_lastResult;
	}
}

// --------------------------------------------------------------
// Task to download the save game                   
// --------------------------------------------------------------
public class OnlineTask_DownloadSaveGame : OnlineTask {
	// Internal data
	private string m_token;
	/// <summary>
	/// Set on the first successful parse and reused if the success handler runs again, so the bytes
	/// are loaded only once.
	/// </summary>
	private SaveGame m_saveGame;
	private SaveGameMergeMode m_mergeMode;
	
	// Constructor
	public OnlineTask_DownloadSaveGame() {}
	
	// -------------------------------------------------------
	// Public
	// -------------------------------------------------------

	// Synchronous properties
	public string Token { get { return m_token; } }
	public SaveGame SaveGame { get { return m_saveGame; } }
	public SaveGameMergeMode MergeMode { get { return m_mergeMode; } }
	/// <summary>
	/// True only when the downloaded and the current save game both carry non-empty ids that
	/// differ; a missing id on either side is never a conflict.
	/// </summary>
	public bool HasIdConflict {
		get {
			return m_saveGame != null &&
				!string.IsNullOrEmpty(m_saveGame.Id) &&
				!string.IsNullOrEmpty(SaveGameManager.CurrentSaveGame.Id) &&
				m_saveGame.Id != SaveGameManager.CurrentSaveGame.Id;
		}
	}

	public override OnlineTaskPriority Priority {
		get { return OnlineTaskPriority.DownloadSaveGame; }
	}
	
	public override string Url {
		get { return "/savegame/load"; }
	}

	// Resolve the game ID conflict
	public void ResolveIdConflict() {
		// Ends the wait left by the success handler: it records Overwrite as the way to apply the
		// downloaded save and finishes the task. Without a conflict MergeMode keeps its default.
		m_mergeMode = SaveGameMergeMode.Overwrite;
		Finish();
	}

	protected override void DoHandleRequestSuccess() {
		if (m_saveGame == null) {
			if (ResponseHeaders == null) {
				Abort(OnlineClient.Result.UnexpectedResponse);
				return;
			}

			// The token header must be present even when it is empty; without it the reply counts
			// as unexpected.
			if (!ResponseHeaders.ContainsKey("x-game-save-token")) {
				Abort(OnlineClient.Result.UnexpectedResponse);
				return;
			}
			
			var saveGameBytes = (byte[])ResultObj;
			var token = ResponseHeaders["x-game-save-token"];
			// Bytes and token must come together. Both present loads the save. Both absent means
			// the server holds no save and yields a fresh SaveGame with no token. One without the
			// other aborts.
			if (saveGameBytes != null && saveGameBytes.Length > 0 && !string.IsNullOrEmpty(token)) {
				var saveGame = new SaveGame();
				if (!saveGame.Load(saveGameBytes)) {
					Abort(OnlineClient.Result.UnexpectedResponse);
					return;
				}
				m_saveGame = saveGame;
				m_token = token;
			}
			else if ((saveGameBytes == null || saveGameBytes.Length == 0) && string.IsNullOrEmpty(token)) {
				m_saveGame = new SaveGame();
			}
			else {
				Abort(OnlineClient.Result.UnexpectedResponse);
				return;
			}
		}

		// On a conflict the task stays in Processing without finishing until ResolveIdConflict is
		// called, so Finished fires only after that choice.
		if (HasIdConflict) {
			// Conflict detected between client and server save game ID's
			return;
		}
		
		Finish();
	}
	
	// Debug string
	public override string ToString() {
		return base.ToString() + " - " + Token + ", " + HasIdConflict;
	}
}

// --------------------------------------------------------------
// Task to link account to the server
// --------------------------------------------------------------
public class OnlineTask_LinkAccount : OnlineTask {
	/// <summary>
	/// None means no choice yet, and Abort unlinks the account. CurrentPlayer and OtherPlayer are
	/// sent to the server as resolve_use_mine and resolve_use_other.
	/// </summary>
	public enum ConflictResolution {
		None,
		Abort,
		CurrentPlayer,
		OtherPlayer,
	}
	
	// Internal data
	private OnlineAccount m_account;
	private OnlinePlayer m_resultPlayer;
	
	// Constructor
	public OnlineTask_LinkAccount(OnlineAccount account) {
		m_account = account;
	}

	// Synchronous properties
	public override OnlineTaskPriority Priority {
		get { return OnlineTaskPriority.LinkAccount; }
	}

	public override string Url {
		get { return "/linkaccount"; }
	}
	
	public OnlineAccount Account {
		get { return m_account; }
	}
	
	public OnlinePlayer ResultPlayer {
		get { return m_resultPlayer; }
	}
	
	public bool HasConflict { get; private set; }
	public OnlinePlayer CurrentConflictPlayer { get; private set; }
	public OnlinePlayer OtherConflictPlayer { get; private set; }
	public ConflictResolution CurrentConflictResolution { get; private set; }
	
	// Resolve conflict
	public void ResolveConflict(ConflictResolution conflictResolution) {
		// Only records the choice; DoStart acts on it the next time the task is started.
		CurrentConflictResolution = conflictResolution;
	}

	protected override Hashtable GetPostData() {
		var postData = new Hashtable();
		postData["acc_type"] = m_account.accountType;
		postData["acc_id"] = m_account.AccountId;
		postData["acc_name"] = m_account.AccountName;
		postData["extradata"] = m_account.ExtraUserData;
		// With no conflict, or a resolution of None or Abort, neither resolve flag is sent.
		if (CurrentConflictResolution == ConflictResolution.CurrentPlayer) {
			postData["resolve_use_mine"] = true;
		}
		else if (CurrentConflictResolution == ConflictResolution.OtherPlayer) {
			postData["resolve_use_other"] = true;
		}
		// Properties below are used for verification only for platforms that support it
		var verifyToken = m_account.VerifyIdentityToken;
		if (!string.IsNullOrEmpty(verifyToken)) {
			postData["acc_verify"] = verifyToken;
		}
		// These three are sent on every request even when empty or null; only acc_verify is left
		// out when empty.
		postData["acc_public_key_url"] = m_account.VerifyPublicKeyURL;
		postData["acc_timestamp"] = m_account.VerifyTimestamp;
		postData["acc_salt"] = m_account.VerifySalt;
		return postData;
	}

	// Override to wait until successful account validation
	protected override void DoStart() {
		// If there's an unresolved conflict, do nothing until this is resolved
		if (HasConflict && CurrentConflictResolution == ConflictResolution.None) {
			return;			
		}

		// If aborting, unlink account. We'll need to link again if the user signs in the given account type
		if (HasConflict && CurrentConflictResolution == ConflictResolution.Abort) {
			m_account.Unlink();
			Finish();
		}
		else {
			// With no conflict, or once a player has been chosen, the link request is sent,
			// carrying the matching resolve flag.
			Process();
		}
	}
	
	protected override void DoHandleRequestSuccess() {
		try {
			var core = (Hashtable)ResultObj;
			var error = HashtableUtils.GetString(core, "error");
			// A non-empty error is read as an id conflict. Both players are parsed for display,
			// the choice is reset to None, and the task goes back to Waiting, where DoStart holds
			// it until ResolveConflict picks a side. Another error after resolving starts the same
			// cycle again.
			if (!string.IsNullOrEmpty(error)) {
				// Account ID conflict
				HasConflict = true;
				CurrentConflictPlayer = new OnlinePlayer(HashtableUtils.GetHashtable(core, "player"));
				OtherConflictPlayer = new OnlinePlayer(HashtableUtils.GetHashtable(core, "other_player"));
				CurrentConflictResolution = ConflictResolution.None;
				Restart();
			}
			else {
				// Success
				var player = HashtableUtils.GetHashtable(core, "player");
				m_resultPlayer = new OnlinePlayer(player);
				Finish();
			}
		}
		catch (System.Exception) {
			// A missing or wrongly typed result object lands here and ends the task as an
			// unexpected response.
			Abort(OnlineClient.Result.UnexpectedResponse);
		}
	}

	// Debug string
	public override string ToString() {
		return base.ToString() + " - " + m_account.accountType;
	}
}

// --------------------------------------------------------------
// Task to load events
// --------------------------------------------------------------
public class OnlineTask_LoadEvents : OnlineTask {
	// Constructor
	public OnlineTask_LoadEvents() {}

	// -------------------------------------------------------
	// Public
	// -------------------------------------------------------

	public override OnlineTaskPriority Priority {
		get { return OnlineTaskPriority.LoadEvents; }
	}
	
	/// <summary>
	/// Nothing else is overridden, so this is a plain GET whose reply is left unparsed in ResultObj
	/// for the caller.
	/// </summary>
	public override string Url {
		get { return "/events/current"; }
	}
}

// --------------------------------------------------------------
// Task to load leaderboard scores
// --------------------------------------------------------------
public class OnlineTask_LoadLeaderboard : OnlineTask {
	// Internal data
	private string m_leaderboardId;
	private LeaderboardScope m_scope;
	private List<OnlineLeaderboardEntry> m_entries = new List<OnlineLeaderboardEntry>();
	/// <summary>
	/// Ascending until a response says otherwise; the restoring constructor sets Descending.
	/// </summary>
	private LeaderboardSorting m_sorting = LeaderboardSorting.Ascending;
	private string m_url;

	// Constructor
	public OnlineTask_LoadLeaderboard(string leaderboardId, LeaderboardScope scope, string url) {
		m_leaderboardId = leaderboardId;
		m_url = url;
		m_scope = scope;
	}
	
	// For restore lasttime scores
	public OnlineTask_LoadLeaderboard(string leaderboardId, LeaderboardScope scope, string url, List<OnlineLeaderboardEntry> entries) : this(leaderboardId, scope, url) {
		this.m_entries = new List<OnlineLeaderboardEntry>();
		this.m_entries = entries;
		// Entries holds the passed list itself, so the earlier scores are available before the
		// request completes.
		this.m_sorting = LeaderboardSorting.Descending;
	}


	// -------------------------------------------------------
	// Public
	// -------------------------------------------------------

	// Synchronous properties
	public string LeaderboardId { get { return m_leaderboardId; } }
	public List<OnlineLeaderboardEntry> Entries { get { return m_entries; } }
	public LeaderboardSorting Sorting { get { return m_sorting; } }
	public LeaderboardScope Scope { get { return m_scope; } }

	public override OnlineTaskPriority Priority {
		get { return OnlineTaskPriority.LoadLeaderboard; }
	}

	public override string Url {
		get { return m_url; }
	}

	// Override to specify additional parameters
	protected override Hashtable GetPostData () {
		// The Friends scope posts the ids of the friends the manager already knows, so three
		// friends give a player_ids list of three ids, and no friends gives an empty list that is
		// still posted. Every other scope sends a GET.
		if (m_scope == LeaderboardScope.Friends) {
			var friendIdList = new ArrayList(OnlineManager.Instance.FriendPlayers.Count);
			OnlineManager.Instance.FriendPlayers.ForEach(f => friendIdList.Add(f.id));
			var results = new Hashtable();
			results["player_ids"] = friendIdList;
			return results;
		}
		return null;
	}

	protected override void DoHandleRequestSuccess() {
		try {
			// A new list replaces the old one instead of clearing it, so a list handed to the
			// restoring constructor is left as it was. Sorting resets to Ascending before the
			// response's value is read.
			m_entries = new List<OnlineLeaderboardEntry>();
			m_sorting = LeaderboardSorting.Ascending;
			Hashtable core = (Hashtable)ResultObj;

			var scores = HashtableUtils.GetArrayList(core, "scores");
			foreach (Hashtable entryData in scores) {
				var entry = new OnlineLeaderboardEntry(entryData);
				m_entries.Add(entry);
			}

			m_sorting = OnlineLeaderboard.ParseLeaderboardSorting(HashtableUtils.GetString(core, "lb_sorting"));
			Finish();
		}
		catch (System.Exception) {
			// If parsing throws partway, the task aborts and keeps the entries added so far.
			Abort(OnlineClient.Result.UnexpectedResponse);
		}
	}

    // Public entry point to handle a request result from outside the task
    public void OnRequestFinishedFromKT(OnlineClient.Result result, object obj, Dictionary<string, string> responseHeaders) {
        // Feeds a response obtained elsewhere into the same success and error handling as a
        // request this task sent itself.
        OnRequestFinished(result, obj, responseHeaders);
    }

	// Debug string
	public override string ToString() {
		return base.ToString() + String.Format(" - {0}, {1}", m_leaderboardId, m_scope);
	}
}

// --------------------------------------------------------------
// Task to load news
// --------------------------------------------------------------
public class OnlineTask_LoadNews : OnlineTask {
	private List<OnlineNewsItem> m_newsItems = new List<OnlineNewsItem>();
	
	// Constructor
	public OnlineTask_LoadNews() {}
	
	// -------------------------------------------------------
	// Public
	// -------------------------------------------------------
	
	public List<OnlineNewsItem> NewsItems {
		get { return m_newsItems; }
	}

	public override OnlineTaskPriority Priority {
		get { return OnlineTaskPriority.LoadNews; }
	}
	
	public override string Url {
		get { return "/news/combined"; }
	}
	
	protected override void DoHandleRequestSuccess() {
		try {
			var newsList = (ArrayList)ResultObj;
			// The same list is cleared and refilled, so callers holding NewsItems see the new
			// items. Items the news constructor left invalid are still added, and IsValid is left
			// for consumers to check.
			m_newsItems.Clear();
			foreach (Hashtable newsData in newsList) {
				var newsItem = new OnlineNewsItem(newsData);
				m_newsItems.Add(newsItem);
			}
			Finish();
		}
		catch (System.Exception) {
			Abort(OnlineClient.Result.UnexpectedResponse);
		}
	}
}

// --------------------------------------------------------------
// Task to login
// --------------------------------------------------------------
public class OnlineTask_Login : OnlineTask {
	// Key used for device ID in player prefs
	public const string LastDevIdKey = "last_dev_id";

	/// <summary>
	/// Minimum wait before retrying after a network failure; ErrorReconnectMinInterval is the wait
	/// after any other failure.
	/// </summary>
	private const float NetworkReconnectMinInterval = 5.0f; // 5s
	private const float ErrorReconnectMinInterval = 30.0f; // 30s

	// Internal data
	private OnlinePlayer m_player;

	// Constructor
	public OnlineTask_Login() {}

	// -------------------------------------------------------
	// Public
	// -------------------------------------------------------

	// Synchronous properties
	public OnlinePlayer Player { get { return m_player; } }
	/// <summary>
	/// A Time.realtimeSinceStartup value before which DoStart will not send; the error handler sets
	/// it.
	/// </summary>
	public float TimeToLogin { get; set; }
	public override OnlineTaskPriority Priority { get { return OnlineTaskPriority.Login; } }
	public override string Url { get { return "/login"; } }
	public static string LoginIdentifier { get { return UUIDUtils.GetUniqueDeviceId (); } }

	protected override Hashtable GetPostData() {
		var postData = new Hashtable();
        postData["game_ver"] = AppInfo.Version;
        postData["dev_id"] = LoginIdentifier;
		// The device id saved by the last successful login, if any, is sent alongside the current
		// one.
		var lastDevId = PlayerPrefs.GetString(LastDevIdKey);
		if (!string.IsNullOrEmpty(lastDevId)) {
			postData[LastDevIdKey] = lastDevId;
		}
        postData["sec"] = OnlineClient.ServerSecData;
        return postData;
	}
	
	protected override void DoStart() {
		// 1. Check delayed login time to prevent DOSing server
		// 2. If game update is required, don't login and force game update GUI to show
		if (Time.realtimeSinceStartup < TimeToLogin || OnlineManager.IsGameUpdateRequiredForLogin) {
			// Returning leaves the task Waiting with nothing sent, so a login happens only when
			// the task is started again after the delay and once no update is required.
			return;
		}

		Process();
	}
	
	protected override void DoHandleRequestSuccess() {
		try {
			var core = (Hashtable)ResultObj;
			var player = HashtableUtils.GetHashtable(core, "player");
			m_player = new OnlinePlayer(player);
			// Saved only after the player data parses, so a failed login never records the device
			// id.
			PlayerPrefs.SetString(LastDevIdKey, LoginIdentifier);
			Finish();
		}
		catch (System.Exception) {
			Abort(OnlineClient.Result.UnexpectedResponse);
		}
	}

	// A failed login is tried again: soon after a network failure, later after a server error, and not before the block it caused ends
	protected override void DoHandleRequestError() {
		OnlineManager.Instance.HandleRequestError(this);
		// The network check relies on the enum order: every result from DNSError through
		// OtherWebException counts as a network failure.
		bool networkError = LastResult >= OnlineClient.Result.DNSError && LastResult <= OnlineClient.Result.OtherWebException;
		// The wait is the longer of the base interval and the manager's remaining block time. A
		// server error at 100 s with 45 s of block left gives TimeToLogin 145, and a network error
		// with no block left gives 105.
		TimeToLogin = Time.realtimeSinceStartup + Mathf.Max(networkError ? NetworkReconnectMinInterval : ErrorReconnectMinInterval, OnlineManager.Instance.BlockRequestsTimeRemaining);
		// The error path never finishes the task; Restart returns it to Waiting for another
		// attempt.
		Restart();
	}
	
	// Debug string
	public override string ToString() {
		// Shows the seconds left before the next login may be sent, never below zero.
		return base.ToString() + " - " + Mathf.Max(0.0f, TimeToLogin - Time.realtimeSinceStartup);
	}
}

// --------------------------------------------------------------
// Task to lookup friends from all linked accounts                   
// --------------------------------------------------------------
public class OnlineTask_LookupAccountFriends : OnlineTask {
	private List<OnlinePlayer> m_friendPlayers = new List<OnlinePlayer>();

	// Constructor
	public OnlineTask_LookupAccountFriends() {}
	
	public List<OnlinePlayer> FriendPlayers {
		get { return m_friendPlayers; }
	}

	public override OnlineTaskPriority Priority {
		get { return OnlineTaskPriority.LookupFriends; }
	}

	public override string Url {
		get { return "/players/lookupacc"; }
	}

	/// <summary>
	/// True when at least one linked account has friend ids; without one, GetPostData would post an
	/// empty players list.
	/// </summary>
	public static bool DoesAnyAccountHaveFriends() {
		foreach (var account in OnlineAccount.Instances) {
			if (account.IsLinked && account.FriendAccountIds.Count > 0) {
				// Found account with friends
				return true;
			}
		}
		return false;
	}

	// Override to specify additional parameters
	protected override Hashtable GetPostData () {
		// One entry per friend id of every linked account. Unlinked accounts contribute nothing,
		// and a friend known under two account types is sent twice.
		var accountList = new ArrayList();
		foreach (var account in OnlineAccount.Instances) {
			if (account.IsLinked) {
				foreach (var accountId in account.FriendAccountIds) {
					var accountKeyValue = new Hashtable();
					accountKeyValue["acc_type"] = account.accountType;
					accountKeyValue["acc_id"] = accountId;
					accountList.Add(accountKeyValue);
				}
			}
		}
		var results = new Hashtable();
		results ["players"] = accountList;
		return results;
	}
	
	protected override void DoHandleRequestSuccess() {
		try {
			var results = (ArrayList)ResultObj;
			m_friendPlayers.Clear();
			foreach (Hashtable result in results) {
				var error = HashtableUtils.GetString(result, "error");
				if (string.IsNullOrEmpty(error)) {
					var playerData = HashtableUtils.GetHashtable(result, "player");
					string friendPlayerId = HashtableUtils.GetString(playerData, "player_id");
					// Results are merged by player_id, so a friend found through two accounts
					// gives one OnlinePlayer with an account entry added for each result.
					var friendPlayer = m_friendPlayers.Find(f => f.id == friendPlayerId);
					if (friendPlayer == null) {
						friendPlayer = new OnlinePlayer(playerData);
						m_friendPlayers.Add(friendPlayer);
					}

					// Add account info on the friend
					var accountType = HashtableUtils.GetString(result, "acc_type");
					var accountId = HashtableUtils.GetString(result, "acc_id");
					// These entries are appended after any accounts the OnlinePlayer constructor
					// read from the player data. The account type is matched exactly, giving a
					// null account when no known type matches, and no account name is set.
					friendPlayer.accounts.Add(new OnlinePlayer.AccountInfo() {
						account = OnlineAccount.Instances.Find(a => a.accountType == accountType),
						id = accountId
					});						
				}
			}
			Finish();
		}
		catch (System.Exception) {
			Abort(OnlineClient.Result.UnexpectedResponse);
		}
	}

	// Debug string
	public override string ToString() {
		return base.ToString();
	}
}

// --------------------------------------------------------------
// Task to lookup friends by their player IDs
// --------------------------------------------------------------
public class OnlineTask_LookupFriendsById : OnlineTask {
	// Internal data
	private List<string> m_playerIds;
	private List<OnlinePlayer> m_friendPlayers = new List<OnlinePlayer>();

	// Constructor
	public OnlineTask_LookupFriendsById(List<string> playerIds) {
		// The caller's list is kept, not copied; GetPostData copies it into the request each time
		// it is sent.
		m_playerIds = playerIds;
	}

	public List<string> PlayerIds {
		get { return m_playerIds; }
	}
	
	public List<OnlinePlayer> FriendPlayers {
		get { return m_friendPlayers; }
	}
	
	public override OnlineTaskPriority Priority {
		get { return OnlineTaskPriority.LookupFriendsById; }
	}
	
	public override string Url {
		get { return "/players/lookupid"; }
	}
	
	// Override to specify additional parameters
	protected override Hashtable GetPostData () {
		var results = new Hashtable();
		results["player_ids"] = new ArrayList(m_playerIds);
		return results;
	}

	protected override void DoHandleRequestSuccess() {
		try {
			var results = (ArrayList)ResultObj;
			m_friendPlayers.Clear();
			// Entries with an error are skipped, so FriendPlayers can be shorter than PlayerIds;
			// unlike the account friend lookup, no duplicate check is made.
			foreach (Hashtable result in results) {
				string error = HashtableUtils.GetString(result, "error");
				if (string.IsNullOrEmpty(error)) {
					var playerData = HashtableUtils.GetHashtable(result, "player");
					var friendPlayer = new OnlinePlayer(playerData);
					m_friendPlayers.Add(friendPlayer);
				}
			}
			Finish();
		}
		catch (System.Exception) {
			Abort(OnlineClient.Result.UnexpectedResponse);
		}
	}

	// Debug string
	public override string ToString() {
		return base.ToString() + String.Format(" - {0} player ids", m_playerIds.Count);
	}
}

// --------------------------------------------------------------
// Task to request server rank prediction
// --------------------------------------------------------------
public class OnlineTask_RankPrediction : OnlineTask {
	// Internal data
	private string m_leaderboardId;
	private int m_score;
	private float m_rank;
	
	// Constructor
	public OnlineTask_RankPrediction(string leaderboardId, int score, bool clearCache) {
		m_leaderboardId = leaderboardId;
		m_score = score;
		if (clearCache) {
			// Runs after the fields are set because Url is built from them; it clears what the
			// client cached for that exact URL.
			OnlineClient.Instance.ClearCacheUrl(Url);
		}
	}

	// Synchronous properties
	public string LeaderboardId { get { return m_leaderboardId; } }
	public int Score { get { return m_score; } }
	public float Rank { get { return m_rank; } }

	public override OnlineTaskPriority Priority {
		get { return OnlineTaskPriority.RankPrediction; }
	}

	public override string Url {
		// Leaderboard "weekly" with score 1200 gives
		// "/scores/predictrank?lb_id=weekly&score=1200"; the id is inserted as given.
		get { return "/scores/predictrank?lb_id=" + m_leaderboardId + "&score=" + m_score; }
	}

	protected override void DoHandleRequestSuccess() {
		try {
			var core = (Hashtable)ResultObj;
			// Rank stays 0 until a response is parsed, and keeps its earlier value if the cast
			// throws.
			m_rank = HashtableUtils.GetFloat(core, "rank");
			Finish();
		}
		catch (System.Exception) {
			Abort(OnlineClient.Result.UnexpectedResponse);
		}
	}

	// Debug string
	public override string ToString() {
		return base.ToString() + String.Format(" - {0}, {1}", m_leaderboardId, m_score);
	}
}

// --------------------------------------------------------------
// Task to load server status level
// --------------------------------------------------------------
public class OnlineTask_ServerStatus : OnlineTask {
	// Internal data
	private string m_serverStatus;
	
	// Constructor
	public OnlineTask_ServerStatus() {}
	
	// -------------------------------------------------------
	// Public
	// -------------------------------------------------------

	// Synchronous properties
	public string ServerStatus { get { return m_serverStatus; } }

	public override OnlineTaskPriority Priority {
		get { return OnlineTaskPriority.ServerStatus; }
	}

	public override string Url {
		get { return "/serverstatus"; }
	}

	protected override void DoHandleRequestSuccess() {
		try {
			var core = (Hashtable)ResultObj;
			m_serverStatus = HashtableUtils.GetString(core, "status");
			Finish();
		}
		catch (System.Exception) {
			Abort(OnlineClient.Result.UnexpectedResponse);
		}
	}

	// Ignore errors
	protected override void DoHandleRequestError() {
		// Unlike the base handler, this does not pass the failure to the manager. The task just
		// finishes with ServerStatus left null, and LastResult still holds the error.
		Finish();
	}
}

// --------------------------------------------------------------
// Task to submit countly request
// --------------------------------------------------------------
public class OnlineTask_SubmitCountlyRequest : OnlineTask {
	// Internal data
	private string m_url;

	// Constructor
	public OnlineTask_SubmitCountlyRequest(string url) {
		// The URL is used exactly as given, and with no post data each submission is a GET.
		m_url = url;
	}

	// -------------------------------------------------------
	// Public
	// -------------------------------------------------------

	public override OnlineTaskPriority Priority {
		get { return OnlineTaskPriority.SubmitCountlyRequest; }
	}

	public override string Url {
		get { return m_url; }
	}

	protected override void DoHandleRequestError() {
		// A failed submission is reported to the manager and the task finishes, with no retry.
		OnlineManager.Instance.HandleRequestError(this);
		Finish();
	}

	// Debug string
	public override string ToString() {
		return base.ToString() + String.Format(" - {0}", Url);
	}
}
