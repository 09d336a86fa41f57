/*
 * Modal disconnection notice. Setup fills the labels from terms and stores a next screen. Game
 * time is frozen once the screen opens and restored once it closes. The okay button replaces the
 * screen stack with the restart and game screens.
 */
using UnityEngine;

public class GUIScreen_GameNetDisconnected : GUIScreen
{
	public UILabel titleLabel;
	public UILabel contentLabel;
	public GUIButton okayButton;

	public UILabel diagErrorLabel;

	private GUIScreen m_nextScreen;

	public void Setup(string title, string content, string diagError,GUIScreen nextScreen)
	{
		GUIUtils.SetTerm(titleLabel, title);
		GUIUtils.SetTerm(contentLabel, content);
		GUIUtils.SetTerm(diagErrorLabel,diagError);

		m_nextScreen = nextScreen;
	}
	
	public override void OnOpened()
	{
		base.OnOpened();

		TimeScaleManager.SetTimeScale("gui_popup", 0f);
	}

	public override void OnOpening()
	{
		base.OnOpening();
		// Subscribed on opening and removed on closing, so repeated openings keep one handler.
		okayButton.Clicked += OnButtonClicked;
	}
	
	public override void OnClosing()
	{
		base.OnClosing();
		okayButton.Clicked -= OnButtonClicked;
	}

	public override void OnClosed()
	{
		base.OnClosed();

		TimeScaleManager.SetTimeScale("gui_popup", 1f);
	}

	void OnButtonClicked(GUIButton button)
	{
		GUIScreenManager.SetScreens(GUIScreen.Get<GUIScreen_GameRestart>(), GUIScreen.Get<GUIScreen_Game>());
	}
}
