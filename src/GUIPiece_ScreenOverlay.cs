/*
 * Full-screen overlay with an animated container and a loaded icon. Showing resets the container
 * to its enter scale and rotation and the icon alpha to 0. The enter animation waits in OnUpdate
 * until iconLoader reports the texture loaded, then tweens the container to scale 1 and zero
 * rotation and fades the icon in. Hiding tweens scale and rotation out separately after
 * containerExitDelay and fades the icon out.
 */
using System.Collections;
using UnityEngine;

public class GUIPiece_ScreenOverlay : GUIPiece
{
	[Header("Container")]
	public Transform container;
	public float containerEnterScale = 10f;
	public float containerEnterRotation = -90f;
	public float containerEnterDuration = 0.4f;
	public GoEaseType containerEnterEaseType = GoEaseType.QuintOut;
	public float containerExitScale = 10f;
	public float containerExitRotation = 90f;
	public float containerExitDelay = 0.2f;
	public float containerExitDuration = 0.5f;
	public GoEaseType containerExitEaseType = GoEaseType.QuintIn;
	public GoEaseType containerExitRotationEaseType = GoEaseType.QuintOut;
	
	[Header("Icon")]
	public TextureResourceLoader iconLoader;
	public TextureResourceLoader iconBackgroundLoader;
	public float iconEnterDelay;
	public float iconEnterDuration = 0.5f;
	public GoEaseType iconEnterEaseType = GoEaseType.QuintOut;
	public float iconExitDuration = 0.3f;
	public GoEaseType iconExitEaseType = GoEaseType.QuintIn;
	
	/// <summary>
	/// Ensures the enter animation starts once per showing; reset in OnShowing.
	/// </summary>
	bool m_hasStartedTransitionIn = false;
	
	/// <summary>
	/// Uses unscaled time, so the fade runs while the game's time scale is zero. The loop can exit
	/// before reaching the end value, so alpha is set to exactly 1 afterwards.
	/// </summary>
	IEnumerator FadeInIcon()
	{
		yield return new WaitForSeconds(iconEnterDelay);

		float timer = 0f;
		while (timer < iconEnterDuration)
		{
			iconLoader.Material.SetFloat("_Alpha", MathUtils.Ease(0f, 1f, iconEnterEaseType, timer, iconEnterDuration));
			timer += Time.unscaledDeltaTime;
			yield return 0;
		}
		
		iconLoader.Material.SetFloat("_Alpha", 1f);
	}
	
	/// <summary>
	/// Same pattern as FadeInIcon without a delay, ending at exactly 0.
	/// </summary>
	IEnumerator FadeOutIcon()
	{
		float timer = 0f;
		while (timer < iconExitDuration)
		{
			iconLoader.Material.SetFloat("_Alpha", MathUtils.Ease(1f, 0f, iconExitEaseType, timer, iconExitDuration));
			timer += Time.unscaledDeltaTime;
			yield return 0;
		}
		
		iconLoader.Material.SetFloat("_Alpha", 0f);
	}
	
	protected override void OnShowing() 
	{
		base.OnShowing();
		
		m_hasStartedTransitionIn = false;
		
		container.localEulerAngles = new Vector3(0f, 0f, containerEnterRotation);
		container.localScale = Vector3.one * containerEnterScale;
		
		iconLoader.Material.SetFloat("_Alpha", 0f);
		// Stops any exit tween still running from a previous hide, so it can't override the reset
		// scale and rotation.
		Go.killAllTweensWithTarget(container);
	}
	
	protected override void OnUpdate()
	{
		base.OnUpdate();
		
		if (!m_hasStartedTransitionIn && iconLoader.IsLoaded)
		{
			m_hasStartedTransitionIn = true;
			
			Go.to(container, containerEnterDuration, new GoTweenConfig()
				.scale(1f)
				.localRotation(Vector3.zero)
				.setEaseType(containerEnterEaseType)
			);
			
			StartCoroutine(FadeInIcon());
		}
	}
	
	protected override void OnHiding()
	{
		base.OnHiding();
		
		Go.killAllTweensWithTarget(container);
		
		Go.to(container, containerExitDuration, new GoTweenConfig()
			.scale(containerExitScale)
			.setEaseType(containerExitEaseType)
			.setDelay(containerExitDelay)
		);
		
		// A separate rotation tween lets rotation use its own ease type while sharing duration and
		// delay with the scale tween.
		Go.to(container, containerExitDuration, new GoTweenConfig()
			.localRotation(new Vector3(0f, 0f, containerExitRotation))
			.setEaseType(containerExitRotationEaseType)
			.setDelay(containerExitDelay)
		);
		
		// Stops every coroutine on this component, including a FadeInIcon still running, so it
		// can't fight the fade-out.
		StopAllCoroutines();
		StartCoroutine(FadeOutIcon());
	}
}
