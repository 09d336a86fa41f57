/*
 * Keeps a booster as a counted stock in the save data. Use checks CanUse, clones this GameObject
 * as the live effect, spends one unit and raises Used. The clone's Awake subscribes it to
 * Mission.Stopped so it is destroyed when the mission stops, and LateUpdate destroys it once its
 * progress reaches 0.
 */
using UnityEngine;
using System;

public class Item_Booster : Item
{
	public static Item_Booster Instance;

	[Header("Booster")]
	public string buttonTextureName;
	public int maxCount = 5;

	/// <summary>
	/// Called with the item Use or FreeUse was called on, not with the spawned clone.
	/// </summary>
	public static Action<Item_Booster> Used;

	public override bool Unlocked
	{
		get
		{
			return true;
		}
	}

	public int CurrentCount
	{
		get
		{
			return SaveGameManager.GetItem(name).Count;
		}
	}

	public virtual float CurrentProgress
	{
		get
		{
			return 0.0f;
		}
	}

	public virtual bool CanUse
	{
		get
		{
			return CurrentCount > 0;
		}
	}

	// Destroy powerup gameobject when mission stopped
	void OnMissionStopped()
	{
		Destroy(gameObject);
	}

	protected virtual void Awake()
	{
		Instance = this;
		Mission.Stopped += OnMissionStopped;
	}

	protected virtual void OnDestroy()
	{
		Mission.Stopped -= OnMissionStopped;
	}

	public void Use()
	{
		if(CanUse)
		{
			// The clone's Awake runs inside Instantiate, so a subclass applies its effect and
			// takes over Instance before the unit is spent.
			Instantiate(gameObject);
			SaveGameManager.ConsumeItem(name, 1);

            if (Used != null)
            {
                Used(this);
            }
        }
	}

	protected virtual void LateUpdate()
	{
		// With the base progress of 0, a plain booster is destroyed on its first LateUpdate.
		if(CurrentProgress == 0.0f)
		{
			Destroy(gameObject);
		}
	}

    /// <summary>
    /// Use item without consuming it
    /// </summary>
    public void FreeUse()
    {
        Instantiate(gameObject);

        if (Used != null)
        {
            Used(this);
        }
    }
}
