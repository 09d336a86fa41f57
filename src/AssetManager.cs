using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Loads single assets through Resources, counting the references of those loaded with
/// trackReference so the last UnloadAsset frees them. Common-resource bundles stay loaded.
/// </summary>
public static class AssetManager
{
	private const string ReferenceName = "AssetManager";

	private static List<BundleReference> s_commonBundles = new List<BundleReference>();
	private static Dictionary<Object, int> s_referenceCounts = new Dictionary<Object, int>();

	public static void AddCommonResourceBundle(BundleReference bundle)
	{
		s_commonBundles.Add(bundle);
	}

	/// <summary>
	/// Holds and loads every common-resource bundle added so far.
	/// </summary>
	public static void FinishAddingCommonResourceBundles()
	{
		foreach (BundleReference bundle in s_commonBundles)
		{
			bundle.AddReference(ReferenceName);
			bundle.Load();
		}
	}

	/// <summary>
	/// The asset at path under Resources, or null.
	/// </summary>
	public static T LoadAsset<T>(string path, bool trackReference) where T : Object
	{
		T asset = Resources.Load<T>(path);
		if (asset != null && trackReference)
		{
			int count;
			s_referenceCounts.TryGetValue(asset, out count);
			s_referenceCounts[asset] = count + 1;
		}
		return asset;
	}

	/// <summary>
	/// Releases one tracked reference; the last one unloads the asset. Prefabs and their
	/// components are left for Resources.UnloadUnusedAssets. Untracked assets are ignored.
	/// </summary>
	public static void UnloadAsset(Object asset)
	{
		int count;
		if (!s_referenceCounts.TryGetValue(asset, out count))
		{
			return;
		}

		if (count > 1)
		{
			s_referenceCounts[asset] = count - 1;
			return;
		}

		s_referenceCounts.Remove(asset);
		if (!(asset is GameObject) && !(asset is Component))
		{
			Resources.UnloadAsset(asset);
		}
	}
}
