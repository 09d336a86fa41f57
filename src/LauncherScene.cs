/*
 * Plays the launch intro. Enabling the object starts Run. Run waits one frame, turns off main
 * camera drawing and its audio listener, and hooks the model's footstep events. It then moves the
 * animated node right, while the sound volume fades in and then out over totalDuration. At the end
 * it fades the screen out and sets IsDone when that fade completes. OnDisable stops the coroutine
 * and turns the camera's drawing and audio back on, which also lets GUIWorldHub show again.
 */
using UnityEngine;
using System;
using System.Collections;

public class LauncherScene : MonoBehaviour
{
	public Bundle[]		bundles;
	public ModelRenderer model;
	public SoundEffect	soundEffect;
	public Sound[]		introSounds;
	public float		introSoundDelay;
	public Sound[]		frontFootstepSounds;
	public Sound[]		backFootstepSounds;
	public Transform	animatedNode;
	public float		modelAnimSpeed = 0.6f;
	public float		animatedNodeMoveSpeed = 10.0f;
	public float		logoNodeDisableTime = 0.5f;
	public float		soundFadeDuration = 0.5f;
	public float		totalDuration = 2.0f;
	private float		m_timer = 0.0f;
	private bool		m_isDone;

	public bool IsDone
	{
		get
		{
			return m_isDone;
		}
	}

	#region Event Handlers

	private void OnFootstepped(FootstepType footstepType)
	{
		// Footsteps stay silent when sound effects are off. Each footstep plays a random clip, so
		// the array for any footstep type that fires must not be empty.
		if(!SoundManager.Instance.SFXEnabled)
		   return;
		switch (footstepType)
		{
		case FootstepType.Front:
			model.GetComponent<AudioSource>().PlayOneShot(frontFootstepSounds[UnityEngine.Random.Range(0, frontFootstepSounds.Length)].clip);
			break;
		case FootstepType.Back:
			model.GetComponent<AudioSource>().PlayOneShot(backFootstepSounds[UnityEngine.Random.Range(0, backFootstepSounds.Length)].clip);
			break;
		}
	}

	private void PlayIntroSound()
	{
		soundEffect.PlayRandomSound(introSounds);
	}

	#endregion

	private void OnEnable()
	{
		StartCoroutine(Run());
	}

	private void OnDisable()
	{
		StopAllCoroutines();
		MainCamera.Instance.IsDrawingEnabled = true;
		MainCamera.Instance.IsAudioListenerEnabled = true;
	}

	private IEnumerator Run()
	{
		// Waits one frame before touching MainCamera and the model.
		yield return 0;

		MainCamera.Instance.IsDrawingEnabled = false;
		MainCamera.Instance.IsAudioListenerEnabled = false;
		model.Mesh.AnimEventHandler.Footstepped += OnFootstepped;
		model.SetFloat("speed", modelAnimSpeed);
		animatedNode.localPosition = Vector3.zero;

		if (SoundManager.Instance.SFXEnabled)
		{
			// The intro sound is called by method name after introSoundDelay seconds.
			Invoke("PlayIntroSound", introSoundDelay);
		}

		while(m_timer < totalDuration)
		{
			// With a fade of 0.5 and a total of 2.0, the volume is 0.5 at t=0.25, stays at 1 at
			// t=1.0, and falls to 0.5 at t=1.75.
			if(m_timer < soundFadeDuration)
			{
				// Fade in sound
				soundEffect.AudioSource.volume = m_timer / soundFadeDuration;
			}
			else
			{
				// Fade out sound
				soundEffect.AudioSource.volume = Mathf.Min(1.0f, (totalDuration - m_timer) / soundFadeDuration);
			}

			// Move car
			animatedNode.localPosition += Vector3.right * animatedNodeMoveSpeed * Time.deltaTime;

			// Decrement timer
			m_timer += Time.deltaTime;
			yield return 0;
		}

		// IsDone becomes true only when the screen fade-out finishes, not when the loop ends.
		Singleton<ScreenTransitionManager>.Instance.FadeOut(delegate
		{
			m_isDone = true;
		});
		animatedNode.gameObject.SetActive(false);
	}
}
