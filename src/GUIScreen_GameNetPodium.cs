/*
 * Lists the connected players sorted by ascending placement, sizes the background to fit the list,
 * and raises FinishedShowingPodium when home is pressed.
 */
using UnityEngine;

public class GUIScreen_GameNetPodium : GUIScreen
{
	public UIWidget background;
	public GUIElementList playerPlacementList;
	public GUIButton homeButton;

	public int backgroundPadding = 90;

	public System.Action FinishedShowingPodium;

	public override void OnOpening()
	{
		base.OnOpening();

		playerPlacementList.ClearElements();

		foreach (var player in Singleton<NetClient>.Instance.ClientBlackboard.Players)
		{
			// Players in any other connection state are left off the podium.
			if (player.connectionState == BlackboardPlayer.ConnectionState.Connected)
			{
				var placementElement = playerPlacementList.AddElement<GUIElement_GameNetPodiumPlacement>();
				placementElement.Setup(player);
			}
		}

		// sort by placement
		playerPlacementList.SortElements<GUIElement_GameNetPodiumPlacement>((a,b) => a.Placement.CompareTo(b.Placement));
		playerPlacementList.UpdateElementPositions();
		
		// update background height to match player height
		background.height = backgroundPadding + Mathf.RoundToInt(playerPlacementList.ElementCount * playerPlacementList.spacing);

		// Added on each opening and removed on closing, so the home callback fires once per click.
		homeButton.Clicked += OnHomeClick;
	}

	public override void OnClosing()
	{
		base.OnClosing();

		homeButton.Clicked -= OnHomeClick;
	}

	void OnHomeClick(GUIButton button)
	{
		FinishedShowingPodium();
	}
}
