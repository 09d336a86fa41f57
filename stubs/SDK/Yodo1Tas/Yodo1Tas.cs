// Stands in for the Yodo1Tas SDK: the Android build imports its namespace (GUIShopItemPedestal.cs) but calls none of it.
namespace Yodo1Tas
{
	// Gives the namespace a type, so it exists for the import
	static class Yodo1Tas
	{
	}
}
