/*
 * Runs a photo gallery screen: a scrolling strip of screenshot thumbnails plus one large photo
 * that can be swiped, zoomed, shared or deleted. OnOpened fills the strip from the screenshot
 * list, and OnUpdate drives a state machine whose OnStateUpdated handler moves the large photo
 * through loading, showing, idle, hiding and sharing steps. Changing the photo goes SelectPhoto,
 * then HidePhoto for the old one, then LoadPhoto once the hide tween ends, then ShowPhoto once the
 * texture has arrived. m_selectedIndex and m_previousIndex are shared by these steps, and the
 * order in which they are written matters. Share buttons post the image and report back through
 * CallbackShareReward, which grants a one-time token reward.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GUIScreen_HubPhotos : GUIScreen
{
	/// <summary>
	/// States of the large photo; OnUpdate advances the machine each frame and OnStateUpdated acts
	/// on the current one, with stateRealTime counting from when the state was entered.
	/// </summary>
	private enum State
	{
		None,
		Initialising,
		NoPhotos,
		LoadingPhoto,
		ShowingPhoto,
		IdlePhoto,
		Sharing,
		FinishSharing,
		MaximisingPhoto,
		MinimisingPhoto,
		HidingPhoto
	}
	
	[Header("General")]
	public string titleText;
	public GUITransition[] transitions;
	public GUITransition noPhotos;
	public GUITransition PhotoPivot;
	
	[Header("Photo list")]
	public GUIElementList photoList;
	public UIScrollView scrollView;
	public UIPanel scrollPanel;
	/// <summary>
	/// Used as the horizontal offset when checking whether a selected thumbnail's edges are on
	/// screen, and as extra left margin in UpdateThumbnailVisibility.
	/// </summary>
	public float photoThumbnailVisibleHalfWidth = 120.0f;
	/// <summary>
	/// Extra margin beyond the panel edges within which thumbnails are kept active.
	/// </summary>
	public float photoThumbnailVisibilityPadding = 200.0f;
	/// <summary>
	/// Momentum given to the scroll view when a selected thumbnail is cut off; the sign picks the
	/// scroll direction.
	/// </summary>
	public float photoListOffscreenMomentum = 0.25f;
	
	[Header("Current photo")]
	public UITexture photo;
	public Transform photoPivot;
	public GUITouchInteraction photoTouchInteraction;
	public HoverRotate photoHover;
	public Transform photoEnterNode;
	public Transform photoShowNode;
	public Transform photoExitNode;
	public Transform photoLeftNode;
	public Transform photoRightNode;
	public UISprite photoBookendLeft;
	public UISprite photoBookendRight;
	public float photoBookendAlphaMax = 0.75f;
	public float photoShowTransitionDuration = 0.5f;
	public float photoHideTransitionDuration = 0.5f;
	public float photoMaximiseTransitionDuration = 0.5f;
	public float photoMinimiseTransitionDuration = 0.35f;
	public float photoMaximiseZoom = 1.5f;
	public float photoMinimiseZoom = 1.0f;
	/// <summary>
	/// Horizontal drag distance past which the idle photo switches to its neighbour; past the first
	/// or last photo a bookend fades in instead.
	/// </summary>
	public float photoChangeDistance = 600.0f;
	/// <summary>
	/// Drag speed that also switches photo once the touch is released, even below
	/// photoChangeDistance.
	/// </summary>
	public float photoChangeSpeed = 2000.0f;
	/// <summary>
	/// With the defaults the maximise threshold (1.25) sits above the minimise one (1.1), so a zoom
	/// hovering near one value does not toggle the maximised layout every update.
	/// </summary>
	public float photoMaximiseZoomThreshold = 1.25f;
	public float photoMinimiseZoomThreshold = 1.1f;
	public GUITransition[] maximisedPhotoHideTransitions;
	public GUITransition[] maximisedPhotoShowTransitions;

	[Header("Buttons")]
	public GUIButton shareButton;
	public GUIButton deleteButton;
	public GUIButton shareQqButton;
	public GUIButton ShareWechatMomentButton;
	public GUIButton shareSinaButton;
	public GUIButton shareWeichatContactButton;
	public GUIButton shareKtButton;
	[Header("Swipe buttons (disabled")]
	public float photoShareDeleteDistance = 200.0f;
	public float photoShareDeleteScreenEdgeBuffer = 0.1f;
	public float photoShareDeleteSpeed = 2000.0f;

	[Header("Share")]
	public UIGrid ShareList;
	public string[] shareTextArray;
	public GUITransition shareDescribeTransition;
	public GUITransition sharingPopup;
	public string shareText = "SHARE_PHOTO_TEXT";
	public string shareTitle = "SHARE_PHOTO_TITLE";
	public string shareNativePromptText = "SHARE_PHOTO_NATIVEPROMPT";
	public bool isFinshHide = false;
	
	[Header("Delete")]
	public GUITransition deletePopup;
	public GUIButton deleteConfirmButton;
	
	[Header("Audio")]
	public AudioSourceSettings audioSourceSettings;
	public Sound[] hidePhotoSounds;
	public Sound[] showPhotoSounds;
	public Sound[] zoomStretchSounds;
	/// <summary>
	/// Zoom at or above which a stretch sound plays while zoom keeps increasing.
	/// </summary>
	public float zoomStretchThreshold = 3.5f;
	
	[Header("Camera")]
	public CameraTargetSettings cameraTargetSettings;
	public GoEaseType cameraEaseType = GoEaseType.CubicOut;
	public float cameraEaseDuration = 0.5f;

	/// <summary>
	/// Index of the photo being hidden, kept so OnHidePhotoComplete can unload its image after the
	/// selection has moved on.
	/// </summary>
	private int m_previousIndex = -1;
	/// <summary>
	/// Index of the shown or pending photo; -1 means none. HidePhoto clears it, so callers assign
	/// the new index after calling HidePhoto.
	/// </summary>
	private int m_selectedIndex = -1;
	private float m_transitionDuration;
	/// <summary>
	/// Last clip offset seen by OnUpdate, used to detect scrolling that happens without a drag,
	/// such as momentum.
	/// </summary>
	private float m_prevScrollPanelX;
	/// <summary>
	/// Where ShowPhoto starts the next photo, chosen from the swipe or click direction.
	/// </summary>
	private Transform m_nextEnterNode;
	/// <summary>
	/// Whether the zoomed-in layout is active; toggled in the IdlePhoto branch.
	/// </summary>
	private bool m_isMaximised;
	private SimpleStateMachine<State> m_state = new SimpleStateMachine<State>();
	/// <summary>
	/// Zoom on the previous update, compared against to tell whether zoom is increasing.
	/// </summary>
	private float m_previousZoom;
	private AudioSource m_audio = null;
	
	
	/// <summary>
	/// Reply handler for a share request. It parses msg as JSON and reads its result entry; on the
	/// first successful share, while IsFristShare is still 0, it grants tokens, shows the reward
	/// piece and sets IsFristShare to 1 so later shares give nothing. In every case it saves and
	/// synchronises, hides the share prompt and enters FinishSharing, which returns to IdlePhoto
	/// after one real second.
	/// </summary>
	public void CallbackShareReward(string msg)
	{
		IDictionary<string, object> jsonDict = Prime31.JsonExtensions.dictionaryFromJson(msg);
		int result = jsonDict["result"].GetHashCode();
		if(SaveGameManager.IsFristShare == 0 && result == 1)
		{
			string number = Yodo1SDKManager.GetUMOnlineParams("SNS_ShareReward");
			int token = System.Int32.Parse(number);
			token = 100;
			SaveGameManager.AddTokens(token, string.Empty);
			GUIPiece.Get<GUIPiece_Reward>().setToken(token);
			GUIPiece.Get<GUIPiece_Reward>().changeMessageText(GUIUtils.GetTermTranslation("REWARD_VIDEO_SUCCESS"));
			GUIPiece.Get<GUIPiece_Reward>().Show();
			SaveGameManager.IsFristShare = 1;
		}
		SaveGameManager.Save();
		SaveGameManager.Synchronise(false);
		shareDescribeTransition.Hide();
		m_state.SetState(State.FinishSharing);
		
	}
	
	/// <summary>
	/// Returns false while the game-over screen is in the stack, leaving the camera alone.
	/// Otherwise it copies the initial target, moves it to the mission start position and eases
	/// toward cameraTargetSettings; the duration is clamped so a configured 0 becomes 0.1 seconds.
	/// </summary>
	public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
	{
		if(GUIScreenManager.IsScreenInStack(GUIScreen.Get<GUIScreen_GameOver>()))
		{
			return false;
		}
		
		currentTarget.Copy(initialTarget);
		currentTarget.pos = Mission.Instance.StartPos;
		currentTarget.EaseToSettings(cameraTargetSettings, cameraEaseType, elapsedTime, Mathf.Max(0.1f, cameraEaseDuration));
		return true;
	}
	
	/// <summary>
	/// Moves the selection to index, scrolls the strip so its thumbnail shows, and starts the photo
	/// change in a way that depends on the current state. Reselecting the current index does
	/// nothing.
	/// </summary>
	private void SelectPhoto(int index, Transform enterNode)
	{
		if(index == m_selectedIndex)
		{
			return;
		}
		
		// Deselect current selected photo
		if(m_selectedIndex >= 0 && m_selectedIndex < photoList.ElementCount)
		{
			photoList.GetElementAt<GUIElement_HubPhotoThumbnail>(m_selectedIndex).IsSelected = false;
		}
		
		// Select new photo
		if(index >= 0 && index < photoList.ElementCount)
		{
			GUIElement_HubPhotoThumbnail thumbnail = photoList.GetElementAt<GUIElement_HubPhotoThumbnail>(index);
			thumbnail.IsSelected = true;
			thumbnail.IsNew = false;

			ScreenshotManager.Instance.AddScreenshotViewCount(thumbnail.ScreenshotId);
			
			// Make thumbnail visible
			if(!thumbnail.gameObject.activeSelf)
			{
				// An inactive thumbnail lies outside the visible window, so the view is reset and
				// jumped straight to it rather than nudged.
				scrollView.ResetPosition();
				scrollView.MoveAbsolute(new Vector3(-thumbnail.transform.TransformPoint(photoThumbnailVisibleHalfWidth * 0.5f, 0.0f, 0.0f).x, 0.0f));
				scrollView.RestrictWithinBounds(true);
			}
			else
			{
				// For a visible thumbnail, its right edge and then its left edge are tested in
				// viewport space; outside 0 to 1 means it is cut off, and a small momentum scrolls
				// it back in.
				Vector3 viewportPos = UICamera.mainCamera.WorldToViewportPoint(thumbnail.transform.TransformPoint(new Vector3(photoThumbnailVisibleHalfWidth, 0.0f)));
				if(viewportPos.x > 1.0f)
				{
					scrollView.currentMomentum = new Vector3(-photoListOffscreenMomentum, 0.0f);
				}
				else
				{
					viewportPos = UICamera.mainCamera.WorldToViewportPoint(thumbnail.transform.TransformPoint(new Vector3(-photoThumbnailVisibleHalfWidth, 0.0f)));
					if(viewportPos.x < 0.0f)
					{
						scrollView.currentMomentum = new Vector3(photoListOffscreenMomentum, 0.0f);
					}
				}
			}

			// Load the photo immediately
			m_nextEnterNode = enterNode;
			// enterNode is stored before the switch because ShowPhoto reads it later, once loading
			// finishes. States not listed, such as the sharing ones, leave m_selectedIndex
			// unchanged.
			switch(m_state.State)
			{
				case State.None:
				case State.Initialising:
					m_selectedIndex = index;
					LoadPhoto();
					break;
				
				// A load already in progress is dropped by unloading the old id before loading the
				// new one.
				case State.LoadingPhoto:
					ScreenshotManager.Instance.UnloadImage(photo, photoList.GetElementAt<GUIElement_HubPhotoThumbnail>(m_selectedIndex).ScreenshotId);
					m_selectedIndex = index;
					LoadPhoto();
					break;
				
				// A shown photo first slides out, toward the left node when moving to a higher
				// index. HidePhoto sets m_selectedIndex to -1, so the new index is written after
				// it and OnHidePhotoComplete then loads it. Example: showing 1 and selecting 3
				// hides 1 to the left and loads 3 when the tween ends.
				case State.ShowingPhoto:
				case State.IdlePhoto:
					HidePhoto(index > m_selectedIndex ? photoLeftNode : photoRightNode, false);
					m_selectedIndex = index;
					break;
				
				// During a hide only the target changes; OnHidePhotoComplete loads whatever index
				// is selected when the tween ends.
				case State.HidingPhoto:
					m_selectedIndex = index;
					break;
			}
		}
		else
		{
			// An out-of-range index, such as -1, hides the current photo and stores that index so
			// OnHidePhotoComplete loads nothing.
			HidePhoto(photoExitNode);
			m_selectedIndex = index;
		}
	}
	
	/// <summary>
	/// Enters LoadingPhoto and requests the selected image; OnStateUpdated polls photo.mainTexture
	/// and calls ShowPhoto once it is set. m_selectedIndex must be a valid index. The hover offset,
	/// pivot position, pivot tweens and touch state are reset so the next photo starts from
	/// photoEnterNode with no leftover motion.
	/// </summary>
	private void LoadPhoto()
	{
		m_state.SetState(State.LoadingPhoto);
		
		GUIElement_HubPhotoThumbnail thumbnail = photoList.GetElementAt<GUIElement_HubPhotoThumbnail>(m_selectedIndex);
		ScreenshotManager.Instance.LoadImage(photo, thumbnail.ScreenshotId);
		photoHover.enabled = false;
		photoHover.transform.localPosition = Vector3.zero;
		photoHover.transform.localRotation = Quaternion.identity; // Reset hover transform
		photoPivot.position = photoEnterNode.position;
		Go.killAllTweensWithTarget(photoPivot);
		photoTouchInteraction.Reset();
		photoTouchInteraction.IsPressed = false;
	}
	
	/// <summary>
	/// Tweens the pivot from m_nextEnterNode to the show node, offset by the current drag so it
	/// lands where the touch interaction places it; OnShowPhotoComplete then moves to IdlePhoto and
	/// turns hover back on. A random clip from showPhotoSounds plays when any are set.
	/// </summary>
	private void ShowPhoto()
	{
		m_state.SetState(State.ShowingPhoto);
		photoTouchInteraction.Reset();
		
		Go.killAllTweensWithTarget(photoPivot);
		photoPivot.position = m_nextEnterNode.position;
		photoPivot.localScale = m_nextEnterNode.localScale;
		Go.to(photoPivot, photoShowTransitionDuration, new GoTweenConfig()
			.localPosition(photoShowNode.localPosition + new Vector3((float)photoTouchInteraction.DragX, (float)photoTouchInteraction.DragY))
			.scale(photoShowNode.localScale)
			.setEaseType(GoEaseType.QuadOut)
			.onComplete(OnShowPhotoComplete));
		if(showPhotoSounds.Length > 0)
		{
			m_audio.PlayOneShot(showPhotoSounds[UnityEngine.Random.Range(0, showPhotoSounds.Length)].clip);
		}
	}
	
	private void OnShowPhotoComplete(AbstractGoTween tween)
	{
		m_state.SetState(State.IdlePhoto);
		photoHover.enabled = true;
	}
	
	/// <summary>
	/// Enters HidingPhoto, closes the delete popup and moves m_selectedIndex into m_previousIndex,
	/// leaving the selection at -1. With instant true the completion handler runs at once, so in
	/// OnDeleteConfirmClicked the image is unloaded before its file is deleted.
	/// </summary>
	private void HidePhoto(Transform exitNode, bool instant = false)
	{
		m_state.SetState(State.HidingPhoto);
		
		deletePopup.Hide();
		deleteButton.IsSelected = false;
		
		m_previousIndex = m_selectedIndex;
		m_selectedIndex = -1;
		Go.killAllTweensWithTarget(photoPivot);
		if(!instant)
		{
			Go.to(photoPivot, photoHideTransitionDuration, new GoTweenConfig()
				.position(exitNode.position)
				.scale(exitNode.localScale)
				.setEaseType(GoEaseType.QuadOut)
				.onComplete(OnHidePhotoComplete));
			if(hidePhotoSounds.Length > 0)
			{
				m_audio.PlayOneShot(hidePhotoSounds[UnityEngine.Random.Range(0, hidePhotoSounds.Length)].clip);
			}
		}
		else
		{
			// Instant path: the pivot jumps to the exit node and completion runs now, with no
			// tween and no sound.
			photoPivot.position = exitNode.position;
			OnHidePhotoComplete(null);
		}
	}
	
	/// <summary>
	/// Unloads the hidden photo's image, then loads the new selection if one was set while hiding;
	/// with none set the state stays HidingPhoto.
	/// </summary>
	private void OnHidePhotoComplete(AbstractGoTween tween)
	{
		if(m_previousIndex >= 0 && m_previousIndex < photoList.ElementCount)
		{
			GUIElement_HubPhotoThumbnail thumbnail = photoList.GetElementAt<GUIElement_HubPhotoThumbnail>(m_previousIndex);
			ScreenshotManager.Instance.UnloadImage(photo, thumbnail.ScreenshotId);
		}
		
		if(m_selectedIndex >= 0 && m_selectedIndex < photoList.ElementCount)
		{
			LoadPhoto();
		}
	}
	
	/// <summary>
	/// Finds the clicked thumbnail's index and picks the side the new photo enters from: the enter
	/// node when nothing is selected, otherwise the right node for a later index and the left node
	/// for an earlier one. Example: with 2 selected, clicking 5 enters from the right while
	/// SelectPhoto slides 2 out to the left.
	/// </summary>
	private void OnScreenshotThumbnailClicked(GUIButton button)
	{
		int index = photoList.FindElementIndex<GUIElement_HubPhotoThumbnail>(s => s.button == button);
		Transform enterNode = m_selectedIndex == -1 ? photoEnterNode : (index > m_selectedIndex ? photoRightNode : photoLeftNode);
		SelectPhoto(index, enterNode);
	}

	
	/// <summary>
	/// Sends the selected image to the native share sheet with translated text. The finally block
	/// enters FinishSharing whether the path is empty, the call succeeds or it throws.
	/// </summary>
	private void PerformSharing()
	{
		try
		{
			GUIElement_HubPhotoThumbnail thumbnail = photoList.GetElementAt<GUIElement_HubPhotoThumbnail>(m_selectedIndex);
			string screenShotPath = ScreenshotManager.Instance.GetImageFullPath(thumbnail.ScreenshotId);
			if(String.IsNullOrEmpty(screenShotPath))
			{
				return;
			}
			else
			{
				EtceteraAndroid.shareWithNativeShareIntent(GUIUtils.GetTermTranslation(shareText), GUIUtils.GetTermTranslation(shareTitle), GUIUtils.GetTermTranslation(shareNativePromptText), screenShotPath);
			}
			
		}finally
		
		{
			m_state.SetState(State.FinishSharing);
		}
	}

	/// <summary>
	/// Activates only thumbnails whose local x lies in a window around the scroll panel's clip
	/// offset, widened by the padding. Example with defaults, clip offset 0 and panel width 1000:
	/// the window is -320 to 1200, so a thumbnail at 1300 is deactivated.
	/// </summary>
	private void UpdateThumbnailVisibility()
	{
		float clipCentreX = scrollPanel.clipOffset.x;
		float minX = clipCentreX - (photoThumbnailVisibleHalfWidth + photoThumbnailVisibilityPadding);
		float maxX = clipCentreX + scrollPanel.width + photoThumbnailVisibilityPadding;
		
		for(int i = 0; i < photoList.ElementCount; ++i)
		{
			GUIElement_HubPhotoThumbnail thumbnail = photoList.GetElementAt<GUIElement_HubPhotoThumbnail>(i);
			thumbnail.gameObject.SetActive(thumbnail.transform.localPosition.x >= minX && thumbnail.transform.localPosition.x <= maxX);
		}
	}
	
	/// <summary>
	/// Shows the photo pivot only when the list is non-empty; when empty it hides the main
	/// transitions, the share controls and the share prompt, and shows the no-photos panel.
	/// </summary>
	private void OnPhotoCountChanged()
	{		
		bool hasPhotos = photoList.ElementCount > 0;
		photoPivot.gameObject.SetActive(hasPhotos);
		noPhotos.SetVisible(!hasPhotos);
		if(!hasPhotos)
		{
			GUITransitionUtils.HideAll(transitions);
			noPhotos.Show();
			hideSNSShare();
			shareDescribeTransition.Hide();
		}
	}

	/// <summary>
	/// Posts the selected image to all platforms with a translated description; the reply arrives
	/// later through CallbackShareReward.
	/// </summary>
	private void OnShareClicked(GUIButton button)
	{
		AnalyticsManager.SendEvent("photo_share_clicked");
		GUIElement_HubPhotoThumbnail thumbnail = photoList.GetElementAt<GUIElement_HubPhotoThumbnail>(m_selectedIndex);
		string screenShotPath = ScreenshotManager.Instance.GetImageFullPath(thumbnail.ScreenshotId);
		string textStr = GUIUtils.GetTermTranslation("SHARE_DESCRIBE");
		string iconUrl = "appicon.png";
		string platrform = "all";
		string urlStr = "https://apps.example/app/id0000000000";
		Yodo1SDKManager.PostStatus(textStr,platrform, screenShotPath,iconUrl,urlStr, GUIScreen.Get<GUIScreen_HubPhotos>(), GUIScreen.Get<GUIScreen_HubPhotos>().CallbackShareReward);
	}
	
	
	/// <summary>
	/// Shares to one platform after checking the list is non-empty; the text is a translated entry
	/// picked at random from shareTextArray and the reply goes to CallbackShareReward.
	/// </summary>
	private void OnShareQqClicked(GUIButton button)
	{
		if(photoList.ElementCount > 0)
		{
			AnalyticsManager.SendEvent("photo_share_clicked");
			GUIElement_HubPhotoThumbnail thumbnail = photoList.GetElementAt<GUIElement_HubPhotoThumbnail>(m_selectedIndex);
			string screenShotPath = ScreenshotManager.Instance.GetImageFullPath(thumbnail.ScreenshotId);
			string textStr = GUIUtils.GetTermTranslation(shareTextArray[UnityEngine.Random.Range(0, 3)]);
			string iconUrl  = "appicon.png";
			string platform = "qq";
			string urlStr   = "https://apps.example/app/id0000000000";
			Yodo1SDKManager.PostStatus(textStr,platform, screenShotPath,iconUrl,urlStr, GUIScreen.Get<GUIScreen_HubPhotos>(), GUIScreen.Get<GUIScreen_HubPhotos>().CallbackShareReward);
		}
	}
	
	/// <summary>
	/// Hands the image and text straight to the device share call, then calls CallbackShareReward
	/// at once with a result of 1 instead of waiting for a reply, so the first-share reward is
	/// granted on the tap.
	/// </summary>
	private void OnShareAllClicked(GUIButton button)
	{
		if(photoList.ElementCount > 0)
		{
			AnalyticsManager.SendEvent("photo_share_clicked");
			GUIElement_HubPhotoThumbnail thumbnail = photoList.GetElementAt<GUIElement_HubPhotoThumbnail>(m_selectedIndex);
			string screenShotPath = ScreenshotManager.Instance.GetImageFullPath(thumbnail.ScreenshotId);
			string textStr = GUIUtils.GetTermTranslation(shareTextArray[UnityEngine.Random.Range(0, 3)]);
			Yodo1AndroidManager.share(screenShotPath,textStr);
			CallbackShareReward("{\"result\":1}");
		}
	}
	
	private void OnShareKtClicked(GUIButton button)
	{
		GUIElement_HubPhotoThumbnail thumbnail = photoList.GetElementAt<GUIElement_HubPhotoThumbnail>(m_selectedIndex);
		string screenShotPath =  ScreenshotManager.Instance.GetImageFullPath(thumbnail.ScreenshotId);
		string textStr = GUIUtils.GetTermTranslation(shareTextArray[UnityEngine.Random.Range(0, 3)]);
		CallbackShareReward("{\"result\":1}");
	}
	/// <summary>
	/// Posts to the moments target; here the fourth PostStatus argument carries the second platform
	/// string where other handlers pass an icon name.
	/// </summary>
	private void OnShareWeimonClicked(GUIButton button)
	{
		if(photoList.ElementCount > 0)
		{
			AnalyticsManager.SendEvent("photo_share_clicked");
			GUIElement_HubPhotoThumbnail thumbnail = photoList.GetElementAt<GUIElement_HubPhotoThumbnail>(m_selectedIndex);
			string screenShotPath = ScreenshotManager.Instance.GetImageFullPath(thumbnail.ScreenshotId);
			string textStr = GUIUtils.GetTermTranslation(shareTextArray[UnityEngine.Random.Range(0, 3)]);
			string platform = "weixin";
			string platform1 = "wechat_moments";
			string urlStr   = "https://apps.example/app/id0000000000";
			Yodo1SDKManager.PostStatus(textStr,platform1, screenShotPath,platform,urlStr, GUIScreen.Get<GUIScreen_HubPhotos>(), GUIScreen.Get<GUIScreen_HubPhotos>().CallbackShareReward);
		}
	}

	private void OnShareSinaClicked(GUIButton button)
	{
		if(photoList.ElementCount > 0)
		{
			AnalyticsManager.SendEvent("photo_share_clicked");
			GUIElement_HubPhotoThumbnail thumbnail = photoList.GetElementAt<GUIElement_HubPhotoThumbnail>(m_selectedIndex);
			string screenShotPath = ScreenshotManager.Instance.GetImageFullPath(thumbnail.ScreenshotId);
			string textStr = GUIUtils.GetTermTranslation(shareTextArray[UnityEngine.Random.Range(0, 3)]);
			string iconUrl  = "appicon.png";
			string platform = "sina_weibo";
			string urlStr   = "https://apps.example/app/id0000000000";
			Yodo1SDKManager.PostStatus(textStr,platform, screenShotPath,iconUrl,urlStr, GUIScreen.Get<GUIScreen_HubPhotos>(), GUIScreen.Get<GUIScreen_HubPhotos>().CallbackShareReward);
		}
	}

	/// <summary>
	/// Same as OnShareWeimonClicked but with the contacts target.
	/// </summary>
	private void OnShareWeiConClicked(GUIButton button)
	{
		if(photoList.ElementCount > 0)
		{
			AnalyticsManager.SendEvent("photo_share_clicked");
			GUIElement_HubPhotoThumbnail thumbnail = photoList.GetElementAt<GUIElement_HubPhotoThumbnail>(m_selectedIndex);
			string screenShotPath = ScreenshotManager.Instance.GetImageFullPath(thumbnail.ScreenshotId);
			string textStr = GUIUtils.GetTermTranslation(shareTextArray[UnityEngine.Random.Range(0, 3)]);
			string platform = "weixin";
			string platform1 = "wechat_contacts";
			string urlStr   = "https://apps.example/app/id0000000000";
			Yodo1SDKManager.PostStatus(textStr,platform1, screenShotPath,platform,urlStr, GUIScreen.Get<GUIScreen_HubPhotos>(), GUIScreen.Get<GUIScreen_HubPhotos>().CallbackShareReward);
		}
	}

	/// <summary>
	/// The delete button acts as a toggle: its selected state opens or closes the confirmation
	/// popup.
	/// </summary>
	private void OnDeleteClicked(GUIButton button)
	{
		deletePopup.SetVisible(button.IsSelected);
	}
	
	/// <summary>
	/// Deletes the selected photo and selects its neighbour. The index is copied first because the
	/// instant HidePhoto clears m_selectedIndex. The new index is min(old, count - 1): deleting 4
	/// of 5 selects 3 entering from the left, deleting 1 of 5 selects the new 1 entering from the
	/// right, and deleting the only photo gives -1 and selects nothing.
	/// </summary>
	private void OnDeleteConfirmClicked(GUIButton button)
	{
		if(m_selectedIndex >= 0 && m_selectedIndex < photoList.ElementCount)
		{
			int previousElementIndex = m_selectedIndex;
			HidePhoto(photoExitNode, true);
			
			GUIElement_HubPhotoThumbnail thumbnail = photoList.GetElementAt<GUIElement_HubPhotoThumbnail>(previousElementIndex);
			ScreenshotManager.Instance.DeleteImage(thumbnail.ScreenshotId);
			photoList.RemoveElementAt(previousElementIndex);
			photoList.UpdateElementPositions();
			
			int newElementIndex = Mathf.Min(previousElementIndex, photoList.ElementCount - 1);
			if(newElementIndex >= 0)
			{
				// The state is still HidingPhoto here, so SelectPhoto only records the index and
				// LoadPhoto is called directly to start the load.
				SelectPhoto(newElementIndex, newElementIndex >= previousElementIndex ? photoRightNode : photoLeftNode);
				LoadPhoto();
			}
			
			OnPhotoCountChanged();
			UpdateThumbnailVisibility();

			AnalyticsManager.SendEvent("photo_deleted");
		}
		
		deletePopup.Hide();
		deleteButton.IsSelected = false;
		
		// Bounds are recomputed because the strip has changed, and the view is pulled back inside
		// them.
		scrollView.InvalidateBounds();
		scrollView.RestrictWithinBounds(false);
	}
	
	/// <summary>
	/// Shows the share prompt only before the first share, and shows the share button; both are
	/// skipped on the channel named here.
	/// </summary>
	private void checkSNSShare()
	{
		if(SaveGameManager.IsFristShare == 0 && !Yodo1AndroidSDK.getChannelName().Equals("cmcc"))
		{
			shareDescribeTransition.Show();
		}
		if(!Yodo1AndroidSDK.getChannelName().Equals("cmcc"))
		{
			shareButton.gameObject.SetActive(true);
		}
	}
	
	private void hideSNSShare()
	{
		shareQqButton.gameObject.SetActive(false);
		ShareWechatMomentButton.gameObject.SetActive(false);
		shareWeichatContactButton.gameObject.SetActive(false);
		shareSinaButton.gameObject.SetActive(false);
		shareButton.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Pauses game time under the gui_photos key until OnClosing restores it, parks the pivot at
	/// the enter node and empties the strip before OnOpened refills it.
	/// </summary>
	public override void OnOpening()
	{
		base.OnOpening();
		
		GUIPiece.Get<GUIPiece_HubScreenTitle>().SetTitleText(titleText);
		TimeScaleManager.SetTimeScale("gui_photos", 0.0f);
		photoPivot.position = photoEnterNode.position;
		m_state.SetState(State.None);
		photoList.ClearElements();
	}

	/// <summary>
	/// Builds one thumbnail per screenshot, marking unviewed ones as new, then reverses the list so
	/// the last screenshot comes first. Selecting the first photo is left to the Initialising
	/// state.
	/// </summary>
	public override void OnOpened()
	{
		base.OnOpened();
		
		AnalyticsManager.SendEvent("open_photos");
		foreach(ScreenshotManager.Screenshot screenshot in ScreenshotManager.Instance.Screenshots)
		{
			GUIElement_HubPhotoThumbnail thumbnail = photoList.AddElement<GUIElement_HubPhotoThumbnail>();
			thumbnail.ScreenshotId = screenshot.screenshotId;
			thumbnail.IsSelected = false;
			thumbnail.IsNew = screenshot.viewCount == 0;
			thumbnail.button.Clicked = OnScreenshotThumbnailClicked;
			// Thumbnails start inactive; UpdateThumbnailVisibility below turns on those in view.
			thumbnail.gameObject.SetActive(false);
		}
		
		photoList.ReverseElements();
		photoList.UpdateElementPositions();
		scrollView.InvalidateBounds();
		scrollView.ResetPosition();
		scrollView.RestrictWithinBounds(true);
		
		// Baseline for the scroll change check in OnUpdate.
		m_prevScrollPanelX = scrollPanel.clipOffset.x;
		
		OnPhotoCountChanged();
		UpdateThumbnailVisibility();
		
		m_selectedIndex = -1;

		m_previousZoom = photoTouchInteraction.zoom;

		m_state.SetState(State.Initialising);
	}
	
	/// <summary>
	/// Restores time scale, stops audio and returns the zoom and drag defaults and hover scale to
	/// their minimised values so the next opening starts unzoomed; every screenshot is then marked
	/// as viewed.
	/// </summary>
	public override void OnClosing()
	{
		base.OnClosing();
		
		TimeScaleManager.SetTimeScale("gui_photos", 1.0f);
		m_audio.Stop();
		photoTouchInteraction.DragY.defaultValue = 0.0f;
		photoTouchInteraction.zoom.defaultValue = photoMinimiseZoom;
		photoTouchInteraction.zoom.returnToDefault = true;
		photoHover.MagnitudeScale = 1.0f;
		isFinshHide = false;
		
		ScreenshotManager.Instance.MarkAllScreenshotsViewed();
	}
	
	public override void OnClosed()
	{
		base.OnClosed();
		
		photoList.ClearElements();
	}
	
	/// <summary>
	/// Slides the photo out through the exit node and pops this screen; returning true reports the
	/// back press as handled.
	/// </summary>
	public override bool OnBack()
	{
		HidePhoto(photoExitNode);
		noPhotos.Hide();
		
		GUIScreenManager.PopScreen();
		return true;
	}
	
	private void OnStateUpdated(State state, float stateRealTime, float stateGameTime)
	{
		switch(state)
		{
			case State.None:
				break;
			
			case State.Initialising:
				// Setup waits until stateRealTime is above 0, so it does not run on the first
				// update of the state. With photos the first one is selected and the strip reset;
				// with none the state goes to IdlePhoto.
				if(stateRealTime > 0.0f)
				{
					GUIPiece.Get<GUIPiece_HubScreenTitle>().Show();
					if(photoList.ElementCount > 0)
					{
						GUITransitionUtils.ShowAll(transitions);
						SelectPhoto(0, photoEnterNode);
						checkSNSShare();
						ShareList.Reposition();
						
						scrollView.InvalidateBounds();
						scrollView.ResetPosition();
						scrollView.RestrictWithinBounds(true);
						scrollView.currentMomentum = Vector3.zero;
					}
					else
					{
						m_state.SetState(State.IdlePhoto);
					}
				}
				break;
			
			// Waits until the requested image has set photo.mainTexture.
			case State.LoadingPhoto:
				if(photo.mainTexture)
				{
					ShowPhoto();
				}
				break;
			
			case State.ShowingPhoto:
				// Zoom is applied to scale while the show tween moves the pivot.
				photoPivot.transform.localScale = photoShowNode.localScale * photoTouchInteraction.zoom;
				break;
			
			case State.IdlePhoto:
				// The pivot follows drag and zoom directly on each update.
				photoPivot.transform.localPosition = photoShowNode.localPosition + new Vector3((float)photoTouchInteraction.DragX, (float)photoTouchInteraction.DragY);
				photoPivot.transform.localScale = photoShowNode.localScale * photoTouchInteraction.zoom;
				
				bool isLeftBookendVisible = false;
				bool isRightBookendVisible = false;
				// Swiping left past photoChangeDistance, or releasing with a fast leftward speed,
				// moves to the next index; at the last photo the right bookend fades in instead.
				// Alpha grows from 0 at photoChangeDistance to photoBookendAlphaMax at the drag
				// limit: with limit -1000 and DragX -800, (800 - 600) / (1000 - 600) * 0.75 =
				// 0.375.
				if(photoTouchInteraction.DragX < -photoChangeDistance || (!photoTouchInteraction.IsPressed && photoTouchInteraction.DragX.Speed < -photoChangeSpeed))
				{
					if(m_selectedIndex < photoList.ElementCount - 1)
					{
						SelectPhoto(m_selectedIndex + 1, photoRightNode);
					}
					else
					{
						isRightBookendVisible = true;
						photoBookendRight.alpha = (-(float)photoTouchInteraction.DragX - photoChangeDistance) / (-photoTouchInteraction.DragX.limit.min - photoChangeDistance) * photoBookendAlphaMax;
					}
				}
				else if(photoTouchInteraction.DragX > photoChangeDistance || (!photoTouchInteraction.IsPressed && photoTouchInteraction.DragX.Speed > photoChangeSpeed))
				{
					// Mirror case: swiping right moves to the previous index, or shows the left
					// bookend at index 0.
					if(m_selectedIndex > 0)
					{
						SelectPhoto(m_selectedIndex - 1, photoLeftNode);
					}
					else
					{
						isLeftBookendVisible = true;
						photoBookendLeft.alpha = ((float)photoTouchInteraction.DragX - photoChangeDistance) / (photoTouchInteraction.DragX.limit.max - photoChangeDistance) * photoBookendAlphaMax;
					}
				}
				else if(!m_isMaximised && photoTouchInteraction.zoom >= photoMaximiseZoomThreshold)
				{
					// Zooming past the maximise threshold keeps zoom at photoMaximiseZoom instead
					// of returning to default, sets DragY's rest value to cancel the show node's
					// y, damps the hover and swaps the UI transitions.
					m_isMaximised = true;
					photoTouchInteraction.DragY.defaultValue = -photoShowNode.localPosition.y;
					photoTouchInteraction.zoom.defaultValue = photoMaximiseZoom;
					photoTouchInteraction.zoom.returnToDefault = false;
					photoHover.MagnitudeScale = 0.25f;
					GUITransitionUtils.HideAll(maximisedPhotoHideTransitions);
					GUITransitionUtils.ShowAll(maximisedPhotoShowTransitions);
					GUIPiece.Get<GUIPiece_HubScreenTitle>().Hide();
				}
				else if(m_isMaximised && photoTouchInteraction.zoom <= photoMinimiseZoomThreshold)
				{
					// Zooming back down to the minimise threshold undoes each of those changes.
					m_isMaximised = false;
					photoTouchInteraction.DragY.defaultValue = 0.0f;
					photoTouchInteraction.zoom.defaultValue = photoMinimiseZoom;
					photoTouchInteraction.zoom.returnToDefault = true;
					photoHover.MagnitudeScale = 1.0f;
					GUITransitionUtils.ShowAll(maximisedPhotoHideTransitions);
					GUITransitionUtils.HideAll(maximisedPhotoShowTransitions);
					GUIPiece.Get<GUIPiece_HubScreenTitle>().Show();
				}
				else
				{
					// Hover is paused while the photo is being touched.
					photoHover.enabled = !photoTouchInteraction.IsPressed;
				}
				
				// The stretch sound plays only when zoom is at or past the threshold, still
				// growing, and nothing is playing on this source.
				if(photoTouchInteraction.zoom >= zoomStretchThreshold && photoTouchInteraction.zoom > m_previousZoom && !m_audio.isPlaying)
				{
					m_audio.clip = zoomStretchSounds[UnityEngine.Random.Range(0, zoomStretchSounds.Length)].clip;
					m_audio.loop = false;
					m_audio.Play();
				}
				m_previousZoom = photoTouchInteraction.zoom;
				
				// Bookends not flagged above are hidden on every idle update.
				photoBookendLeft.enabled = isLeftBookendVisible;
				photoBookendRight.enabled = isRightBookendVisible;
				
				break;
				
			case State.Sharing:
				photoPivot.transform.localPosition = photoShowNode.localPosition + new Vector3((float)photoTouchInteraction.DragX, (float)photoTouchInteraction.DragY);
				photoPivot.transform.localScale = photoShowNode.localScale * photoTouchInteraction.zoom;
				break;
			
			// After one real second the screen returns to idle.
			case State.FinishSharing:
				if(stateRealTime >= 1.0f)
				{
					m_state.SetState(State.IdlePhoto);
				}
				break;
		}
	}
	
	/// <summary>
	/// Creates the audio source and wires the state machine and buttons. The optional share buttons
	/// are hooked only when assigned; shareButton uses OnShareAllClicked.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		
		m_audio = audioSourceSettings.CreateSource(gameObject);
		
		m_state.StateUpdated += OnStateUpdated;
		deleteButton.Clicked += OnDeleteClicked;
		deleteConfirmButton.Clicked += OnDeleteConfirmClicked;
		if(shareQqButton)
		{
			shareQqButton.Clicked += OnShareQqClicked;
		}
		
		if(shareWeichatContactButton)
		{
			shareWeichatContactButton.Clicked += OnShareWeiConClicked;
		}
		
		if(shareSinaButton)
		{
			shareSinaButton.Clicked += OnShareSinaClicked;
		}
		
		if(ShareWechatMomentButton)
		{
			ShareWechatMomentButton.Clicked += OnShareWeimonClicked;
		}
		if(shareButton)
		{
			shareButton.Clicked += OnShareAllClicked;
		}
	}

	/// <summary>
	/// Advances the state machine, then refreshes thumbnail activity only while dragging or when
	/// the clip offset has moved, which also covers momentum scrolling.
	/// </summary>
	public override void OnUpdate()
	{
		m_state.UpdateState();
		
		if(scrollView.isDragging || scrollPanel.clipOffset.x != m_prevScrollPanelX)
		{
			UpdateThumbnailVisibility();
			m_prevScrollPanelX = scrollPanel.clipOffset.x;
		}
	}
	
}
