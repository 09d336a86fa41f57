/*
 * Shows the trick-shot offer countdown. A fill sprite drains as the offer timer runs, a node
 * shrinks and a widget fades in along ease curves, and a pivot follows the player on screen.
 * Showing resets scale and alpha, spawns an optional pickup effect and schedules a sound, which
 * hiding cancels.
 */
using UnityEngine;

public class GUIPiece_GameTrickShotTimer : GUIPiece
{
	public UISprite timerFillSprite;
	
	public Transform followPlayerPivot;
	
	public UIWidget alphaWidget;
	public float maxAlpha = 0.25f;
	public GoEaseType alphaEaseType = GoEaseType.QuadOut;

	public Transform scaleNode;
	public float startScale = 2f;
	public GoEaseType scaleEaseType = GoEaseType.QuadOut;

	public UIWidget effectWidget;
	public Sound[] showSounds;
	public float showSoundDelay = 0.5f;
	public GameObject uiPickupEffect;
	
	protected override void OnShowing()
	{
		base.OnShowing();

		scaleNode.localScale = Vector3.one * startScale;
		alphaWidget.alpha = 0f;
		
		if(uiPickupEffect)
			GUIUtils.Instantiate(uiPickupEffect, effectWidget, true, true);
		
		Invoke ("PlayShowSound", showSoundDelay);
	}

	protected override void OnHiding()
	{
		base.OnHiding();

		CancelInvoke("PlayShowSound");
	}

	void PlayShowSound()
	{
		SoundManager.Instance.PlayRandomSound(showSounds, SoundGroup.UI);
	}
	
	protected override void Awake()
	{
		base.Awake();
	}
	
	protected override void OnUpdate()
	{
		base.OnUpdate();

		// Fraction of the offer elapsed, e.g. 3 of 4 seconds gives 0.75 and a fill of 0.25.
		var offeringTimer = TrickShotManager.Instance.OfferingTimer / TrickShotManager.Instance.offeringDuration; 
		timerFillSprite.fillAmount = 1f - offeringTimer;
		
		// The node shrinks from startScale to 1 along the scaleEaseType curve, and alpha rises
		// from 0 to maxAlpha along the alphaEaseType curve.
		scaleNode.localScale = Vector3.one * Mathf.Lerp(startScale, 1f, GoTweenUtils.easeFunctionForType(scaleEaseType)(offeringTimer, 0f, 1f, 1f));
		alphaWidget.alpha = GoTweenUtils.easeFunctionForType(alphaEaseType)(offeringTimer, 0f, maxAlpha, 1f);
	}

	/// <summary>
	/// Runs after all Update calls, so the player's movement this frame is already applied.
	/// </summary>
	protected void LateUpdate()
	{
		if(Player.Instance)
			followPlayerPivot.localPosition = GUIUtils.WorldToLocalPosition(Player.Instance.transform.position, transform);
	}
}
