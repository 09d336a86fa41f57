using UnityEngine;

public class SkinnedMeshTransfer : MonoBehaviour
{
    public SkinnedMeshRenderer[] renderers;
    public Transform newRoot;

    // Use this for initialization
    void Start()
    {
        for (int i = 0; i < renderers.Length; ++i)
            TransferBones(ref renderers[i], newRoot);
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Builds the bone's path from just below its topmost ancestor and looks it up under the new
    /// root. For example, Character/Armature/Hips gives "Armature/Hips". Returns null when nothing
    /// matches.
    /// </summary>
    public static Transform TransferBone(Transform oBoneOld, Transform oBoneNewRoot)
    {
        string sBonePath = oBoneOld.name;
        for (Transform t = oBoneOld.parent; t.parent != null; t = t.parent)
            sBonePath = t.name + "/" + sBonePath;
        Transform oBoneNew = oBoneNewRoot.FindChild(sBonePath);

        return oBoneNew;
    }

    /// <summary>
    /// Transfers bone references from one descendant of this to another, for a skinned mesh renderer
    /// </summary>
    /// <param name="oSkinMeshRend">The transfer bones to this skinned mesh renderer</param>
    /// <param name="oBoneNewRoot">The parent object of the news bones</param>
    public static void TransferBones(ref SkinnedMeshRenderer oSkinMeshRend, Transform oBoneNewRoot)
    {
        Transform[] avBones = oSkinMeshRend.bones;

        for (int i = 0; i < oSkinMeshRend.bones.Length; ++i)
            avBones[i] = TransferBone(avBones[i], oBoneNewRoot);

        // Assigning the array back is what applies the new bones to the renderer.
        oSkinMeshRend.bones = avBones;
        oSkinMeshRend.rootBone = TransferBone(oSkinMeshRend.rootBone, oBoneNewRoot);
    }
}
