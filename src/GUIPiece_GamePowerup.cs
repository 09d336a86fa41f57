/// <summary>
/// The versus powerup panel, shown with the game and put away while a challenge's intro and
/// result are on screen.
/// </summary>
public class GUIPiece_GamePowerup : GUIPiece
{
}
