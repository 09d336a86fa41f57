/*
 * When created, mounts the player on a prefab loaded by name, keeping its z angle within limits
 * and raising forward speed to minSpeed. Progress follows the mounted player's time-to-live ratio
 * while it is still the active player, so the booster ends when that player expires or is
 * replaced.
 */
using UnityEngine;
using Prime31;

public class Item_InstantMount : Item_Booster
{
	[Header("Instant Mount")]
	public string playerReferenceName;
	public bool startIgnited;

	Player m_player;
	public float minSpeed = 10.0f;
	public float minPitch = -60.0f;
	public float maxPitch = 60.0f;

	public override float CurrentProgress
	{
		get
		{
			return ((m_player) && m_player == Player.Instance) ? m_player.TimeToLiveRatio : 0.0f;
		}
	}

	protected override void Awake()
	{
		base.Awake();

		Player player = Player.Instance;
		Vector3 euler = player.transform.eulerAngles;
		// Angles above 180 stand for negative ones, so with minPitch -60 an angle of 250 is raised
		// to 300.
		if (euler.z > 180.0f)
		{
			euler.z = Mathf.Max(euler.z, 360.0f + minPitch);
		}
		else
		{
			euler.z = Mathf.Min(euler.z, maxPitch);
		}
		euler.x = 0.0f;
		euler.y = 0.0f;
		Quaternion rotation = Quaternion.Euler(euler);
		Vector3 velocity = Vector3.zero;
		if (minSpeed > 0.0f)
		{
			Vector3 direction = rotation * Vector3.right;
			float velocityDotDirection = Vector3.Dot(direction, player.Actor.Velocity);
			if (velocityDotDirection < minSpeed)
			{
				// Only the shortfall along the facing direction is added, e.g. a speed of 4 with
				// minSpeed 10 gives 6.
				velocity.x = minSpeed - velocityDotDirection;
			}
		}

		PlayerReference playerReference = AssetManager.LoadAsset<PlayerReference>("Players/" + playerReferenceName, true);
		m_player = player.Mount(playerReference.playerPrefab, player.transform.position, rotation, startIgnited, velocity, null, true);
		AssetManager.UnloadAsset(playerReference);
	}
}
