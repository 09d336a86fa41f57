/// <summary>
/// A hub GUI piece whose showing step only runs the base behaviour.
/// </summary>
public class GUIPiece_Hub : GUIPiece
{
	protected override void OnShowing()
	{
		base.OnShowing();
	}
}
