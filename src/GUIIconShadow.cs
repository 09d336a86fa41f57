using UnityEngine;

// Draws an icon over a secondary background to fake a drop shadow
[RequireComponent(typeof(UISprite))]
[ExecuteInEditMode]
public class GUIIconShadow : MonoBehaviour
{
    public UISprite parentSprite;

    private UISprite m_sprite;

    private void Awake()
    {
        m_sprite = GetComponent<UISprite>();
    }
    
	/// <summary>
	/// Copied every frame so a sprite swap on the parent shows at once.
	/// </summary>
	public void Update ()
    {
        m_sprite.spriteName = parentSprite.spriteName;
	}
}
