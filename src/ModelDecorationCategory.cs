/// <summary>
/// Where on a model a decoration sits; one decoration per category.
/// </summary>
public enum ModelDecorationCategory
{
	Head,
	Face,
	Body,
	Back
}
