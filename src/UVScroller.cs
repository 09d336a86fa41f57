/*
 * Moves the renderer's material texture offset by speed per second, using unscaled time by default
 * and optionally wrapping it into 0 to 1.
 */
using UnityEngine;

public class UVScroller : MonoBehaviour 
{
    public Vector2 speed = new Vector2(1, 0);
    public bool useRealTime = true;
    public bool wrap = true;
    private Material m_material;

    private void OnEnable() 
    {
        Renderer r = GetComponent<Renderer>();
        // Renderer.material gives this renderer its own material copy; with no Renderer,
        // m_material stays null.
        if (r) m_material = r.material;
    }

    private void Update() 
    {
        float dt = useRealTime ? Time.unscaledDeltaTime : Time.deltaTime;
        Vector2 o = speed * dt;
        Vector3 v = (Vector3)(m_material.mainTextureOffset + o);
        // For example, x of 0.9 plus 0.3 becomes 1.2 and wraps to 0.2; exactly 1 or 0 is kept.
        if (wrap)
        {
            while (v.x > 1) v.x -= 1;
            while (v.x < 0) v.x += 1;
            while (v.y > 1) v.y -= 1;
            while (v.y < 0) v.y += 1;
        }
        m_material.mainTextureOffset = v;
    }
}
