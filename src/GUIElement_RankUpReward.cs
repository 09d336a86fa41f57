/*
 * Presents a reward card that starts showing its back and flips to show its front. Setup fills the
 * labels, spawns the optional model with its effects off, and turns the pivot 180° with only the
 * back active. BeginAppear and BeginHover add the entrance effect and the idle hover. BeginFlip,
 * also called from the flip button, records a start time; Update then eases the pivot through a
 * further 180°, swapping containers at 90°. OnDisable returns the spawned effects to the pool and
 * destroys the model.
 */
using UnityEngine;

using System.Collections.Generic;

public class GUIElement_RankUpReward : GUIElement_Base
{
	public enum State
	{
		Back,
		FlipToFrontStart,
		FlipToFrontEnd,
		Front
	}

	public float flipDuration = 0.35f;

	public GameObject frontContainer;
	public GameObject backContainer;

	public UIWidget background;
	public UIWidget modelNode;

	public UILabel titleLabel;
	public UILabel subtitleLabel;

	public UIWidget appearEffectNode;
	public GameObject appearEffect;
	public GUITransition appearTransition;

	public GameObject flipEffectBackground;
	public UIWidget flipEffectBackgroundNode;
	public GameObject flipEffectForeground;
	public UIWidget flipEffectForegroundNode;

	public Transform flipPivot;

	public Hover hoverNode;

	public GUIButton flipButton;

	public bool IsFlipComplete
	{
		get
		{
			return m_state == State.Front;
		}
	}

	private State m_state;
	private List<GameObject> m_activeEffects = new List<GameObject>();
	private GUIModel m_modelInstance;

	private bool m_isFlipComplete;
	private float m_flipStartTime;

	public void Setup(string title, string subtitle, GUIModel modelPrefab)
	{
		titleLabel.text = title;

		if (!string.IsNullOrEmpty(subtitle))
		{
			subtitleLabel.text = subtitle;
			subtitleLabel.enabled = true;
		}
		else
		{
			subtitleLabel.enabled = false;
		}

		if (modelPrefab)
		{
			m_modelInstance = modelPrefab.Instantiate(modelNode, true);
			m_modelInstance.SetEffectsEnabled(false);
			m_modelInstance.SetLookAtEnabled(false);
		}

		if (hoverNode)
		{
			hoverNode.enabled = false;
			Go.killAllTweensWithTarget(hoverNode.transform);
		}

		// The card starts turned 180° about Y, which Update's angles build on.
		flipPivot.localRotation = Quaternion.Euler(new Vector3(0.0f, 180.0f));

		frontContainer.SetActive(false);
		backContainer.SetActive(true);
		m_state = State.Back;

		appearTransition.SnapHide();
	}

	public void BeginHover()
	{
		if (hoverNode)
		{
			hoverNode.enabled = true;
			Go.killAllTweensWithTarget(hoverNode.transform);
		}
	}

	public void BeginAppear()
	{
		if (appearEffect && appearEffectNode)
		{
			m_activeEffects.Add(GUIUtils.Instantiate(appearEffect, appearEffectNode, true));
		}

		appearTransition.Show();
	}

	public void BeginFlip()
	{
		// Only a card resting on its back starts a flip, so repeat clicks during or after a flip
		// do nothing.
		if (m_state == State.Back)
		{
			if (flipEffectBackground && flipEffectBackgroundNode)
			{
				m_activeEffects.Add(GUIUtils.Instantiate(flipEffectBackground, flipEffectBackgroundNode, false));
			}

			if (flipEffectForeground && flipEffectForegroundNode)
			{
				m_activeEffects.Add(GUIUtils.Instantiate(flipEffectForeground, flipEffectForegroundNode, true));
			}

			if (hoverNode)
			{
				hoverNode.enabled = false;
				Go.killAllTweensWithTarget(hoverNode.transform);
				// Stops the hover and tweens its node back to the origin over the same duration as
				// the flip.
				Go.to(hoverNode.transform, flipDuration,
					new GoTweenConfig().localPosition(Vector3.zero));
			}

			m_flipStartTime = Time.realtimeSinceStartup;

			m_state = State.FlipToFrontStart;
		}
	}

	/// <summary>
	/// Ease-in-out from a 0..1 ratio to degrees: quadratic ease-in for the first half, mirrored
	/// ease-out for the second. E.g. 0.25 gives 0.5²·0.5 = 0.125, so 22.5°; 0.5 gives 90°; 0.75
	/// gives 0.5+(1−0.5²)·0.5 = 0.875, so 157.5°; 1 gives 180°.
	/// </summary>
	private static float CalculateFlipAngle(float flipRatio)
	{
		if (flipRatio < 0.5f)
		{
			flipRatio *= 2.0f;
			flipRatio = flipRatio * flipRatio;
			flipRatio *= 0.5f;
		}
		else
		{
			flipRatio = 1.0f - (flipRatio - 0.5f) * 2.0f;
			flipRatio = flipRatio * flipRatio;
			flipRatio = 0.5f + (1.0f - flipRatio) * 0.5f;
		}

		return flipRatio * 180.0f;
	}

	private void Update()
	{
		if (m_state == State.Back || m_state == State.Front)
		{
			return;
		}

		// Uses unscaled real time, and clamping to 1 makes the angle reach exactly 180 so the
		// state can reach Front.
		float flipRatio = Mathf.Min(1.0f, (Time.realtimeSinceStartup - m_flipStartTime) / flipDuration);
		float flipAngle = CalculateFlipAngle(flipRatio);

		switch (m_state)
		{
			case State.FlipToFrontStart:
			{
				// At the midpoint the pivot is at 270°, edge-on, when the front content replaces
				// the back.
				if (flipAngle >= 90.0f)
				{
					m_state = State.FlipToFrontEnd;
					frontContainer.SetActive(true);
					backContainer.SetActive(false);

					if (m_modelInstance)
					{
						// The model is turned to face forward, and its effects, disabled in Setup,
						// come on once the front is active.
						m_modelInstance.transform.localRotation = Quaternion.identity;
						m_modelInstance.SetEffectsEnabled(true);
					}

					flipPivot.localRotation = Quaternion.Euler(0.0f, 180.0f + flipAngle, 0.0f);
				}
				else
				{
					flipPivot.localRotation = Quaternion.Euler(0.0f, 180.0f + flipAngle, 0.0f);
				}
			}
			break;
			case State.FlipToFrontEnd:
			{
				// At 180° the pivot would sit at 360°, so it snaps to identity and the card rests
				// as Front.
				if (flipAngle >= 180.0f)
				{
					m_state = State.Front;
					flipPivot.localRotation = Quaternion.identity;
				}
				else
				{
					flipPivot.localRotation = Quaternion.Euler(0.0f, 180.0f + flipAngle, 0.0f);
				}
			}
			break;
		}
	}

	private void OnFlipButtonClicked(GUIButton button)
	{
		BeginFlip();
	}

	private void Awake()
	{
		flipButton.Clicked += OnFlipButtonClicked;
	}

	private void OnDisable()
	{
		// Effects go back to the pool, while the model instance is destroyed outright.
		m_activeEffects.ForEach((GameObject e) => { Pool.Despawn(e); });
		m_activeEffects.Clear();

		if (m_modelInstance)
		{
			Destroy(m_modelInstance.gameObject);
			m_modelInstance = null;
		}
	}
}
