/*
 * Lets UI code drive all the ModelRenderer children of a display model together. Animation
 * parameters, events, look-at and pause settings go to each renderer, and attached effects can be
 * switched on or off. When UseCameraDepthOffset is set, the model is repositioned right after
 * Instantiate and in every LateUpdate. This makes it appear nearer the UI camera while staying
 * over its parent widget.
 */
using UnityEngine;

public class GUIModel : MonoBehaviour
{
    public GameObject[] effects;
    public Bounds localBounds;
    public float cameraDepthOffset = 100;

    public bool UseCameraDepthOffset
    {
        get;
        set;
    }

    private ModelRenderer[] m_modelRenderers;

    public ModelRenderer[] ModelRenderers
    {
        get
        {
            if (m_modelRenderers == null)
            {
                // Looked up once and cached, including renderers on inactive children.
                m_modelRenderers = GetComponentsInChildren<ModelRenderer>(true);
            }

            return m_modelRenderers;
        }
    }

    public void SetEffectsEnabled(bool value)
    {
        foreach (GameObject effect in effects)
        {
            effect.SetActive(value);
        }

        // Unlike the effects array, Hover and UVScroller components are found only on active
        // children.
        Hover[] hovers = GetComponentsInChildren<Hover>();

        foreach (Hover hover in hovers)
        {
            hover.enabled = value;
        }

        UVScroller[] uvScrollers = GetComponentsInChildren<UVScroller>();

        foreach (UVScroller uvScroller in uvScrollers)
        {
            uvScroller.enabled = value;
        }
    }

    public void SetBasicAnimationEnabled(bool value)
    {
        foreach (ModelRenderer modelRenderer in ModelRenderers)
        {
            if (!value)
            {
                modelRenderer.StopAnimating();
            }
            else
            {
                modelRenderer.ResumeAnimating();
            }
        }
    }

    public void SetLookAtEnabled(bool value)
    {
        foreach (ModelRenderer modelRenderer in ModelRenderers)
        {
            modelRenderer.SetLookAtEnabled(value);
        }
    }

    public void SetBool(string parameter, bool value)
    {
        foreach (ModelRenderer modelRenderer in ModelRenderers)
        {
            modelRenderer.SetBool(parameter, value);
        }
    }

    public void SetInteger(string parameter, int value)
    {
        foreach (ModelRenderer modelRenderer in ModelRenderers)
        {
            modelRenderer.SetInteger(parameter, value);
        }
    }

    public void SendEvents(params ModelMesh.ModelEvent[] modelEvents)
    {
        foreach (ModelRenderer modelRenderer in ModelRenderers)
        {
            modelRenderer.SendEvents(modelEvents);
        }
    }
    
    public Bounds CalculateBounds()
    {
        // Starts as an empty box at the model's own position, so that point always lies inside the
        // result; renderers on inactive children are not included.
        Bounds bounds = new Bounds(transform.position, Vector3.zero);
        
        ModelRenderer[] modelRenderers = GetComponentsInChildren<ModelRenderer>();
        
        foreach (ModelRenderer modelRenderer in modelRenderers)
        {
            bounds.Encapsulate(modelRenderer.Bounds);
        }
        
        return bounds;
    }

    public GUIModel Instantiate(UIWidget modelNode, bool isInFront = true, bool pooled = true)
    {
        // The copy gets unit scale and its depth adjustment immediately, so it is in place before
        // its first LateUpdate.
        GUIModel tempInstance = GUIUtils.Instantiate(this, modelNode, true, false);
        tempInstance.transform.localScale = Vector3.one;
        tempInstance.AdjustPositionForCamera();

        return tempInstance;
    }

    private void LateUpdate()
    {
        AdjustPositionForCamera();
    }

    private void AdjustPositionForCamera()
    {
        if (UseCameraDepthOffset)
        {
            // Viewport z is the distance in front of the camera, so reducing it by
            // cameraDepthOffset gives the world point at the same screen spot but nearer the
            // camera. Only x and y of that point are kept, and its difference from the parent
            // becomes the local position.
            Vector3 targetPosition = UICamera.mainCamera.WorldToViewportPoint(transform.parent.position);
            targetPosition.z -= cameraDepthOffset;
            
            Vector3 adjustedPosition = UICamera.mainCamera.ViewportToWorldPoint(targetPosition);
            adjustedPosition.z = 0;

            transform.localPosition = adjustedPosition - transform.parent.position;
        }
    }
}
