/// <summary>
/// Shows the booster in use during a run, with how much of it is left; hides once it has run out.
/// </summary>
public class GUIPiece_GameBooster : GUIPiece
{
	public UISprite iconSprite;
	public UISprite progressSprite;

	public void ShowIfNeeded()
	{
		if (Item_Booster.Instance)
		{
			Show();
		}
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();

		Item_Booster booster = Item_Booster.Instance;
		if (!booster)
		{
			Hide();
			return;
		}
		iconSprite.spriteName = booster.iconName;
		progressSprite.fillAmount = booster.CurrentProgress;
	}
}
