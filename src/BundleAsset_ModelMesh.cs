/*
 * Sets each linked Model's mesh to the held object as a ModelMesh on Link, and to null on Unlink.
 */
using UnityEngine;

[System.Serializable]
public class BundleAsset_ModelMesh : BundleAsset
{
    public Model [] linkedModels;

    public override void Link()
    {
        foreach (var model in linkedModels)
            model.mesh = GetObject<ModelMesh>();
    }

    public override void Unlink()
    {
        foreach (var model in linkedModels)
            model.mesh = null;
    }
}
