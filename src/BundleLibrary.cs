/*
 * Holds a version number and three typed lists of bundle assets, and links or unlinks every entry
 * in all three lists in one call.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This library is built automatically by the BundleBuilder.
/// </summary>
public class BundleLibrary : ScriptableObject
{
	public int version;
	
	public List<BundleAsset_AudioClip> 	audioClips = new List<BundleAsset_AudioClip>();
    public List<BundleAsset_ModelMesh>  modelMeshes = new List<BundleAsset_ModelMesh>();
    public List<BundleAsset_Texture>    textures = new List<BundleAsset_Texture>();

    /// <summary>
    /// Runs audio clips, then meshes, then textures; an exception from one entry stops the entries
    /// after it.
    /// </summary>
    public void LinkAll()
    {
        audioClips.ForEach(a =>   a.Link());
        modelMeshes.ForEach(a =>  a.Link());
        textures.ForEach(a =>     a.Link());
    }

    public void UnlinkAll()
    {
        audioClips.ForEach(a =>   a.Unlink());
        modelMeshes.ForEach(a =>  a.Unlink());
        textures.ForEach(a =>     a.Unlink());
    }
}
