using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base for rank rewards. Model and Bundles describe the reward for display.
/// </summary>
public abstract class Reward : MonoBehaviour
{
	public string iconName;

	public abstract GUIModel Model { get; }
	public abstract IList<Bundle> Bundles { get; }
	
	// the integration layer (iOS/Android) of our platform requires unique transaction ids, so when sending a post to award coins, or tokens or boosters, provide one
	public abstract void GiveToPlayer(string transactionId);
}
