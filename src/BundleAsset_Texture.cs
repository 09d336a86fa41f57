/*
 * Sets each linked Material's main texture to the held object as a Texture on Link, and to null on
 * Unlink.
 */
using UnityEngine;

[System.Serializable]
public class BundleAsset_Texture : BundleAsset
{
    public Material [] linkedMaterials;

    public override void Link()
    {
        foreach (var material in linkedMaterials)
            material.mainTexture = GetObject<Texture>();
    }

    public override void Unlink()
    {
        foreach (var material in linkedMaterials)
            material.mainTexture = null;
    }
}
