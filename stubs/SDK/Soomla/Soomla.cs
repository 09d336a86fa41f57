// Stands in for the Soomla Store SDK: the game imports its namespace (GUIShopItemPedestal.cs) but calls none of it.
namespace Soomla.Store
{
	// Gives the namespace a type, so it exists for the import
	static class SoomlaStore
	{
	}
}
