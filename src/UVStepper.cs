/*
 * Jumps the texture offset by step once every interval seconds of scaled time, restarting from
 * zero on each enable.
 */
using UnityEngine;

public class UVStepper : MonoBehaviour 
{    
    public Vector2 step = new Vector2(0.5f, 0);
    public float interval = 0.5f;

    private Material m_material;
    private float m_timer;

    private void OnEnable()
    {
        m_timer = 0;
    }

    private void Start()
    {
        m_material = GetComponent<Renderer>().material;
    }

    private void Update()
    {
        m_timer += Time.deltaTime;
        // For example, with interval 0.5 and timer 1.2, the floor is 2, so the offset becomes (1,
        // 0) with the default step.
        m_material.mainTextureOffset = step * Mathf.Floor(m_timer / interval);
    }
}
