/*
 * Counter base class. Subclasses call IncrementCount, which completes the challenge once count is
 * reached and otherwise saves. The best count is saved under the object's name. In SingleRun mode
 * each load starts the run at zero; in MultipleRuns mode it resumes from the saved best.
 * IsComplete reads the saved value, not the current run.
 */
using System;
using UnityEngine;

public class Challenge_Count : Challenge
{
	public enum PersistentMode
	{
		SingleRun,
		MultipleRuns
	}

	[Serializable]
	public class CountRequirements
	{
		public PersistentMode persistentMode;

		public int count = 1;
	}

	public CountRequirements countRequirements;

	private int m_count;

	private int m_bestCount;

	public override string Description
	{
		get
		{
			return GUIUtils.GetTermTranslation(description, countRequirements.count);
		}
	}

	public int Count
	{
		get
		{
			return m_count;
		}
	}

	public override float CompletionRatio
	{
		get
		{
			// Example: 3 of 5 gives 0.6.
			return (float)m_count / (float)countRequirements.count;
		}
	}

	public override float BestCompletionRatio
	{
		get
		{
			return (float)m_bestCount / (float)countRequirements.count;
		}
	}

	public override bool IsComplete
	{
		get
		{
			// Reads save data, so completion survives ResetCount and new runs.
			return SaveGameManager.GetChallengeValue(base.name) >= countRequirements.count;
		}
	}

	protected override void OnComplete()
	{
		m_count = (m_bestCount = countRequirements.count);
	}

	protected override void OnLoad()
	{
		m_bestCount = SaveGameManager.GetChallengeValue(base.name);
		m_count = ((countRequirements.persistentMode == PersistentMode.MultipleRuns) ? m_bestCount : 0);
	}

	protected override void OnSave()
	{
		SaveGameManager.SetChallengeValue(base.name, m_bestCount);
	}

	protected void IncrementCount(int amount)
	{
		// Once count has been reached, further increments are ignored. A large amount can
		// overshoot: count 5, current 4, adding 3 gives 7 until OnComplete sets both values back
		// to 5.
		if (m_count >= countRequirements.count)
		{
			return;
		}
		m_count += amount;
		m_bestCount = Mathf.Max(m_count, m_bestCount);
		if (OnChallengeIncrement != null)
		{
			OnChallengeIncrement(this);
		}
		if (m_count >= countRequirements.count)
		{
			Complete();
		}
		else
		{
			Save();
		}
	}

	/// <summary>
	/// Clears only the current run; the best count and saved value are unchanged.
	/// </summary>
	protected void ResetCount()
	{
		m_count = 0;
	}
}
