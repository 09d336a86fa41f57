using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The runtime side of a Bundle on this platform: who references it, and its loaded library.
/// The library (a BundleLibrary) is loaded through Resources from the bundle's base path and
/// asset bundle name.
/// </summary>
public class BundleReference
{
#if PLATFORM_ANDROID
	private const Platform CurrentPlatform = global::Platform.Android;
#else
	private const Platform CurrentPlatform = global::Platform.iOS;
#endif

	private List<string> m_references = new List<string>();
	private BundleLibrary m_library;
	private bool m_isCached;

	public Bundle Bundle { get; private set; }
	public Bundle.PlatformDescriptor Platform { get; private set; }

	/// <summary>
	/// Null when the bundle has no descriptor for this platform or is excluded on it.
	/// </summary>
	public static BundleReference Create(Bundle bundle)
	{
		Bundle.PlatformDescriptor descriptor = bundle.platforms.Find(p => p.platform == CurrentPlatform);
		if (descriptor == null || descriptor.mode == Bundle.Mode.Excluded)
		{
			return null;
		}

		BundleReference reference = new BundleReference();
		reference.Bundle = bundle;
		reference.Platform = descriptor;
		// Only downloadable asset bundles start out of the cache.
		reference.m_isCached = descriptor.mode != Bundle.Mode.AssetBundle;
		return reference;
	}

	public bool IsReferenced
	{
		get { return m_references.Count > 0; }
	}

	public bool IsLoaded
	{
		get { return m_library != null; }
	}

	public bool IsCached
	{
		get { return m_isCached; }
	}

	/// <summary>
	/// One reference per owner name; adding the same name twice counts once.
	/// </summary>
	public void AddReference(string ownerName)
	{
		if (!m_references.Contains(ownerName))
		{
			m_references.Add(ownerName);
		}
	}

	public void RemoveReference(string ownerName)
	{
		m_references.Remove(ownerName);
	}

	/// <summary>
	/// Loads the library and links its assets into their targets; does nothing when loaded.
	/// </summary>
	public void Load()
	{
		if (IsLoaded)
		{
			return;
		}

		m_library = Resources.Load<BundleLibrary>(Bundle.basePath + "/" + Platform.assetBundleName);
		if (m_library != null)
		{
			m_isCached = true;
			m_library.LinkAll();
		}
	}

	/// <summary>
	/// Unlinks and drops the library. Returns whether anything was unloaded.
	/// </summary>
	public bool Unload()
	{
		if (!IsLoaded)
		{
			return false;
		}

		m_library.UnlinkAll();
		Resources.UnloadAsset(m_library);
		m_library = null;
		return true;
	}

	public void LinkAll()
	{
		if (IsLoaded)
		{
			m_library.LinkAll();
		}
	}

	/// <summary>
	/// Forgets the cached copy of a downloadable bundle that is not loaded.
	/// </summary>
	public void ClearCache()
	{
		if (Platform.mode == Bundle.Mode.AssetBundle && !IsLoaded)
		{
			m_isCached = false;
		}
	}
}
