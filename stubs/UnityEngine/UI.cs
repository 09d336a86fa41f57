// Stands in for Unity's UI module: the game imports its namespace (GiftBag.cs) but calls none of it.
namespace UnityEngine.UI
{
	// Gives the namespace a type, so it exists for the import
	static class UIModule
	{
	}
}
