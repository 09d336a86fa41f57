/*
 * Lazily loads and unloads a screenshot thumbnail based on its horizontal viewport position. Each
 * frame, Update checks whether the element lies within a widened horizontal band. After it stays
 * there for LazyLoadVisibleTime, ScreenshotManager loads the image. After it stays outside for
 * LazyLoadInvisibleTime, the image is unloaded unless the thumbnail is selected. Selection tints
 * and scales the button and hides the new sticker.
 */
using UnityEngine;

public class GUIElement_HubPhotoThumbnail : GUIElement_Base
{
	/// <summary>
	/// Margin beyond each side of the viewport, in viewport units, inside which loading is allowed:
	/// x from -0.6 to 1.6 counts as visible.
	/// </summary>
	public const float		LazyLoadVisibleOffset = 0.6f;
	/// <summary>
	/// Seconds in range before loading, and seconds out of range before unloading. Both are
	/// measured in unscaled time, so a zero time scale does not stall them.
	/// </summary>
	public const float		LazyLoadVisibleTime = 0.6f;
	public const float		LazyLoadInvisibleTime = 5.0f;
	
	public UITexture		thumbnailTexture;
	public GUIButton		button;
	public GameObject		loadingObject;
	public PrefabReference	newObject;

	public float			selectedScale = 1.1f;
	public Color			selectedColour = Color.yellow;

	private int      m_screenshotId = 0;
	
	private bool			m_isImageLoaded;
	private bool			m_isSelected;
	private float			m_visibleTimer;
	private float			m_invisibleTimer;
	
	Texture 				m_originalTexture;
	
	//----------------------------------------------
	// Properties
	//----------------------------------------------
	
    public int ScreenshotId
	{
        get { return m_screenshotId; }
        set { m_screenshotId = value; }
    }
	
	public bool	IsSelected
	{
		get { return m_isSelected; }
		set 
		{ 
			// Only actual changes restyle. Either change, selecting or deselecting, hides the new
			// sticker.
			if (m_isSelected != value)
			{
				m_isSelected = value;
				button.sprite.color = (value == true ? selectedColour : Color.white);
				newObject.GetInstance<GUINewSticker>().Hide();
				transform.localScale = (value == true ? selectedScale * Vector3.one : Vector3.one);
			}
		}
	}

	public bool IsNew
	{
		get { return newObject.GetInstance<GUINewSticker>().IsShowing; }
		set { newObject.GetInstance<GUINewSticker>().IsShowing = value; }
	}

	//----------------------------------------------
	// Methods
	//----------------------------------------------

	public void	LoadThumbnail()
	{
		// Marks the image as loaded and hides the spinner immediately after the request.
		ScreenshotManager.Instance.LoadThumbnailImage(thumbnailTexture, m_screenshotId);
		m_isImageLoaded = true;
		loadingObject.SetActive(false);
	}
	
	//----------------------------------------------
	
	public void	UnloadThumbnail()
	{
		ScreenshotManager.Instance.UnloadThumbnailImage(thumbnailTexture, m_screenshotId);
		// Restores the texture captured in Awake after handing the thumbnail back to the manager.
		thumbnailTexture.mainTexture = m_originalTexture;
		m_isImageLoaded = false;
		loadingObject.SetActive(true);
	}
	
	//----------------------------------------------
	// Unity Methods
	//----------------------------------------------
	
	void OnEnable()
	{
		// Each enable starts unloaded with both timers at zero, so the thumbnail must stay in
		// range for the full delay again.
		m_isImageLoaded = false;
		m_visibleTimer = 0.0f;
		m_invisibleTimer = 0.0f;
		loadingObject.SetActive(true);
	}
    
	//----------------------------------------------
	
	void OnDisable()
	{
		// Unloads only when a ScreenshotManager instance is available.
		if (ScreenshotManager.Instance)
		{
			UnloadThumbnail();
		}
	}
	
	//----------------------------------------------
	
	Vector3	WorldToViewportSpace(Vector3 worldPos)
	{
		return UICamera.mainCamera.WorldToViewportPoint(worldPos);
	}
	
	//----------------------------------------------
	
	bool	ShoudLoadImage()
	{
		Vector3 viewportPos = WorldToViewportSpace(transform.position);
		// Only x is tested. E.g. viewport x 1.5 is within 1.0 + 0.6 and counts as visible, while
		// 1.7 does not.
		return (viewportPos.x >= -LazyLoadVisibleOffset && viewportPos.x <= (1.0f + LazyLoadVisibleOffset));
	}
	
	//----------------------------------------------
	
	protected virtual void	Awake()
	{
		m_originalTexture = thumbnailTexture.mainTexture;
	}

	//----------------------------------------------
	
	protected virtual void	Update()
	{
		if (ShoudLoadImage() == true)
		{
			if (m_isImageLoaded == false)
			{
				// Accumulative Visible.
				m_visibleTimer = Mathf.Max(0.0f, m_visibleTimer + Time.unscaledDeltaTime);
				m_invisibleTimer = 0.0f;
				
				// Check Load.
				if (m_visibleTimer >= LazyLoadVisibleTime)
				{
					LoadThumbnail();
				}
			}
		}
		else
		{
			if (m_isImageLoaded == true)
			{
				// Accumulative Invisible.
				m_visibleTimer = 0.0f;
				// While loaded and out of range, invisible time accumulates. A selected thumbnail
				// stays loaded even past 5 s, so it never blanks while chosen.
				m_invisibleTimer = Mathf.Max(0.0f, m_invisibleTimer + Time.unscaledDeltaTime);
				
				// Check Unload.
				if (m_invisibleTimer >= LazyLoadInvisibleTime)
				{
					if (IsSelected == false)
					{
						UnloadThumbnail();
					}
				}
			}
		}
	}
}
