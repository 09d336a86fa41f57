/*
 * Keeps a row of per-player point elements in step with the network client's blackboard and tracks
 * which player is the powerup target. On show it rebuilds the row and subscribes to blackboard
 * updates and messages, then unsubscribes on hide. Each update adds, refreshes, removes, sorts and
 * spaces the elements, and speech messages go to the sender's bubble.
 */
using UnityEngine;

public class GUIPiece_GameNetPoints : GUIPiece
{
	public int playerSpacingNormal = 510;
	public int playerSpacingCramped = 480;	 

	public GUITransition nameTransition;

	public GUIElementList playerPointsList;

	/// <summary>
	/// Getter returns the marked element's UID, or 0 when none is marked. Setter does nothing if
	/// that UID is already marked; otherwise it clears every mark and marks the matching element,
	/// so none stays marked when no element has the UID.
	/// </summary>
	public int PowerupTargetPlayerUID
	{
		get
		{
			var element = playerPointsList.FindElement<GUIElement_GameNetPlayerPoints>(e => e.IsPowerupTarget);
			return element ? element.PlayerUID : 0;
		}
		set
		{
			var current = playerPointsList.FindElement<GUIElement_GameNetPlayerPoints>(e => e.IsPowerupTarget);
			if (!current || current.PlayerUID != value)
			{
				playerPointsList.ForEachElement<GUIElement_GameNetPlayerPoints>(e => e.IsPowerupTarget = false);

				var confirmed = playerPointsList.FindElement<GUIElement_GameNetPlayerPoints>(e => e.PlayerUID == value);
				if (confirmed)
				{
					confirmed.IsPowerupTarget = true;
				}
			}
		}
	}

	public void ShowNames()
	{
		nameTransition.Show();
	}
	
	public void HideNames()
	{
		nameTransition.Hide();
	}

	public GUIElement_GameNetPlayerPoints FindPlayer(int playerUID)
	{
		return playerPointsList.FindElement<GUIElement_GameNetPlayerPoints>(p => p.PlayerUID == playerUID);
	}

	private void UpdatePoints()
	{
		var clientBlackboard = Singleton<NetClient>.Instance.ClientBlackboard;

		// update/add player points
		foreach (var player in clientBlackboard.Players)
		{
			var element = playerPointsList.FindElement<GUIElement_GameNetPlayerPoints>(p => p.PlayerUID == player.uid);
			if (element)
			{
				element.UpdateStatus(clientBlackboard, player);
			}
			else
			{
				element = playerPointsList.AddElement<GUIElement_GameNetPlayerPoints>();
				element.Setup(clientBlackboard, player);
				element.button.Clicked = (button) => { OnPlayerClicked(button); };
			}
		}

		// remove obsolete items
		playerPointsList.RemoveAllElements<GUIElement_GameNetPlayerPoints>(
			e => clientBlackboard.Players.Find(p => p.uid == e.PlayerUID) == null);

		// sort player points
		playerPointsList.SortElements<GUIElement_GameNetPlayerPoints>((a, b) => {
			// Puts the local player first (true sorts above false because b is compared to a),
			// then sorts by name, then by UID so equal names keep a fixed order.
			var score = b.IsLocalPlayer.CompareTo(a.IsLocalPlayer);
			if (score == 0)
			{
				score = a.PlayerName.CompareTo(b.PlayerName);
				if (score == 0)
				{
           score = a.PlayerUID.CompareTo(b.PlayerUID);
				}
			}
			return score;
		});

		// Uses the narrower spacing only when the screen is at most 4:3, e.g. 1024x768, and four
		// or more players are listed.
		bool isMoreCompactPlayerPoints = MainCamera.Instance.GetComponent<Camera>().aspect <= 4.0f / 3.0f
			&& clientBlackboard.Players.Count >= 4;

		playerPointsList.elementOffset.x = isMoreCompactPlayerPoints ? playerSpacingCramped : playerSpacingNormal;

		playerPointsList.UpdateElementPositions();
	}

	private void OnPlayerClicked(GUIButton button)
	{
		var element = playerPointsList.FindElement<GUIElement_GameNetPlayerPoints>(p => p.button == button);
		if (element)
		{
			// Clicking the current target, the local player, or anyone while powerups are disabled
			// clears the target; otherwise the clicked player becomes it.
			bool willDeselect = element.IsPowerupTarget;
			if (element.IsLocalPlayer)
				willDeselect = true;

			if (Mission.Instance && !Mission.Instance.EnablePowerups)
				willDeselect = true;

			PowerupTargetPlayerUID = willDeselect ? 0 : element.PlayerUID;
		}
	}

	private void OnClientBlackboardUpdated(ClientBlackboard clientBlackboard)
	{
		UpdatePoints();
	}

	private void OnClientBlackboardMessage(BlackboardMessage message)
	{
		if (message.type == BlackboardMessageType.Speech)
		{
			// dataInt carries the speaking player's UID; messages for players without an element
			// are ignored.
			ShowSpeechBubble(message.dataInt, message.dataString, message.extraDataString);
		}
	}

	private void ShowSpeechBubble(int playerUID, string speechText, string speechParameter)
	{
		var element = playerPointsList.FindElement<GUIElement_GameNetPlayerPoints>(p => p.PlayerUID == playerUID);
		if (element)
		{
			element.GetComponent<GUISpeechBubble>().ShowSpeech(speechText, speechParameter);
		}
	}
	
	protected override void OnShowing()
	{
		base.OnShowing();
		
		// Clearing first means every element and its click handler is built anew by UpdatePoints.
		playerPointsList.ClearElements();
		UpdatePoints();

		Singleton<NetClient>.Instance.BlackboardUpdated += OnClientBlackboardUpdated;
		Singleton<NetClient>.Instance.BlackboardMessageReceived += OnClientBlackboardMessage;			
	}
	
	protected override void OnHiding()
	{
		base.OnHiding();
		// Mirrors the subscriptions in OnShowing; without it each later show would add another
		// handler.
		Singleton<NetClient>.Instance.BlackboardUpdated -= OnClientBlackboardUpdated;
		Singleton<NetClient>.Instance.BlackboardMessageReceived -= OnClientBlackboardMessage;	
	}
}
