using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A Bundle is basically a wrapper around an AssetBundle. It contains platform-specific information.
/// </summary>
public class Bundle : ScriptableObject, IComparable
{
	public enum Mode
	{
		CommonResources,	// Manager automatically builds table of assets exported from this bundle
		BundledResources,	// Manager automatically builds table of assets exported from this bundle and packed with the client
		AssetBundle,		// Manager loads this bundle by request
		Excluded			// Manager ignores this bundle on this platform
	}
	
	[Serializable]
	public class PlatformDescriptor : IComparable
	{
		public Platform	platform;
		public Mode 	mode;
		public int 		version;			// If this version is different from the runtime version, bundle is deleted and rebundled
		public string 	assetBundleName;
		public string 	remoteURL;
		public int 		size;
		
		/// <summary>
		/// Sorting descriptors orders them by platform.
		/// </summary>
		public int CompareTo(object obj)
   		{
	        PlatformDescriptor d = obj as PlatformDescriptor;
        	return platform.CompareTo(d.platform);
		}
	}

	public string 					basePath;
	public List<PlatformDescriptor> platforms;
	
	/// <summary>
	/// Sorting bundles orders them by asset name, using string.CompareTo, which is
	/// culture-sensitive.
	/// </summary>
	public int CompareTo(object obj)
   	{
        Bundle b = obj as Bundle;
        return name.CompareTo(b.name);
	}	
}
