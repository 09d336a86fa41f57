/// <summary>
/// Asked when an account being linked already belongs to another player: keep playing as the
/// current player (the account moves over, struck out of the other's list), switch to the other
/// player, or leave the account unlinked.
/// </summary>
public class GUIScreen_AccountLinkConflict : GUIScreen
{
	public GUILinkConflictPlayer currentPlayer;
	public GUILinkConflictPlayer otherPlayer;
	public GUIButton cancelButton;

	private OnlineTask_LinkAccount CurrentTask
	{
		get { return OnlineManager.Instance.CurrentTask as OnlineTask_LinkAccount; }
	}

	// The running link task has a conflict waiting for a choice
	public bool ShouldShow
	{
		get
		{
			OnlineTask_LinkAccount task = CurrentTask;
			return task != null && task.HasConflict && task.CurrentConflictResolution == OnlineTask_LinkAccount.ConflictResolution.None;
		}
	}

	private void Resolve(OnlineTask_LinkAccount.ConflictResolution resolution)
	{
		OnlineTask_LinkAccount task = CurrentTask;
		if (task != null)
		{
			task.ResolveConflict(resolution);
		}
		GUIScreenManager.PopScreen();
	}

	private void OnButtonClicked(GUIButton button)
	{
		if (button == currentPlayer.button)
		{
			Resolve(OnlineTask_LinkAccount.ConflictResolution.CurrentPlayer);
		}
		else if (button == otherPlayer.button)
		{
			Resolve(OnlineTask_LinkAccount.ConflictResolution.OtherPlayer);
		}
		else
		{
			Resolve(OnlineTask_LinkAccount.ConflictResolution.Abort);
		}
	}

	public override void OnOpening()
	{
		base.OnOpening();

		OnlineTask_LinkAccount task = CurrentTask;
		currentPlayer.Setup(task.CurrentConflictPlayer, null);
		otherPlayer.Setup(task.OtherConflictPlayer, task.Account);

		currentPlayer.button.Clicked += OnButtonClicked;
		otherPlayer.button.Clicked += OnButtonClicked;
		cancelButton.Clicked += OnButtonClicked;
	}

	public override void OnClosing()
	{
		base.OnClosing();

		currentPlayer.button.Clicked -= OnButtonClicked;
		otherPlayer.button.Clicked -= OnButtonClicked;
		cancelButton.Clicked -= OnButtonClicked;
	}

	// Back leaves the account unlinked
	public override bool OnBack()
	{
		Resolve(OnlineTask_LinkAccount.ConflictResolution.Abort);
		return true;
	}
}
