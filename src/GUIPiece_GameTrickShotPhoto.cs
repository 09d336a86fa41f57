/*
 * Shows a screenshot as a photo that flies to a small or large position, hovers for a hold time,
 * then spins away to a hide node and hides the piece. ShowPhoto starts the show tween. Its
 * completion starts a hold timer, and that timer's completion calls HidePhoto. The hide tween's
 * completion hides the piece, and OnHiding unloads the image. m_screenshotId is -1 when no image
 * is loaded.
 */
using UnityEngine;

public class GUIPiece_GameTrickShotPhoto : GUIPiece
{
	public GameObject photoPivot;
	public HoverRotate photoHover;
	public UITexture photo;
	public Transform photoShowNodeSmall;
	public Transform photoShowNodeLarge;
	public Transform photoHideNode;
	public FloatRange photoSpinSpeed;

	public Sound photoHideSound;

	public float photoShowTransitionDuration = 0.5f;
	public float photoShowHoldDurationSmall = 1f;
	public float photoShowHoldDurationLarge = 1.8f;
	public float photoHideTransitionDuration = 0.5f;
	public float photoShowScaleSmall = 0.35f;
	public float photoShowScaleLarge = 0.8f;
	public float photoHideScale = 0.1f;

	private int m_screenshotId = -1;
	private bool m_isLargePhoto;
	private bool m_isHidingPhoto;
	private float m_spinStartTime;
	private float m_spinSpeed;
	
	public void ShowPhoto(int screenshotId, bool isLargePhoto)
	{
		// Release any previous photo before loading the new one.
		UnloadPhoto();
		Show();
		
		m_isLargePhoto = isLargePhoto;
		m_isHidingPhoto = false;
		
		m_screenshotId = screenshotId;
		ScreenshotManager.Instance.LoadImage(photo, m_screenshotId);
		
		photoHover.enabled = false;
		photoHover.transform.localPosition = Vector3.zero;
		photoHover.transform.localRotation = Quaternion.identity;
		
		photoPivot.transform.localPosition = Vector3.zero;
		photoPivot.transform.localRotation = Quaternion.identity;
		photoPivot.transform.localScale = Vector3.one;
		
		// Removes any show, hold or hide tween still running on the pivot from an earlier photo.
		Go.killAllTweensWithTarget(photoPivot.transform);
		Go.to(photoPivot.transform, photoShowTransitionDuration, new GoTweenConfig()
			.position(isLargePhoto ? photoShowNodeLarge.position : photoShowNodeSmall.position, false)
			.scale(isLargePhoto ? photoShowScaleLarge : photoShowScaleSmall, false)
			.setEaseType(GoEaseType.QuadOut)
			.onComplete(OnShowTransitionComplete)
			);
	}
	
	private void OnShowTransitionComplete(AbstractGoTween tween)
	{
		photoHover.enabled = true;
		
		// A tween with no properties changes nothing and acts as a hold timer.
		Go.to(photoPivot.transform, m_isLargePhoto ? photoShowHoldDurationLarge : photoShowHoldDurationSmall, new GoTweenConfig()
			.onComplete(OnShowHoldComplete)
			);
	}
	
	private void OnShowHoldComplete(AbstractGoTween tween)
	{
		HidePhoto();
	}
	
	private void HidePhoto()
	{
		// Guard so the hide sequence runs once per photo.
		if(m_isHidingPhoto)
			return;
		
		m_isHidingPhoto = true;
		
		m_spinStartTime = Time.realtimeSinceStartup;
		m_spinSpeed = photoSpinSpeed.GetRandomValue();
		
		// Random.Range with ints excludes the upper bound, so this flips the spin direction half
		// the time.
		if(Random.Range(0, 2) == 1)
			m_spinSpeed = -m_spinSpeed;
		
		SoundManager.Instance.PlaySound(photoHideSound, SoundGroup.UI);
		
		Go.to(photoPivot.transform, photoHideTransitionDuration, new GoTweenConfig()
			.position(photoHideNode.position, false)
			.scale(photoHideScale, false)
			.setEaseType(GoEaseType.QuadIn)
			.onComplete(OnHidePhotoComplete)
			);
	}
	
	private void OnHidePhotoComplete(AbstractGoTween tween)
	{
		Hide();
	}
	
	private void UnloadPhoto()
	{
		if(m_screenshotId != -1)
		{
			ScreenshotManager.Instance.UnloadImage(photo, m_screenshotId);
			m_screenshotId = -1;
		}
	}
	
	protected override void OnHiding()
	{
		UnloadPhoto();
	}

	protected override void OnUpdate()
	{
		if(m_isHidingPhoto)
			photoPivot.transform.localRotation = Quaternion.Euler(0f, 0f, m_spinSpeed * (Time.realtimeSinceStartup - m_spinStartTime));
	}
}
