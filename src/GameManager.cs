using System;
using UnityEngine;

/// <summary>
/// Keeps the player's online nickname in step with the chosen name and tells the save game when
/// to submit its high scores.
/// </summary>
public class GameManager : Singleton<GameManager>
{
	// Set by the save game manager; submits the unsubmitted high scores.
	public Action SubmitHighScores;

	/// <summary>
	/// Null or empty keeps the current online name, or takes the local player name when there is
	/// none yet. Logged-in players also send the name with their profile.
	/// </summary>
	public void SetNickName(string nickName)
	{
		if (string.IsNullOrEmpty(nickName))
		{
			nickName = string.IsNullOrEmpty(OnlineManager.Instance.PlayerName) ? SaveGameManager.LocalPlayerName : OnlineManager.Instance.PlayerName;
		}
		OnlineManager.Instance.PlayerName = nickName;

		if (!OnlineManager.Instance.IsLoggedIn)
		{
			return;
		}

		if (OnlineManager.Instance.FindTask<OnlineTask_UpdateProfile>() == null)
		{
			OnlineManager.Instance.AddTask(new OnlineTask_UpdateProfile(), OnUpdateProfileTaskFinished);
		}

		// Scores go out under the new name.
		OnLoggedIn();
	}

	// Unsubmitted high scores are sent once logged in.
	void OnLoggedIn()
	{
		if (SubmitHighScores != null)
		{
			SubmitHighScores();
		}
	}

	void OnUpdateProfileTaskFinished(OnlineTask task)
	{
		if (task.LastResult == OnlineClient.Result.OK)
		{
			OnlineManager.Instance.SetPlayer(((OnlineTask_UpdateProfile)task).UpdatedPlayer);
		}
	}

	void Start()
	{
		OnlineManager.Instance.LoggedIn += OnLoggedIn;
	}
}
