/// <summary>
/// Declares a GUI piece that adds nothing to GUIPiece itself.
/// </summary>
public class GUIPiece_Yodo1Loading : GUIPiece {
}
