/*
 * Keeps the header label in step with SaveGameManager.Tokens by polling each update and redrawing
 * only when the cached count differs. Clicking selects defaultTokenPack in the shop and
 * transitions there if the shop isn't open.
 */
using UnityEngine;

// Shows the current token count in the hub "header"
public class GUIPiece_HubTokenCount : GUIPiece
{
	public GUIButton button;
	public UILabel tokenCountLabel;
	public Item defaultTokenPack;
	
	protected override void OnShowing()
	{
		base.OnShowing();
		
		UpdateTokenCount();
		
		// Subscribed on show and removed on hide, so show and hide cycles don't stack handlers.
		button.Clicked += OnButtonClicked;
	}
	
	protected override void OnHiding()
	{
		base.OnHiding();
		
		button.Clicked -= OnButtonClicked;
	}
	
	protected override void OnUpdate()
	{
		base.OnUpdate();
		
		if (m_tokenCount != SaveGameManager.Tokens)
		{
			UpdateTokenCount();
		}
	}
	
	void OnButtonClicked(GUIButton button)
	{
		GUIScreen_HubShop shopGUI = GUIScreen.Get<GUIScreen_HubShop>();
		shopGUI.SelectItem(defaultTokenPack);
		
		if (!shopGUI.IsOpen)
			GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(shopGUI, "shop", false);
	}
	
	void UpdateTokenCount()
	{
		m_tokenCount = SaveGameManager.Tokens;
		// N0 adds group separators and drops decimals, e.g. 12345 becomes 12,345 in an English
		// culture.
		tokenCountLabel.text = m_tokenCount.ToString("N0");
	}
	
	int m_tokenCount;
}
