/*
 * Holds the saved state for challenge progress, item flags, owned devices, friends and local
 * top-ten leaderboards, each as an ISaveGameElement with Copy, Merge and Hashtable conversion.
 * Merge folds another record into this one and returns true only when a field changed. Most merges
 * keep whichever side is further along, such as higher counts or flags that have been set.
 * ToHashtable and FromHashtable map fields to fixed string keys. SaveGameLeaderboard owns a list
 * of SaveGameLeaderboardEntry, sorts it by score and trims it to MaxEntries after adds and merges,
 * and stores the entries as nested Hashtables in an ArrayList.
 */
using System;
using System.Collections.Generic;
using System.Collections;

///////////////////////////////////////////////////////////////////////////////
// Challenges
///////////////////////////////////////////////////////////////////////////////

/// <summary>
/// Represents the saved data related to a single <see cref="Challenge"/>.
/// </summary>
public class SaveGameChallenge : ISaveGameElement<SaveGameChallenge>
{
    /// <summary>
    /// Merge only ever raises this value and never lowers it, so a larger incoming value replaces
    /// it.
    /// </summary>
    public int value = 0;            // the progress the player made to complete the challenge
    /// <summary>
    /// Once true, Merge keeps it true, so a reward claimed on either copy stays claimed after
    /// merging.
    /// </summary>
    public bool isFinalised = false; // has the player been given the rewards?
    public bool isNew = true;        // enables you to see the new and unseen challenges easilly in the UI

    public SaveGameChallenge()
    {

    }

    /// <summary>
    /// Returns a separate instance with the same three fields, so changes to the copy don't reach
    /// this record.
    /// </summary>
    public SaveGameChallenge Copy()
    {
        return new SaveGameChallenge()
        {
            value = this.value,
            isNew = this.isNew,
            isFinalised = this.isFinalised,
        };
    }

    /// <summary>
    /// Folds other into this record and returns true if any field changed. For example, this {value
    /// 3, new} merged with {value 5, not new, finalised} becomes {5, not new, finalised} and
    /// returns true, while merging the same other again returns false.
    /// </summary>
    public bool Merge(SaveGameChallenge other)
    {
        bool changed = false;

        // The rule is to always take the highest value, since if the user had that amount once, he can have it again locally.
        if (other.value > this.value)
        {
            this.value = other.value;
            changed = true;
        }

        // We also take the non-new state, to avoid ruining the new counter.
        if (!other.isNew && this.isNew)
        {
            this.isNew = false;
            changed = true;
        }

        // if it's finalized already, cannot be finalized and claimed over and over.
        if (other.isFinalised && !this.isFinalised)
        {
            this.isFinalised = true;
            changed = true;
        }

        return changed;
    }

    #region ISavable

    //////////////////////////////////////////////////////////////////////////
    // ISavable implementation
    //////////////////////////////////////////////////////////////////////////

    public Hashtable ToHashtable()
    {
        Hashtable data = new Hashtable();
        data["value"] = this.value;
        data["is_new"] = this.isNew;
        data["is_finalised"] = this.isFinalised;
        return data;
    }

    public void FromHashtable(Hashtable data)
    {
        // All three keys must be present, and value must be boxed as a double, because unboxing to
        // double and then narrowing to int fails for any other boxed type. Any fraction is cut
        // toward zero, so 4.9 becomes 4.
        this.value = (int)(double)data["value"];
        this.isNew = (bool)data["is_new"];
        this.isFinalised = (bool)data["is_finalised"];
    }

    #endregion

    /// <summary>
    /// Gives for example "7 (new) *" for value 7 that is still new and finalised.
    /// </summary>
    public override string ToString()
    {
        String text = this.value.ToString();
        if (this.isNew)
            text += " (new)";
        if (this.isFinalised)
            text += " *";
        return text;
    }
}

///////////////////////////////////////////////////////////////////////////////
// Items
///////////////////////////////////////////////////////////////////////////////

/// <summary>
/// Represents the saved data related to a single <see cref="Item"/>.
/// </summary>
public class SaveGameItem : ISaveGameElement<SaveGameItem>
{
    public SaveGameItem()
    {
        // Flags start false and counters at zero, so an item with no saved data reads as unseen,
        // unused and uncounted.
        this.HasBeenViewed = false;
        this.ChallengesViewedCount = 0;
        this.HasBeenUsed = false;
        this.Count = 0;
    }

    /// <summary>
    /// Tells if the item has already been seen by the player.
    /// </summary>
    public bool HasBeenViewed { get; set; }

    /// <summary>
    /// The number of challenges referring to this item that have been observed by the player.
    /// </summary>
    public int ChallengesViewedCount { get; set; }

    /// <summary>
    /// Tracks the use of this item in the game.
    /// </summary>
    public bool HasBeenUsed { get; set; }

    /// <summary>
    /// The number of parts of this item recovered.
    /// </summary>
    public int Count { get; set; }

    public SaveGameItem Copy()
    {
        return new SaveGameItem()
        {
            HasBeenViewed = this.HasBeenViewed,
            ChallengesViewedCount = this.ChallengesViewedCount,
            HasBeenUsed = this.HasBeenUsed,
            Count = this.Count
        };
    }

    /// <summary>
    /// Ors the two flags and keeps the larger ChallengesViewedCount, leaving Count as it is.
    /// Returns true if any of those three merged fields changed.
    /// </summary>
    public bool Merge(SaveGameItem other)
    {
        bool changed = false;

        if (other.HasBeenUsed && !this.HasBeenUsed)
        {
            this.HasBeenUsed = true;
            changed = true;
        }

        if (other.HasBeenViewed && !this.HasBeenViewed)
        {
            this.HasBeenViewed = true;
            changed = true;
        }

        if (other.ChallengesViewedCount > this.ChallengesViewedCount)
        {
            this.ChallengesViewedCount = other.ChallengesViewedCount;
            changed = true;
        }

        return changed;
    }

    #region ISavable

    //////////////////////////////////////////////////////////////////////////
    // ISavable implementation
    //////////////////////////////////////////////////////////////////////////

    public Hashtable ToHashtable()
    {
        // Count is not serialized
        Hashtable data = new Hashtable();
        data["viewed"] = this.HasBeenViewed;
        data["chal"] = this.ChallengesViewedCount;
        data["used"] = this.HasBeenUsed;
        return data;
    }

    public void FromHashtable(Hashtable data)
    {
        // Count is not read here, so it keeps whatever value it held before this call.
        this.HasBeenViewed = HashtableUtils.GetBool(data, "viewed");
        this.ChallengesViewedCount = HashtableUtils.GetInt(data, "chal");
        this.HasBeenUsed = HashtableUtils.GetBool(data, "used");
    }

    #endregion

    /// <summary>
    /// Adds a part only for each value that is set. An item with Count 2, not viewed, 3 challenges
    /// seen and used gives "count: 2 [new] (3)  &lt;used&gt;", and an item with nothing set gives
    /// an empty string.
    /// </summary>
    public override string ToString()
    {
        String text = String.Empty;

        if (this.Count > 0)
            text += String.Format("count: {0} ", this.Count);
        if (!this.HasBeenViewed)
            text += "[new] ";
        if (this.ChallengesViewedCount > 0)
            text += String.Format("({0}) ", this.ChallengesViewedCount);
        if (this.HasBeenUsed)
            text += " <used>";
        return text;
    }
}

///////////////////////////////////////////////////////////////////////////////
// Devices
///////////////////////////////////////////////////////////////////////////////

/// <summary>
/// Represents the saved data related to a single player owned <see cref="Device"/>.
/// </summary>
public class SaveGameDevice : ISaveGameElement<SaveGameDevice>, IEquatable<SaveGameDevice>
{
    /// <summary>
    /// Together with instanceId this identifies a device for Equals; coins and tokens play no part
    /// in equality.
    /// </summary>
    public string id;
    public int instanceId;

    public int coins = 0;
    public int tokens = 0;

    public SaveGameDevice()
    {
    }

    public SaveGameDevice Copy()
    {
        return new SaveGameDevice()
        {
            id = this.id,
            instanceId = this.instanceId,
            coins = this.coins,
            tokens = this.tokens
        };
    }

    /// <summary>
    /// Changes nothing and reports no change, so merging two device records keeps this record's
    /// coins and tokens.
    /// </summary>
    public bool Merge(SaveGameDevice other)
    {
        return false;
    }

    #region ISavable

    //////////////////////////////////////////////////////////////////////////
    // ISavable implementation
    //////////////////////////////////////////////////////////////////////////

    public Hashtable ToHashtable()
    {
        Hashtable data = new Hashtable();
        data["id"] = this.id;
        data["instance_id"] = this.instanceId;
        data["coins"] = this.coins;
        data["tokens"] = this.tokens;
        return data;
    }

    public void FromHashtable(Hashtable data)
    {
        this.id = HashtableUtils.GetString(data, "id");
        this.instanceId = HashtableUtils.GetInt(data, "instance_id");
        this.coins = HashtableUtils.GetInt(data, "coins");
        this.tokens = HashtableUtils.GetInt(data, "tokens");
    }

    #endregion

    // equality
    public bool Equals(SaveGameDevice other)
    {
        // Two records match when both id and instanceId match, so the same id with instanceId 1
        // and 2 counts as two different devices.
        return this.id == other.id && this.instanceId == other.instanceId;
    }

    public override bool Equals(object other)
    {
        // Any other type of object falls back to reference equality from object.
        if (other is SaveGameDevice)
            return this.Equals((SaveGameDevice)other);
        else
            return base.Equals(other);
    }

    public override string ToString()
    {
        return this.id + "-" + this.instanceId + ": " + this.coins + " coins, " + this.tokens + " tokens";
    }
}

///////////////////////////////////////////////////////////////////////////////
// Facebook
///////////////////////////////////////////////////////////////////////////////

/// <summary>
/// Represents the saved data related to a single friend.
/// </summary>
public class SaveGameFriend : ISaveGameElement<SaveGameFriend>, IEquatable<SaveGameFriend>
{
    public string id;

    public SaveGameFriend()
    {

    }

    public SaveGameFriend Copy()
    {
        return new SaveGameFriend()
        {
            id = this.id
        };
    }

    /// <summary>
    /// Replaces this id with other's whenever they differ, so the incoming record wins. Returns
    /// true only in that case.
    /// </summary>
    public bool Merge(SaveGameFriend other)
    {
        bool changed = false;

        if (other.id != this.id)
        {
            this.id = other.id;
            changed = true;
        }

        return changed;
    }

    #region ISavable

    //////////////////////////////////////////////////////////////////////////
    // ISavable implementation
    //////////////////////////////////////////////////////////////////////////

    public Hashtable ToHashtable()
    {
        Hashtable data = new Hashtable();
        data["id"] = this.id;
        return data;
    }

    public void FromHashtable(Hashtable data)
    {
        this.id = HashtableUtils.GetString(data, "id");
    }

    #endregion

    // equality
    public bool Equals(SaveGameFriend other)
    {
        // Friends are equal by id alone.
        return this.id == other.id;
    }

    public override bool Equals(object other)
    {
        if (other is SaveGameFriend)
            return this.Equals((SaveGameFriend)other);
        else
            return base.Equals(other);
    }

    public override string ToString()
    {
        return this.id;
    }
}

///////////////////////////////////////////////////////////////////////////////
// Leaderboards
///////////////////////////////////////////////////////////////////////////////

// LEADERBOARDS
/// <summary>
/// Represents the saved data related to a <see cref="SaveGameLeaderboard"/> for a single <see cref="Mission"/>.
/// </summary>
public class SaveGameLeaderboard : ILeaderboard, ISaveGameElement<SaveGameLeaderboard>
{
    // HACK! Any entry with the ranking greater than or equal to this value will never be saved (this is the top-10 leaderboard)
    public const int MaxEntries = 10;

    /// <summary>
    /// Ordered by Score according to m_sorting once Sort has run; AddEntry and Merge both sort and
    /// then trim it to MaxEntries.
    /// </summary>
    List<SaveGameLeaderboardEntry> m_entries = new List<SaveGameLeaderboardEntry>();
    LeaderboardUnits m_units;
    LeaderboardSorting m_sorting;

    public SaveGameLeaderboard()
    {
    }

    public SaveGameLeaderboard(LeaderboardUnits units, LeaderboardSorting sorting)
    {
        m_units = units;
        m_sorting = sorting;
    }

    // ILeaderboard implementation ------------------------------------------ // 

    public LeaderboardScope Scope
    {
        // Always Local for this saved board.
        get { return LeaderboardScope.Local; }
    }

    public int EntryCount
    {
        get { return m_entries.Count; }
    }

    public LeaderboardUnits Units
    {
        get
        {
            return m_units;
        }

        set
        {
            m_units = value;
        }
    }

    public LeaderboardSorting Sorting
    {
        get
        {
            return m_sorting;
        }

        set
        {
            m_sorting = value;
        }
    }

    public ILeaderboardEntry GetEntry(int index)
    {
        // After sorting, index 0 holds the best entry; an index outside 0 to EntryCount-1 throws
        // from the list.
        return m_entries[index];
    }

    public void ForEach(Action<ILeaderboardEntry> action)
    {
        foreach (ILeaderboardEntry entry in m_entries)
            action(entry);
    }

    // ISaveGameElement implementation -------------------------------------- // 

    public SaveGameLeaderboard Copy()
    {
        SaveGameLeaderboard copy = new SaveGameLeaderboard();
        // Each entry is copied too, so setting IsSubmitted on an entry of the copy leaves the
        // original as it was.
        copy.m_entries.AddRange(m_entries.ConvertAll(e => e.Copy()));
        copy.m_units = this.m_units;
        copy.m_sorting = this.m_sorting;
        return copy;
    }

    /// <summary>
    /// Matches entries on PlayerName and Score together. A matched entry only gains IsSubmitted
    /// when other's has it, and an unmatched entry is copied in. Find also sees entries added
    /// earlier in the loop, so two equal entries in other produce just one entry here.
    /// </summary>
    public bool Merge(SaveGameLeaderboard other)
    {
        bool changed = false;
        {
            // sync existing records
            foreach (SaveGameLeaderboardEntry otherEntry in other.m_entries)
            {
                // check if the entry is contained in the local leaderboards (if yes, sync it)
                SaveGameLeaderboardEntry thisEntry = this.m_entries.Find((SaveGameLeaderboardEntry e) => { return e.PlayerName == otherEntry.PlayerName && e.Score == otherEntry.Score; });
                if (thisEntry != null)
                {
                    // check if needs updating
                    if (otherEntry.IsSubmitted && !thisEntry.IsSubmitted)
                    {
                        thisEntry.IsSubmitted = true;
                        changed = true;
                    }
                }
                else
                {
                    // check if not contained already - add it
                    m_entries.Add(otherEntry.Copy());
                    changed = true;
                }
            }
        }

        // cleanup
        Sort();
        // Trimming after sorting cuts the worst entries beyond MaxEntries. Its result counts as a
        // change even when no entry was added.
        if (Trim())
            changed = true;

        // Units and sorting are always taken from other, and this step alone doesn't set the
        // returned flag.
        m_units = other.m_units;
        m_sorting = other.m_sorting;

        return changed;
    }

    // ISavable implementation ---------------------------------------------- // 

    public Hashtable ToHashtable()
    {
        // Each entry becomes its own Hashtable inside an ArrayList; units and sorting are stored
        // as enum names.
        ArrayList entries = new ArrayList(m_entries.Count);
        foreach (SaveGameLeaderboardEntry entry in m_entries)
            entries.Add(entry.ToHashtable());

        Hashtable data = new Hashtable();
        data["entries"] = entries;
        data["units"] = m_units.ToString();
        data["sorting"] = m_sorting.ToString();
        return data;
    }

    public void FromHashtable(Hashtable data)
    {
        // Expects an ArrayList under "entries" whose items are all Hashtables, since the foreach
        // cast fails on anything else. Existing entries are cleared first, so loading replaces
        // them rather than adding to them. The loaded list is neither sorted nor trimmed here.
        ArrayList entries = (ArrayList)data["entries"];
        m_entries.Clear();
        foreach (Hashtable e in entries)
        {
            SaveGameLeaderboardEntry entry = new SaveGameLeaderboardEntry();
            entry.FromHashtable(e);
            m_entries.Add(entry);
        }

        m_units = HashtableUtils.GetEnum<LeaderboardUnits>(data, "units");
        m_sorting = HashtableUtils.GetEnum<LeaderboardSorting>(data, "sorting");
    }

    // Leaderboard specific methods ----------------------------------------- // 

    /// <summary>
    /// Sorts the entries, and prunes the list to only contains <see cref="MaxEntries"/>.
    /// </summary>
    public void SortAndTrim()
    {
        this.Sort();
        this.Trim();
    }

    public void AddEntry(SaveGameLeaderboardEntry entry)
    {
        // Adding an 11th entry to a full board sorts all 11 and drops the one left at index 10,
        // which may be the new entry itself.
        m_entries.Add(entry);
        SortAndTrim();
    }

    public void Sort()
    {
        m_entries.Sort((SaveGameLeaderboardEntry a, SaveGameLeaderboardEntry b) =>
        {
            // With Descending, scores 5, 9, 7 become 9, 7, 5; otherwise they become 5, 7, 9. Equal
            // scores keep no guaranteed order, since List.Sort is not stable.
            return ((m_sorting == LeaderboardSorting.Descending) ? b.Score.CompareTo(a.Score) : a.Score.CompareTo(b.Score));
        });
    }

    public bool Trim()
    {
        // Returns true only if entries were removed; with 13 entries it removes indices 10 to 12
        // and leaves 10.
        if (m_entries.Count > MaxEntries)
        {
            m_entries.RemoveRange(MaxEntries, m_entries.Count - MaxEntries);
            return true;
        }
        return false;
    }

    public SaveGameLeaderboardEntry GetHeightScore()
    {
        // Scans every entry for the largest Score whatever the sorting is, so it also works on an
        // unsorted list. Because of the <= test, a tie goes to the later entry. Returns null for
        // an empty board.
        SaveGameLeaderboardEntry heighest = null;
        if (m_entries.Count > 0)
        {
            heighest = m_entries[0];
            for (int i = 1; i < m_entries.Count; i++)
            {
                if (heighest.Score <= m_entries[i].Score)
                    heighest = m_entries[i];
            }
        }
        return heighest;
    }

    public override string ToString()
    {
        string result;

        System.Text.StringBuilder b = new System.Text.StringBuilder();
        b.Append("  ").Append("[Leaderboard] (").Append(m_units).Append(", ").Append(m_sorting).Append(")\n");
        // Each entry goes on its own indented line after its index, and an empty board gets a
        // single "<no entries>" line.
        if (m_entries.Count > 0)
        {
            for (int i = 0; i < m_entries.Count; i++)
            {
                SaveGameLeaderboardEntry entry = m_entries[i];
                b.Append("  ").Append("  ").Append(i).Append(": ").Append(entry.ToString()).Append("\n");
            }
        }
        else
        {
            b.Append("  ").Append("  ").Append("<no entries>\n");
        }

        result = b.ToString();

        return result;
    }
}

// LEADERBOARD ENTRIES (um guardar apenas os dados essenciais)
public class SaveGameLeaderboardEntry : ISaveGameElement<SaveGameLeaderboardEntry>, IComparable, ILeaderboardEntry
{
    string m_iconName;
    string m_playerName;
    int m_score;
    /// <summary>
    /// Changed only through IsSubmitted; SaveGameLeaderboard.Merge only ever turns it on.
    /// </summary>
    private bool m_isSubmitted;

    public SaveGameLeaderboardEntry()
    {
    }

    public SaveGameLeaderboardEntry(string iconName, string playerName, int score)
    {
        m_iconName = iconName;
        m_playerName = playerName;
        m_score = score;
        // New entries start out unsubmitted.
        m_isSubmitted = false;
    }

    public SaveGameLeaderboardEntry Copy()
    {
        return new SaveGameLeaderboardEntry()
        {
            m_iconName = this.m_iconName,
            m_playerName = this.m_playerName,
            m_score = this.m_score,
            m_isSubmitted = this.m_isSubmitted
        };
    }

    public bool Merge(SaveGameLeaderboardEntry other)
    {
        // Leaves this entry unchanged and reports no change; entries are merged in
        // SaveGameLeaderboard.Merge instead.
        return false;
    }

    // ISavable implementation ---------------------------------------------- // 

    public Hashtable ToHashtable()
    {
        Hashtable data = new Hashtable();
        data["icon_name"] = m_iconName;
        data["player_name"] = m_playerName;
        data["score"] = m_score;
        data["is_submitted"] = m_isSubmitted;
        return data;
    }

    public void FromHashtable(Hashtable data)
    {
        m_iconName = HashtableUtils.GetString(data, "icon_name");
        m_playerName = HashtableUtils.GetString(data, "player_name");
        m_score = HashtableUtils.GetInt(data, "score");
        m_isSubmitted = HashtableUtils.GetBool(data, "is_submitted");
    }

    public override string ToString()
    {
        // Gives for example icon, "P1", 120, False.
        return m_iconName + ", \"" + m_playerName + "\", " + m_score + ", " + m_isSubmitted;
    }

    // ILeaderboardEntry implementation ------------------------------------- // 

    public LeaderboardEntryCategory Category
    {
        get { return LeaderboardEntryCategory.SaveGame; }
    }
    public string IconName
    {
        get
        {
            return m_iconName;
        }

        set
        {
            m_iconName = value;
        }
    }
    public string PlayerId
    {
        // Always empty; a saved entry stores no player id.
        get { return String.Empty; }
    }
    public string PlayerName
    {
        get
        {
            return m_playerName;
        }

        set
        {
            m_playerName = value;
        }
    }
    /// <summary>
    /// Has no setter, so a score is fixed at construction or load, and SaveGameLeaderboard.Merge
    /// uses it as part of an entry's identity.
    /// </summary>
    public int Score
    {
        get { return m_score; }
    }
    public MissionMedal Medal
    {
        // Always null for saved entries.
        get { return null; }
    }
    public bool IsSubmitted
    {
        get { return m_isSubmitted; }
        set { m_isSubmitted = value; }
    }

    // IComparable implementation ------------------------------------------- // 

    public int CompareTo(object obj)
    {
        // Puts higher scores first: if this scores 50 and other scores 80, the result is 1 and
        // this sorts after other. Equal scores fall back to the player names in reverse string
        // order. A null or non-entry argument returns 1.
        SaveGameLeaderboardEntry other = obj as SaveGameLeaderboardEntry;
        if (other == null)
            return 1;

        if (other.m_score > m_score)
            return 1;
        else if (other.m_score < m_score)
            return -1;
        else
            return other.m_playerName.CompareTo(this.m_playerName);
    }
}
