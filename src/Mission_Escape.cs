using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Escape: the endless run from the location's threat, which spawns threatStartDistance from the
/// start. Every metre run scores pointsPerMetre, stunts score on top, and the run ends when the
/// threat takes the player, unless a second-chance item revives them.
/// </summary>
public class Mission_Escape : Mission_Singleplayer
{
	public float threatStartDistance = -100;
	public int pointsPerMetre = 10;
	// How many open challenges are offered at a time.
	public int challengeCount = 3;

	float m_lastDistance;
	List<Challenge> m_challengeInstances = new List<Challenge>();

	public override bool ShowDistanceSigns { get { return true; } }
	public override bool ShowBestDistanceSign { get { return true; } }
	public override bool AllowStuntPoints { get { return true; } }
	public override bool AllowSecondChanceItem { get { return true; } }
	public override bool AllowItemChallenges { get { return true; } }

	/// <summary>
	/// The first challengeCount challenges of this mission, in list order, that are not complete
	/// and whose basic requirements are met.
	/// </summary>
	public override List<Challenge> GenerateChallengeList()
	{
		List<Challenge> list = new List<Challenge>();
		foreach (Challenge challenge in challenges)
		{
			if (list.Count >= challengeCount)
				break;
			if (!challenge.IsComplete && challenge.HasBasicRequirements)
				list.Add(challenge);
		}
		return list;
	}

	// The copies made at the start, which count during the run
	public override List<Challenge> LiveChallenges { get { return new List<Challenge>(m_challengeInstances); } }

	protected override void OnStartMission()
	{
		base.OnStartMission();
		m_lastDistance = 0;
		// The challenges on offer count during the run, from their saved progress.
		foreach (Challenge challenge in GenerateChallengeList())
			m_challengeInstances.Add(InstantiateChallenge(challenge, true));
	}

	protected override void OnStopMission(StopMissionResult result)
	{
		m_challengeInstances.ForEach(DestroyChallenge);
		m_challengeInstances.Clear();
		base.OnStopMission(result);
	}

	protected override void OnUpdateMission()
	{
		// Only the distance gained since the last frame scores; fractions carry over.
		float distance = CurrentDistance - m_lastDistance;
		m_lastDistance = CurrentDistance;
		AddScoreFloat(distance * pointsPerMetre);
	}

	protected override void InvokeSpawnPlayer()
	{
		base.InvokeSpawnPlayer();
		Location.Instance.SpawnThreat(StartPos.x + threatStartDistance);
	}
}
