using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A platform account (set up in the scene) that can be linked to the online player. The
/// platform sign-in fills AccountId and the other account details; without it the account stays
/// unauthenticated and cannot be linked.
/// </summary>
public class OnlineAccount : MonoBehaviour
{
	public static List<OnlineAccount> Instances = new List<OnlineAccount>();

	public static Action<OnlineAccount> Linked;
	public static Action<OnlineAccount> Unlinked;

	public string accountType;
	public string displayName;
	public string iconName;

	// Filled by the platform sign-in
	public string AccountId { get; set; }
	public string AccountName { get; set; }
	public string ExtraUserData { get; set; }
	public List<string> FriendAccountIds { get; private set; }
	public string VerifyIdentityToken { get; set; }
	public string VerifyPublicKeyURL { get; set; }
	public string VerifyTimestamp { get; set; }
	public string VerifySalt { get; set; }
	public string LastAuthFailReason { get; set; }

	public bool IsAuthenticated { get { return !string.IsNullOrEmpty(AccountId); } }
	public bool IsLinked { get; private set; }
	public bool HasError { get; private set; }
	public OnlineClient.Result LastResult { get; private set; }

	// True while a link request for this account is queued or running
	public bool IsProcessing
	{
		get { return OnlineManager.Instance.FindTask<OnlineTask_LinkAccount>(t => t.Account == this) != null; }
	}

	/// <summary>
	/// Does nothing for a linked account unless forced, e.g. to link it again to a new player.
	/// </summary>
	public void Link(bool force)
	{
		if ((IsLinked && !force) || IsProcessing)
		{
			return;
		}

		if (!IsAuthenticated)
		{
			HasError = true;
			LastResult = OnlineClient.Result.NotLoggedIn;
			return;
		}

		OnlineManager.Instance.AddTask(new OnlineTask_LinkAccount(this), OnLinkTaskFinished);
	}

	public void Unlink()
	{
		IsLinked = false;
		if (Unlinked != null)
		{
			Unlinked(this);
		}
	}

	public void ClearError()
	{
		HasError = false;
		LastResult = OnlineClient.Result.OK;
		LastAuthFailReason = string.Empty;
	}

	void OnLinkTaskFinished(OnlineTask task)
	{
		OnlineTask_LinkAccount linkTask = (OnlineTask_LinkAccount)task;
		LastResult = task.LastResult;
		if (task.LastResult != OnlineClient.Result.OK)
		{
			HasError = true;
			return;
		}

		// A conflict resolved by aborting finishes without a player and leaves the account unlinked.
		if (linkTask.ResultPlayer == null)
		{
			return;
		}

		IsLinked = true;
		OnlineManager.Instance.UpdatePlayerAfterLinkingAccount(this, linkTask.ResultPlayer);
		if (Linked != null)
		{
			Linked(this);
		}
	}

	void Awake()
	{
		FriendAccountIds = new List<string>();
		Instances.Add(this);
	}

	void OnDestroy()
	{
		Instances.Remove(this);
	}
}
