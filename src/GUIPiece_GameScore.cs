/*
 * Drives the in-game score display. It shows the running score in the label that matches the
 * mission's units. It queues stunt popups in a fixed-size pool and plays them one at a time. It
 * also runs the combo meter, with its scrolling fill, a max-combo pulse and a break animation.
 * AddStuntPoints spawns a popup and updates the combo; only the first popup in the pool animates
 * its points, and when it finishes, OnFinishedAnimatingStunt despawns it, moves the rest up and
 * starts the next. BreakCombo shows broken glass, and FinishBreakCombo hides the meter after
 * comboBreakDuration unless a new combo arrives first.
 */
using UnityEngine;

public class GUIPiece_GameScore : GUIPiece
{
	[Header("Points")]
	public GUITransition pointsTransition;
	public UILabel pointsLabel;
	public Color pointsLabelHighlightColour = Color.white;
	public GUIGameScoreStunt stuntPrefab;
	public Transform stuntNode;

	[Header("Combo")]
	public GUITransition comboTransition;
	public UILabel comboLabel;
	public UILabel comboMaxLabel;
	public Renderer[] comboFillRenderers;
	public Vector2Range comboFillScrollSpeed;
	public GameObject comboGlassObject;
	public GameObject comboGlassBrokenObject;
	public Sound breakComboSound;

	[Header("Distance")]
	public GUITransition distanceTransition;
	public UILabel distanceLabel;

	[Header("Time")]
	public GUITransition timeTransition;
	public UILabel timeLabel;

	public int stuntSpacing = 130;
	public int maxActiveStunts = 10;
	public int minCombo = 2;
	public float comboBreakDuration = 1f;
	public float comboBreakRotationAmount = 15f;

	// Statics
	private static bool s_suppressStyleText;
	
	// Private
	private Color m_scoreTextStartColor;
	private Vector3 m_styleScoreStartPosition;
	private PoolList<GUIGameScoreStunt> m_stuntPool;
	private bool m_maxComboShown;
	private Vector2 m_currentComboFillScrollSpeed;
	private GoTween m_comboBreakTween;
	private Material m_currentFillMaterial;

	/// <summary>
	/// Static, so setting it affects every instance; while true, stunt popups are skipped and
	/// cleared.
	/// </summary>
	public static bool SuppressStyleText
	{
		get { return s_suppressStyleText; }
		set { s_suppressStyleText = value; }
	}
	
	public void SetScore(int score, bool highlight=false)
	{
		switch(Mission.Instance.Units)
		{
		case LeaderboardUnits.Point:
			// Integer division rounds down to a multiple of ten, e.g. 1234 shows as 1230.
			pointsLabel.text = ((score / 10) * 10).ToString("N0");
			break;

		case LeaderboardUnits.Metre:
			distanceLabel.text = score.ToString("N0");
			break;

		case LeaderboardUnits.Second:
			// Integer division drops the remainder, e.g. 65432 shows as 65.
			timeLabel.text = (score / 1000).ToString("N0");
			break;
		}
		
		if(highlight)
			HighlightScore();
	}

	public void AddStuntPoints(int points, int combo, string stuntName, bool ignited, GUIGameScoreStunt.PointsAddedCallbackDelgate pointsAddedCallback)
	{
		// A combo below 1 is treated as 1.
		combo = Mathf.Max(1, combo);
		// When no popup can be shown, the points still go straight to the callback so they are not
		// lost; the combo meter is not updated on this path.
		if(s_suppressStyleText || !IsShowing || GUIScreen.Get<GUIScreen_GamePause>().IsOpen || m_stuntPool.IsFull)
		{
			pointsAddedCallback(points, combo);
			return;
		}

		GUIGameScoreStunt stunt = m_stuntPool.Spawn();
		stunt.Setup(points, combo, stuntName, ignited, pointsAddedCallback);

		// Later popups stack below the first, one spacing per place, e.g. the third with spacing
		// 130 sits at y -260, and wait; the head popup is flagged ShortAndSweet because others are
		// queued behind it.
		if(m_stuntPool.Count > 1)
		{
			stunt.transform.localPosition = new Vector3(0f, (m_stuntPool.Count - 1) * -stuntSpacing);
			m_stuntPool[0].ShortAndSweet = true;
		}
		else
		{
			stunt.transform.localPosition = Vector3.zero;
			// Only the head popup animates its points; the rest are started from
			// OnFinishedAnimatingStunt.
			AnimateNextStuntAddPoints();
		}

		UpdateCombo(combo);
	}

	public void BreakCombo()
	{
		// The sound plays only if the meter was visible.
		if(comboTransition.IsShowing)
			SoundManager.Instance.PlaySound(breakComboSound, SoundGroup.UI);

		ClearAllStunts();

		comboGlassObject.SetActive(false);
		comboGlassBrokenObject.SetActive(true);
		comboMaxLabel.gameObject.SetActive(false);

		// Drop any earlier break tween and reset rotation so a repeated break starts its punch
		// from zero.
		if(m_comboBreakTween != null)
			Go.removeTween(m_comboBreakTween);

		comboTransition.transform.localRotation = Quaternion.identity;
		m_comboBreakTween = Go.to(comboTransition.transform, comboBreakDuration, new GoTweenConfig()
			.localRotation(new Vector3(0f, 0f, comboBreakRotationAmount), false)
			.setEaseType(GoEaseType.Punch)
			);

		// Cancelling first restarts the countdown on repeated breaks; UpdateCombo also cancels it
		// so a new combo keeps the meter up.
		CancelInvoke("FinishBreakCombo");
		Invoke("FinishBreakCombo", comboBreakDuration);
	}

	private void FinishBreakCombo()
	{
		// -1 turns off every fill renderer.
		SetComboFill(-1);
		comboTransition.Hide();
		m_maxComboShown = false;
	}
	
	private void ClearAllStunts()
	{
		if(m_stuntPool.Count == 0)
			return;
		
		m_stuntPool.DespawnAll();
	}

	/// <summary>
	/// Reached through the FinishedAnimating event hooked in InitStunt.
	/// </summary>
	private void OnFinishedAnimatingStunt(GUIGameScoreStunt stunt)
	{
		m_stuntPool.Despawn(stunt);
		
		// Bump the rest of the stunts up
		var count = m_stuntPool.Count;
		// Each remaining popup moves up one spacing to fill the gap.
		for(int i=0; i < count; i++)
		{
			m_stuntPool[i].AnimateMoveUp(stuntSpacing);
		}
		
		// Tell next stunt to add points (if any)
		
		if(m_stuntPool.Count > 0)
		{
			// The new head is shortened only if more popups wait behind it.
			if(m_stuntPool.Count > 1)
				m_stuntPool[0].ShortAndSweet = true;
			AnimateNextStuntAddPoints();
		}
	}
	
	private void AnimateNextStuntAddPoints()
	{
		var stunt = m_stuntPool[0];
		stunt.AnimateAddPoints();
	}
	
	/// <summary>
	/// Below minCombo the meter is hidden; otherwise the label, fill level and max-combo marker
	/// follow the combo.
	/// </summary>
	private void UpdateCombo(int combo)
	{
		if(combo >= minCombo)
		{
			comboLabel.text = combo.ToString();
			// Fill index counts from minCombo, e.g. with minCombo 2 a combo of 5 picks index 3.
			SetComboFill(combo - minCombo);
			
			if(combo == StuntManager.Instance.MaxCombo)
			{
				// The flag keeps the pulse from restarting on every stunt while the combo stays at
				// maximum.
				if(!m_maxComboShown)
				{
					m_maxComboShown = true;
					
					Go.killAllTweensWithTarget(comboMaxLabel);
					comboMaxLabel.alpha = 1f;
					// Alpha ping-pongs between 1 and 0.35 every half second with no end (-1
					// iterations) until it is killed.
					Go.to(comboMaxLabel, 0.5f, new GoTweenConfig()
						.floatProp("alpha", 0.35f, false)
						.setEaseType(GoEaseType.SineInOut)
						.setIterations(-1, GoLoopType.PingPong)
						);
					
					comboMaxLabel.gameObject.SetActive(true);
				}
			}
			else
			{
				m_maxComboShown = false;
				comboMaxLabel.gameObject.SetActive(false);
			}

			comboGlassObject.SetActive(true);
			comboGlassBrokenObject.SetActive(false);
			CancelInvoke("FinishBreakCombo");

			comboTransition.transform.localRotation = Quaternion.identity;
			comboTransition.Show();
		}
		else
		{
			SetComboFill(-1);
			comboTransition.Hide();
			m_maxComboShown = false;
		}
	}
	
	private void SetComboFill(int index)
	{
		// Index is capped at the last renderer; -1 matches none, so all of them are disabled.
		index = Mathf.Min(index, comboFillRenderers.Length - 1);
		for(int i=0; i < comboFillRenderers.Length; i++)
			comboFillRenderers[i].enabled = (i == index);
		
		// Speed is picked by the index's fraction of the range, e.g. index 2 of 4 renderers gives
		// 2/3.
		m_currentComboFillScrollSpeed = comboFillScrollSpeed.GetValue((float)index / (comboFillRenderers.Length -  1));
		
		// Renderer.material gives that renderer its own material instance, so scrolling changes
		// only it; with -1 the previous material is kept.
		if(index >= 0)
			m_currentFillMaterial = comboFillRenderers[index].material;
	}
	
	private void HighlightScore()
	{
		// Earlier tweens are killed and the scale is reset so a repeated highlight restarts
		// cleanly; the colour fades back to the Start colour after one second while the scale
		// punches.
		pointsLabel.color = pointsLabelHighlightColour;
		pointsLabel.transform.localScale = Vector3.one;
		
		Go.killAllTweensWithTarget(pointsLabel);
		Go.killAllTweensWithTarget(pointsLabel.transform);
		
		Go.to(pointsLabel, 0.5f, new GoTweenConfig()
			.colorProp("color", m_scoreTextStartColor, false)
			.setEaseType(GoEaseType.QuintOut)
			.setDelay(1f)
			);
		
		Go.to(pointsLabel.transform, 0.5f, new GoTweenConfig()
			      .setEaseType(GoEaseType.Punch)
			      .scale(1.5f, false)
			      );
	}
	
	protected override void OnShowing()
	{
		base.OnShowing();

		// Only the label for the mission's units is shown.
		switch(Mission.Instance.Units)
		{
		case LeaderboardUnits.Point:
			pointsTransition.Show();
			break;
			
		case LeaderboardUnits.Metre:
			distanceTransition.Show();
			break;

		case LeaderboardUnits.Second:
			timeTransition.Show();
			break;
		}

		// Sync the meter with the combo already running.
		UpdateCombo(StuntManager.Instance.Combo);
	}
	
	protected override void OnHiding()
	{
		base.OnHiding();
		
		ClearAllStunts();

		Go.killAllTweensWithTarget(comboMaxLabel);

		// Resetting rotation stops a half-played break punch from leaving the meter tilted.
		if(m_comboBreakTween != null)
		{
			Go.removeTween(m_comboBreakTween);
			m_comboBreakTween = null;
			comboTransition.transform.localRotation = Quaternion.identity;
		}
	}

	/// <summary>
	/// Wraps each component into 0 to 1 so the offset stays small as scrolling builds up, e.g.
	/// -0.25 becomes 0.75 and 1.5 becomes 0.5; exactly 1 is left as is.
	/// </summary>
	private void NormaliseUV(ref Vector2 offset)
	{
		while(offset.x < 0f)
			offset.x += 1f;
		while(offset.y < 0f)
			offset.y += 1f;
		while(offset.x > 1f)
			offset.x -= 1f;
		while(offset.y > 1f)
			offset.y -= 1f;
	}

	private void UpdateComboFillMaterial()
	{
		// The offset grows by speed times frame time, so scrolling runs at a fixed rate per
		// second.
		var offset = m_currentFillMaterial.mainTextureOffset + (m_currentComboFillScrollSpeed * Time.deltaTime);
		NormaliseUV(ref offset);
	    m_currentFillMaterial.mainTextureOffset = offset;
	}

	/// <summary>
	/// Passed to the pool in Awake; it hooks each stunt's FinishedAnimating so the queue advances.
	/// </summary>
	private void InitStunt(GUIGameScoreStunt stunt)
	{
		stunt.FinishedAnimating += OnFinishedAnimatingStunt;
	}

	protected override void Awake()
	{
		base.Awake();

		// Capacity maxActiveStunts is what IsFull checks in AddStuntPoints.
		m_stuntPool = new PoolList<GUIGameScoreStunt>
		(
			stuntPrefab,
			stuntNode,
			maxActiveStunts,
			InitStunt
		);
	}
	
	protected override void Start()
	{
		base.Start();
		
		// Captured before any highlight so HighlightScore fades back to the label's starting
		// colour.
		m_scoreTextStartColor = pointsLabel.color;
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();

		// Popups are cleared every frame while text is suppressed or the game is paused.
		if(s_suppressStyleText || GUIScreen.Get<GUIScreen_GamePause>().IsOpen)
			ClearAllStunts();

		// Scroll only while the meter is shown, the glass is intact and a fill material has been
		// chosen.
		if(comboTransition.IsShowing && !comboGlassBrokenObject.activeSelf && m_currentFillMaterial)
			UpdateComboFillMaterial();
	}
}
