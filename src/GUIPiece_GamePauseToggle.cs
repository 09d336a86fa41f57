/// <summary>
/// The pause button shown during a run.
/// </summary>
public class GUIPiece_GamePauseToggle : GUIPiece
{
	public GUIButton button;

	private void OnButtonClicked(GUIButton clickedButton)
	{
		Mission.Instance.Pause();
	}

	protected override void Awake()
	{
		base.Awake();
		button.Clicked += OnButtonClicked;
	}
}
