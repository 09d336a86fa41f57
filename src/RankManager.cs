/*
 * Derives the player's rank from the total stars counted by ChallengeManager, then reapplies key
 * rewards and raises OnLoaded. Ranks are 1-based, so rank n reads rankDescriptors[n-1]. Load walks
 * the descriptors, paying each rank's starsToComplete out of the total; whatever is left becomes
 * StarsForCurrentRank.
 */
using System;
using UnityEngine;

public class RankManager : Singleton<RankManager>
{
	[Serializable]
	public class RankDescriptor
	{
		public string name;
		public int starsToComplete = 3;
		public Sound rankUpSound;
		public Reward[] rewards;
	}


	#region Serialized Data
	public RankDescriptor[] rankDescriptors;
	#endregion

	public static Action OnLoaded;

	private int m_currentRank;
	private int m_starsForCurrentRank;

	#region Public Properties
	public int CurrentRank { get { return m_currentRank; } }
	public int StarsForCurrentRank
	{
		get { return m_starsForCurrentRank; }
		set { m_starsForCurrentRank = value; }
	}
	public RankDescriptor CurrentRankDescriptor { get { return rankDescriptors[m_currentRank-1]; } }
	#endregion

	#region Public Methods
	public RankDescriptor GetRankDescriptor(int rank)
	{
		if(rank > 0 && rank <= rankDescriptors.Length)
		{
			return rankDescriptors[rank-1];
		}

		return null;
	}

	public Reward[] GetRewardsForRank(int rank)
	{
		RankDescriptor desc = GetRankDescriptor(rank);
		if(desc != null)
			return desc.rewards;
		else
			return null;
	}
		
	public void Load()
	{
		// Recalculate current rank from total stars.
		m_currentRank = 1;
		ChallengeManager.Instance.CountStars();
		m_starsForCurrentRank = ChallengeManager.Instance.TotalCurrentStars;

		// The loop stops at the last descriptor, so the final rank is never completed and extra
		// stars pile up there. For example, with costs 3 and 3 and 7 stars, rank 1 leaves 4 and
		// rank 2 leaves 1.
		while(m_currentRank < rankDescriptors.Length)
		{
			RankDescriptor desc = rankDescriptors[m_currentRank-1];
			if(m_starsForCurrentRank >= desc.starsToComplete)
			{
				m_starsForCurrentRank -= desc.starsToComplete;
				++m_currentRank;
			}
			else
			{
				break;
			}
		}

		// Validate rewards.
		for(int i = 0; i < m_currentRank; ++i)
		{
			RankDescriptor desc = rankDescriptors[i];

			foreach(Reward reward in desc.rewards)
			{
				Reward_Key r = reward as Reward_Key;
				if(r)
					r.GiveToPlayer(string.Empty);
			}
		}

		if(OnLoaded != null)
			OnLoaded();
	}
	#endregion
}
