/*
 * A timed booster that takes a magnet backpack from the pool at the player's position when enabled
 * and returns it on destroy.
 */
using UnityEngine;

public class Item_CoinMagnet : Item_Booster
{
	public override bool CanUse
	{
		get
		{
			// Usable only before the run has covered any distance.
			return base.CanUse && !(Mission.Instance.CurrentDistance > 0);
		}
	}

	[Header("Coin Magnet")]
	public float duration = 30.0f;
	public MagnetBackpack magnetBackpackPrefab;

	float m_timer = 0.0f;
	public override float CurrentProgress
	{
		get
		{
			// Remaining time over duration, e.g. 15 s left of 30 gives 0.5. At 0 the base
			// LateUpdate destroys the item.
			return m_timer / duration;
		}
	}

	MagnetBackpack m_magnetBackpackInstance;

	protected override void Awake()
	{
		base.Awake();

		m_timer = duration;
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		Vector3 position = Player.Instance ? Player.Instance.transform.position : Vector3.zero;
		m_magnetBackpackInstance = Pool.Spawn<MagnetBackpack>(magnetBackpackPrefab, position, Quaternion.identity);
	}

	protected void Update()
	{
		m_timer = Mathf.Max(0.0f, m_timer - Time.deltaTime);
	}

	protected override void OnDestroy()
	{
		if (m_magnetBackpackInstance)
		{
			Pool.Despawn<MagnetBackpack>(m_magnetBackpackInstance);
			m_magnetBackpackInstance = null;
		}

		base.OnDestroy();
	}
}
