using UnityEngine;

// This class aligns the object it's attached to the position of the supplied gameobject
public class GUIGameObjectFollower : MonoBehaviour
{
    private Vector3 m_offset;
    
    // Will be moved to be in the same world position as this object
    public GameObject Target { get; set; }

    // Optional position offset
    public Vector3 Offset
    {
        get { return m_offset; }
        set { m_offset = value; }
    }

    public bool IsOnScreen
    {
        get;
        private set;
    }

    private void LateUpdate()
    {
        if (Target)
        {
            // Parent-local position; the on-screen test assumes the parent space is centred and
            // measured in screen pixels.
            Vector3 position = GUIUtils.WorldToLocalPosition(Target.transform.position, transform.parent) + Offset;
            
            IsOnScreen      = (position.x >= -Screen.width  / 2) &&
                              (position.x <=  Screen.width  / 2) &&
                              (position.y >= -Screen.height / 2) &&
                              (position.y <=  Screen.height / 2);
                
            transform.localPosition = position;
        }
        else
        {
            IsOnScreen = false;
        }
    }
}
