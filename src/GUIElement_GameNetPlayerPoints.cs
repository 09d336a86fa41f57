using UnityEngine;

/// <summary>
/// One player's points during a versus game: name, avatar, points, whether they are out or lost,
/// whether the local player's powerups aim at them, and after a challenge the points it earned
/// them and their place in it.
/// </summary>
public class GUIElement_GameNetPlayerPoints : GUIElement_Base
{
	public GUIButton button;
	public UILabel nameLabel;
	public UISprite avatarSprite;
	public UILabel pointsLabel;
	public GUILabelTheme localNameLabelTheme;
	public GUILabelTheme remoteNameLabelTheme;
	public GameObject deadObject;
	public GameObject lostObject;
	public GameObject powerupTargetObject;

	public GUITransition challengePlacementTransition;
	public UILabel challengePlacementLabel;
	public UILabel challengePointsLabel;

	private int m_challengePlacement;
	private int m_challengePoints;

	public int PlayerUID { get; private set; }
	public string PlayerName { get; private set; }

	public bool IsLocalPlayer
	{
		get { return PlayerUID == NetManager.Instance.LocalPlayerUID; }
	}

	public bool IsPowerupTarget
	{
		get { return powerupTargetObject.activeSelf; }
		set { powerupTargetObject.SetActive(value); }
	}

	public bool IsShowingAddedPoints
	{
		get { return challengePlacementTransition.IsShowing; }
	}

	public void Setup(ClientBlackboard clientBlackboard, BlackboardPlayer player)
	{
		PlayerUID = player.uid;
		IsPowerupTarget = false;
		challengePlacementTransition.SnapHide();
		nameLabel.ApplyTheme(IsLocalPlayer ? localNameLabelTheme : remoteNameLabelTheme);
		UpdateStatus(clientBlackboard, player);
	}

	public void UpdateStatus(ClientBlackboard clientBlackboard, BlackboardPlayer player)
	{
		PlayerName = player.displayName;
		nameLabel.text = player.displayName;
		avatarSprite.spriteName = player.GetAvatarIconName();
		pointsLabel.text = player.points.ToString("N0");
		deadObject.SetActive(player.state == BlackboardPlayer.State.Dead);
		lostObject.SetActive(player.connectionState == BlackboardPlayer.ConnectionState.Lost);
		m_challengePlacement = player.challengeStatus == BlackboardPlayer.ChallengeStatus.Successful ? player.challengePlacement : 0;
		m_challengePoints = player.challengePoints;
	}

	// A player who did not succeed shows no place
	public void ShowChallengePlacement()
	{
		challengePlacementLabel.text = m_challengePlacement > 0 ? m_challengePlacement.ToString() : "-";
		challengePointsLabel.text = "+" + m_challengePoints.ToString("N0");
		challengePlacementTransition.Show();
	}

	public void HideChallengePlacement()
	{
		challengePlacementTransition.Hide();
	}
}
