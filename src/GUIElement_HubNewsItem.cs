/*
 * Lays out and drives one news entry of variable height. Setup fills the icon, title, date and
 * personal flag, then stacks the optional image, message and link button downward from the title.
 * It records the resulting height as a size offset and as the background height. Update loads the
 * image lazily once it becomes visible, either downloading the URL or loading a named asset, and
 * swaps in progress, error or loaded visuals. OnDisable releases any loaded texture and restores
 * the default one.
 */
using UnityEngine;

public class GUIElement_HubNewsItem : GUIElement_Base
{
	/// <summary>
	/// outerSpacing is extra room added below the last element in the size offset; innerSpacing
	/// separates stacked elements.
	/// </summary>
	public int		outerSpacing = 100;
	public int		innerSpacing = 50;
	
	public string	defaultSpriteName = "gui_icon_news";
	public string	eventSpriteName = "gui_icon_event";
	public string	supportSpriteName = "gui_icon_support";
	public string	giftSpriteName = "gui_icon_reward";

	public string	giftClaimedText = "NEWS_BUTTON_GIFT_CLAIMED";

	public UISprite iconSprite;
	public UILabel 	titleLabel;
	public UILabel 	dateLabel;
	public UILabel 	personalLabel;
	public UITexture 	imageTexture;
	public GameObject imageBackground;
	public GameObject imageProgressWindow;
	public GameObject imageErrorWindow;
	public UILabel 	imageErrorMessageLabel;
	public UILabel 	messageLabel;
	public UILabel[] 	linkButtonLabels;
	public GUIButton	linkButton;
	
	public UIWidget 	background;

	private OnlineNewsItem m_newsItem;
	/// <summary>
	/// Setup writes only y; x stays zero.
	/// </summary>
	private Vector2		m_sizeOffset = Vector2.zero;
	
	/// <summary>
	/// Request returned by the last OpenLink call, kept to block repeat clicks while it is
	/// unfinished.
	/// </summary>
	WWW 				m_webPage;
	
	WWW 				m_textureLoader;
	Texture2D 			m_loadedTexture;
	/// <summary>
	/// Records how m_loadedTexture was obtained, so OnDisable either returns it to AssetManager or
	/// destroys it.
	/// </summary>
	bool 				m_isLoadedTextureResource;
	/// <summary>
	/// Texture set on the UITexture at Awake, restored after a loaded image is released.
	/// </summary>
	Texture 			m_defaultTexture;
	
	//----------------------------------------------
	// Properties
	//----------------------------------------------

	public override Vector2	SizeOffset { get { return m_sizeOffset; } }
	
	public OnlineNewsItem	NewsItem
	{
		get { return m_newsItem; }
	}
	
	//----------------------------------------------
	// Methods
	//----------------------------------------------
	
	public void Setup(OnlineNewsItem newsItem)
	{
		m_newsItem = newsItem;
		
		// Icon.
		if (newsItem.IsLinkSupportTicket == true)
		{
			iconSprite.spriteName = supportSpriteName;
		}
		else if (newsItem.IsLinkGift == true)
		{
			iconSprite.spriteName = giftSpriteName;
		}
		else
		{
			iconSprite.spriteName = defaultSpriteName;
		}
		
		// Basic.
		titleLabel.text = newsItem.Title;
		dateLabel.text = newsItem.PostedDate;
		personalLabel.enabled = newsItem.IsPersonal;
		
		// Determine the position and height of the elements.
		float yPos = titleLabel.transform.localPosition.y - titleLabel.height - innerSpacing;
		
		// Room is reserved for an image when either a URL or a resource name exists. The texture
		// itself is loaded later in Update.
		if (string.IsNullOrEmpty(newsItem.ImageURL) == false || string.IsNullOrEmpty(newsItem.ImageResourceName) == false)
		{
			SetYPos(imageTexture.transform, yPos);
			imageTexture.enabled = true;
			imageProgressWindow.SetActive(false);
			imageBackground.SetActive(true);
			yPos -= imageTexture.height;
			yPos -= innerSpacing;
		}
		else
		{
			imageTexture.enabled = false;
			imageProgressWindow.SetActive(false);
			imageBackground.SetActive(false);
		}
		
		imageErrorWindow.SetActive(false);
		
		if (string.IsNullOrEmpty(newsItem.Message) == false)
		{
			SetYPos(messageLabel.transform, yPos);
			messageLabel.enabled = true;
			messageLabel.text = newsItem.Message;
			yPos -= messageLabel.height;
			yPos -= innerSpacing;
		}
		else
		{
			messageLabel.enabled = false;
		}
		
		if (string.IsNullOrEmpty(newsItem.LinkName) == false)
		{
			SetYPos(linkButton.transform, yPos);
			linkButton.gameObject.SetActive(true);
			linkButton.toggleMode = (newsItem.IsLinkGift == true ? GUIButton.ToggleMode.StickyToggle : GUIButton.ToggleMode.None);
			linkButton.IsSelected = (newsItem.IsLinkGift == true && newsItem.IsGiftClaimed == true);
			UpdateLinkButton(newsItem);
			// The button's height comes from its UISprite component.
			yPos -= linkButton.GetComponent<UISprite>().height;
			yPos -= innerSpacing;
		}
		else
		{
			linkButton.gameObject.SetActive(false);
		}
		
		// Store resulting height as the offset to use.
		m_sizeOffset.y = yPos - outerSpacing;
		background.height = Mathf.RoundToInt(-yPos);
	}
	
	//----------------------------------------------
	
	void	UpdateLinkButton(OnlineNewsItem newsItem)
	{
		foreach (UILabel linkButtonLabel in linkButtonLabels)
		{
			// A claimed gift shows the translated claimed term; every other case shows the
			// translated link name.
			linkButtonLabel.text = (newsItem.IsLinkGift == true && newsItem.IsGiftClaimed == true ? 
				GUIUtils.GetTermTranslation(giftClaimedText) : GUIUtils.GetTermTranslation(newsItem.LinkName));
		}	
	}
	
	//----------------------------------------------
	
	void	OnLinkButtonClicked(GUIButton button)
	{
		// Don't want to click again if we have already opened the page.
		if (m_webPage != null && m_webPage.isDone == false)
		{
			return;
		}
		
		// Relabels after opening, so the text reflects the item's gift-claimed state at that
		// moment.
		m_webPage = m_newsItem.OpenLink();
		UpdateLinkButton(m_newsItem);
	}
	
	//----------------------------------------------
	
	void	SetYPos(Transform trans, float yPos)
	{
		trans.localPosition = new Vector3(trans.localPosition.x, yPos, trans.localPosition.z);
	}
	
	//----------------------------------------------
	// Unity Methods
	//----------------------------------------------
    
	void Awake()
	{
		// The click handler is registered once per instance.
		linkButton.Clicked += OnLinkButtonClicked;       
		
		// Captured before any loaded image replaces it, so OnDisable can put it back.
		m_defaultTexture = imageTexture.mainTexture;
	}

	//----------------------------------------------

	void Update()
	{
		// If we don't have a texture.
		if (m_loadedTexture == null)
		{
			// Start loading the image is visible.
			if (m_textureLoader == null)
			{
				// Nothing starts until the UITexture reports it is visible, so off-screen items
				// defer their downloads.
				if (imageTexture.isVisible == true)
				{
					// If we have a url.
					if (string.IsNullOrEmpty(m_newsItem.ImageURL) == false)
					{
						// Try Load it.
						imageProgressWindow.SetActive(true);
						// A URL takes precedence over a resource name. The download is polled in
						// later frames, with the progress window shown meanwhile.
						m_isLoadedTextureResource = false;
						m_textureLoader = new WWW(m_newsItem.ImageURL);
					}
					// Else we have a resource image.
					else if (string.IsNullOrEmpty(m_newsItem.ImageResourceName) == false)
					{
						// A resource image is assigned in this same frame, so no progress window
						// is shown for it.
						Texture2D texture2D = AssetManager.LoadAsset<Texture2D>(m_newsItem.ImageResourceName, true);
						m_loadedTexture = texture2D;
						m_isLoadedTextureResource = true;
						imageTexture.mainTexture = texture2D;
					}
				}
			}
			// Check if our texture is finished loading.
			else
			{
				// Completion is polled once per frame. On error the image is hidden and the error
				// window shown; otherwise the downloaded texture replaces the default and the
				// backdrop is hidden.
				if (m_textureLoader.isDone == true)
				{
					// If we have an error.
					if (string.IsNullOrEmpty(m_textureLoader.error) == false)
					{
						m_loadedTexture = null;
						imageTexture.enabled = false;
						imageErrorWindow.SetActive(true);
					}
					// Else we assign the texture to our UITexture.
					else
					{
						m_loadedTexture = m_textureLoader.texture;
						imageTexture.mainTexture = m_loadedTexture;
						imageTexture.enabled = true;
						imageBackground.SetActive(false);
					}
					
					// Clearing the loader ends polling. After a success, the non-null
					// m_loadedTexture blocks any further load.
					m_textureLoader = null;
					imageProgressWindow.SetActive(false);
				}
			}
		}
	}
	
	//----------------------------------------------
	
	void OnDisable()
	{
		// A resource texture goes back to AssetManager and a downloaded one is destroyed, matching
		// how each was obtained. The default texture is then restored, so the next enable starts
		// from the default.
		if (m_loadedTexture)
		{
			if (m_isLoadedTextureResource == true)
			{
				AssetManager.UnloadAsset(m_loadedTexture);
			}
			else
			{
				Destroy(m_loadedTexture);
			}
			
			m_loadedTexture = null;
			imageTexture.mainTexture = m_defaultTexture;
		}
		
		if (m_textureLoader != null)
		{
			// Disposes any request, finished or not, so a pending download is dropped when the
			// item is disabled.
			m_textureLoader.Dispose();
		}
		
		m_textureLoader = null;
	}
}
