/*
 * A starting mount that is both a Reward and an objective: it unlocks when the mission's current
 * plus pending stars reach requiredStars, and granting it selects it as the mission's starting
 * mount. Its objective fields are fixed (no score, no stars, no description), and it is its own
 * reward.
 */
using System.Collections.Generic;
using UnityEngine;

public class MissionStartingMount : Reward, IObjective
{
    public string itemSetName;
    public Mission mission;
    public string displayName;
    public string selectTitle;
    public Sound selectSound;
    public int requiredStars;
    public string startingMountName;
    public GUIModel model;
    public Bundle[] bundles;
    public Model signModel;
    public int signMapOffset;
    public Bundle[] signBundles;

    public override GUIModel Model
    {
        get { return model; }
    }

    public override IList<Bundle> Bundles
    {
        get { return bundles; }
    }

    public string IconName
    {
        get { return mission.iconName; }
    }

    public string Description
    {
        get { return string.Empty; }
    }

    public int Score
    {
        get { return 0; }
    }

    public LeaderboardUnits ScoreUnits
    {
        get { return LeaderboardUnits.Point; }
    }

    public int RewardStars
    {
        get { return 0; }
    }

    public Reward Reward
    {
        get { return this; }
    }

    public bool IsComplete
    {
        // Pending stars count too, so requiredStars 10 with 7 current and 3 pending gives 10 >=
        // 10, complete.
        get { return mission.CurrentStars + mission.PendingStars >= requiredStars; }
    }

    public bool IsFinalised
    {
        get
        {
            // A mount needing no stars always counts as finalised; the setter still writes the
            // flag.
            return requiredStars == 0 ? true : SaveGameManager.GetStartingMountIsFinalised(mission.name, name);
        }
        set { SaveGameManager.SetStartingMountIsFinalised(mission.name, name, value); }
    }

    public string UniqueId
    {
        get { return mission.name + "-" + name; }
    }

    public string SelectionIconName
    {
        get
        {
            // When an item set is named and found, its equipped item's icon wins, then its default
            // item's; otherwise the iconName field is used.
            if(!string.IsNullOrEmpty(itemSetName))
            {
                var itemSet = ItemManager.Instance.GetItemSet(itemSetName, "IOS");
                if(itemSet != null)
                {
                    return itemSet.EquippedItem == null ?
                        itemSet.DefaultItem.iconName : itemSet.EquippedItem.iconName;
                }
            }
            return iconName;
        }
    }

    public override void GiveToPlayer(string transactionId)
    {
        // The transaction id is not used; granting only selects this mount on its mission.
        mission.SelectStartingMount(this);
    }
}
