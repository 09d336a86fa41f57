using UnityEngine;

/// <summary>
/// Attaches a GameObject to a model instance at the position of a named node.
/// </summary>
[ExecuteInEditMode]
public class ModelExternalNode : MonoBehaviour
{
    /// <summary>
    /// The model to attach to.
    /// </summary>
    public ModelRenderer model;

    /// <summary>
    /// The name of the node to attach to.
    /// </summary>
    public string nodeName;

    /// <summary>
    /// Is the object attached or not
    /// </summary>
    public bool IsAttached {
        get { return m_isAttached; }
    }
    bool m_isAttached;

    /// <summary>
    /// If true, a debug error will be displayed when this object isn't attached due to the node being missing.
    /// </summary>
    public bool warnIfNotFound = true;

    void OnPreMeshChange ()
    {
        // Unparents before the mesh changes so this object is not destroyed or left on stale nodes
        // along with the old mesh.
        transform.parent = null;
    }

    void OnPostMeshChange ()
    {
        AttachToModel();
    }

    /// <summary>
    /// Attaching snaps this object to the node's origin and orientation; m_isAttached stays false
    /// if the node is not found.
    /// </summary>
    void AttachToModel ()
    {
        m_isAttached = false;

	    // Try to parent to matching node
        Transform targetNode = model.FindNode(nodeName, true);
        if (targetNode)
        {
            transform.parent = targetNode;
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            m_isAttached = true;
        }
        else
        {
	        // Node wasn't found

            // Only warn if there's a mesh and it somehow went away
            if (model.Mesh && warnIfNotFound)
            {
            }
        }
    }

    void Awake ()
    {
        // Listen for mesh spawn events
        model.PreMeshChange += OnPreMeshChange;
        // A mesh swap unparents this object first, then reattaches it to the node on the new mesh.
        model.PostMeshChange += OnPostMeshChange;

        m_isAttached = false;
        // Awake relies on model being assigned; unlike Update, there is no null check here.
        AttachToModel();
    }

    void Update ()
    {
        if (!model)
            return;

        // Re-attach if not attached
        // This only really happens when attaching to a skinned mesh node which requires a mesh to be attached first.
        if (!m_isAttached)
            AttachToModel();
    }
}
