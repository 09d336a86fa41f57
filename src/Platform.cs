/// <summary>
/// The platforms a bundle can describe itself for.
/// </summary>
public enum Platform
{
	Android,
	iOS,
}
