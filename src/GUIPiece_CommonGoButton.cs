/// <summary>
/// The big go button shared by the title and hub screens, which handle its clicks.
/// </summary>
public class GUIPiece_CommonGoButton : GUIPiece
{
	public GUIButton button;
}
