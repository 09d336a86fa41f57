/*
 * Keeps one player's saved progress: coins, tokens, items, int and string settings, challenges,
 * missions with leaderboards and medals, friends and recent names. Nearly every mutator bumps
 * m_modifications, so Save writes only when something changed. Most currency and item changes are
 * recorded as transactions that ProcessTransaction applies. PostLoad rebuilds the totals by
 * summing device balances and replaying that ledger. Save goes from Hashtable to JSON text to gzip
 * bytes, then swaps and XORs the leading bytes before writing; Load reverses each step and hands
 * the table to FromHashtable, which clears everything first. ApplyLocalChanges merges a second
 * SaveGame into this one.
 */
using System.Text;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ionic.Zlib;


public class SaveGame
{
    /// <summary>
    /// XOR key for the leading bytes of the saved file: ApplyMixBytes XORs byte i with the
    /// character code at position i, for as many bytes as the shorter of file and key. Files
    /// written with one key cannot be unmixed with another, so changing it makes existing saves
    /// unreadable.
    /// </summary>
    private const string MixHeadersData = "aNM4klvW9cvlqJxkl2nFp5kBa7d2CmXoqlA0fn2Kdjeuhyasd3mBwFk6NxaUqalgo3fn7xHsqN4bz7Dkbu2Ns9QcJ5n2JwvaHwF6e1IsRnXh7q3osKcyrgB4";


    /// <summary>
    /// Cap enforced by TrimRecentPlayerNames, which cuts everything past this many entries.
    /// AddRecentPlayerName inserts at index 0, so the newest names are the ones kept.
    /// </summary>
    public const int MaxRecentPlayerNames = 5;

    // Map Gift Key
    public string m_MapGift48Key = "gift48Purchase";
    public string m_MapGift52Key = "gift52Purchase";

    /// <summary>
    /// Change counter rather than a flag: setters and mutators increment it, and merges can add
    /// several at once. ClearIsModified resets it to zero; it is called after a successful Save and
    /// from ClearAll. Save returns without writing while it is zero.
    /// </summary>
    private int m_modifications;
    /// <summary>
    /// Set by Save to the compressed and mixed bytes just before they are written, so it holds the
    /// same bytes as the file. It stays null until the first Save that gets that far.
    /// </summary>
    private byte[] m_compressedBytes;
    private bool m_removeAd = false;
    /// <summary>
    /// Like the three counters below, this is written by ToHashtable and read back by
    /// FromHashtable. Its setter does not bump m_modifications, so changing only these values does
    /// not make Save write.
    /// </summary>
    private int m_lastShowBasicPromotion = 0;
    private int m_gameCount = 0;
    private int m_mission_gameCount = 0;
    private int m_mission_pauseCount = 0;

    /// <summary>
    /// Derived totals. ToHashtable writes them, but FromHashtable never reads them back. PostLoad
    /// recomputes them from device balances plus every transaction's delta.
    /// </summary>
    private int m_coins;
    private int m_tokens;
    /// <summary>
    /// Per-run totals kept only in memory. ToHashtable, FromHashtable and ClearAll do not touch
    /// them.
    /// </summary>
    private int m_currentMissionTotalCoins = 0;
    private int m_currentMissionTotalTokens = 0;
    private bool m_IsNobilityGift = false;

    private int m_fristShare =0;

    private bool m_hasUsedRedemptionCode = false;
    private bool m_QGiftBag = false;
    private string m_QuitGameTime = null;

    /// <summary>
    /// Second string-to-int map with its own set, get and delete methods. It is stored under
    /// "MapGiftArr" and merged like m_properties, keeping the larger value for each key.
    /// </summary>
    private Dictionary<string, int> m_MapGiftArr = new Dictionary<string, int>();


    private string m_id = string.Empty;
    private string m_installDate = string.Empty;
    /// <summary>
    /// Ledger of coin, token and item changes. Its ids also let BuyItem, AddRewardItem, AddCoins
    /// and their kin ignore a repeated transaction id. Order matters because ProcessTransaction
    /// rejects any entry that would drive a total below zero at its position.
    /// </summary>
    private List<SaveGameTransaction> m_transactions = new List<SaveGameTransaction>();
    /// <summary>
    /// Per-device balances keyed by device id plus instance id. Their coin and token sums feed the
    /// totals outside the transaction ledger, both in PostLoad and in ApplyLocalChanges.
    /// </summary>
    private List<SaveGameDevice> m_devices = new List<SaveGameDevice>();
    private Dictionary<string, int> m_properties = new Dictionary<string, int>();
    /// <summary>
    /// Searched linearly by key. SetString re-sorts the whole list, using SaveGameString's own
    /// ordering, each time a new key is appended.
    /// </summary>
    private List<SaveGameString> m_strings = new List<SaveGameString>();
    /// <summary>
    /// Item counts keyed by name. GetItem creates an entry on first lookup, so even a read can add
    /// a key.
    /// </summary>
    private Dictionary<string, SaveGameItem> m_items = new Dictionary<string, SaveGameItem>();    
    private Dictionary<string, SaveGameChallenge> m_challenges = new Dictionary<string, SaveGameChallenge>();
    private List<SaveGameMission> m_missions = new List<SaveGameMission>();
    private List<SaveGameFriend> m_friends = new List<SaveGameFriend>();
    private List<string> m_recentPlayerNames = new List<string>();
    /// <summary>
    /// Scratch list for ApplyLocalChanges: transactions from the other save that could not be
    /// applied on the first pass. It is cleared at the start of each merge and afterwards holds
    /// only those that also failed the retry.
    /// </summary>
    private List<SaveGameTransaction> m_discardedTransactions = new List<SaveGameTransaction>();
    /// <summary>
    /// Static scratch buffer shared by every instance. CompressionUtils.GetBytesBuffered fills it
    /// and returns the used length in s_jsonBytesSize, and only that many leading bytes are
    /// compressed.
    /// </summary>
    private static byte[] s_jsonBytes;
    private static int s_jsonBytesSize;

    /// <summary>
    /// A new save is stamped with the current UTC time as its install date. ApplyLocalChanges later
    /// keeps the earlier of two install dates.
    /// </summary>
    public SaveGame()
    {
        ResetInstallDate();
    }

    public int CurrentMissionTotalCoins
    {
        get { return m_currentMissionTotalCoins; }
        set { m_currentMissionTotalCoins = value; }
    }

    public int CurrentMissionTotalTokens
    {
        get { return m_currentMissionTotalTokens; }
        set { m_currentMissionTotalTokens = value; }
    }

    public bool HasUsedRedemptionCode
    {
        get { return m_hasUsedRedemptionCode; }
        set
        {
            this.m_hasUsedRedemptionCode = value;
            // Counts a change even when the value is the same. SetId, SetProperty and the
            // challenge setters compare first.
            m_modifications++;
        }
    }

    public int ShowBasicPromotion
    {
        get { return m_lastShowBasicPromotion; }
        set
        {
          this.m_lastShowBasicPromotion = value;
        }
    }

    public int CurrentDayGameCount
    {
        get { return m_gameCount; }
        set
        {
          this.m_gameCount = value;
        }
    }

    public int MissionGameCount
    {
        get { return m_mission_gameCount; }
        set { this.m_mission_gameCount = value; }
    }

    public int MissionPauseCount {
      get { return m_mission_pauseCount; }
      set { this.m_mission_pauseCount = value; }
    }


    public int IsFristShare
    {
      get { return m_fristShare; }
      set
      {
        this.m_fristShare = value;
        m_modifications++;
      }
    }

    public bool IsNobilityGift
    {
        get { return m_IsNobilityGift; }
        set
        {
            this.m_IsNobilityGift = value;
            m_modifications++;
        }
    }

    /// <summary>
    /// True after any counted change since the last ClearIsModified.
    /// </summary>
    public bool IsModified
    {
        get { return m_modifications > 0;  }
    }

    public byte[] CompressedBytes
    {
        get { return m_compressedBytes; }
    }

    public bool RemoveAd
    {
        get { return this.m_removeAd; }
        set
        {
            this.m_removeAd = value;
            m_modifications++;
        }
    }

    public bool QGiftBag {
        get { return this.m_QGiftBag; }
        set
        {
            this.m_QGiftBag = value;
            m_modifications++;
        }
    }

    public string QuitGameTime
    {
        get { return this.m_QuitGameTime; }
        set
        {
            this.m_QuitGameTime = value;
            m_modifications++;
        }
    }


    /// <summary>
    /// No setter. Coins change through transactions, AddCoinsToCurrentDevice, device merges and
    /// PostLoad's rebuild.
    /// </summary>
    public int Coins
    {
        get { return m_coins; }
    }

    public int Tokens
    {
        get { return m_tokens; }
    }

    public string Id
    {
        get { return m_id; }
    }


    public string InstallDate
    {
        get { return m_installDate; }
    }

    /// <summary>
    /// Returns the live list. Changes made through it are not counted unless
    /// AddExternalModification is called.
    /// </summary>
    public List<SaveGameMission> Missions
    {
        get { return m_missions; }
    }

    public List<SaveGameFriend> Friends
    {
        get { return m_friends; }
    }

    public List<string> RecentPlayerNames
    {
        get { return m_recentPlayerNames; }
    }

    /// <summary>
    /// For callers that change objects handed out by this class (missions, items, lists) so that
    /// Save still writes them.
    /// </summary>
    public void AddExternalModification()
    {
        m_modifications++;
    }

    public void SetId(string id)
    {
        if (m_id != id)
        {
            m_id = id;
            m_modifications++;
        }
    }

    public void SetInstallDate(string installDate)
    {
        if (m_installDate != installDate)
        {
            m_installDate = installDate;
            m_modifications++;
        }
    }

    /// <summary>
    /// Credits the current device's stored balance and the running total without a transaction. The
    /// amount survives a reload because PostLoad sums device balances. A negative argument lowers
    /// both values with no floor.
    /// </summary>
    public void AddCoinsToCurrentDevice(int coins)
    {
        SaveGameDevice device = GetOrCreateCurrentDevice();
        device.coins += coins;

        m_coins += coins;
        m_modifications++;
    }

    public void AddTokensToCurrentDevice(int tokens)
    {
        SaveGameDevice device = GetOrCreateCurrentDevice();
        device.tokens += tokens;

        m_tokens += tokens;
        m_modifications++;
    }

    /// <summary>
    /// Linear search over the whole ledger by id.
    /// </summary>
    public bool HasTransaction(string transactionId)
    {
        SaveGameTransaction transaction = m_transactions.Find(delegate(SaveGameTransaction t)
        {
            return t.id == transactionId;
        });

        return (transaction != null);
    }

    /// <summary>
    /// Records a purchase as one transaction: -coinCost coins and +itemCount items. Negative cost,
    /// empty name or zero count are rejected, but a negative itemCount passes. Example: with 40
    /// coins, coinCost 50 gives 40 - 50 &lt; 0, so ProcessTransaction refuses and nothing is
    /// recorded.
    /// </summary>
    public void BuyItem(int coinCost, string itemName, int itemCount, string transactionId)
    {
        if (coinCost < 0 ||
            string.IsNullOrEmpty(itemName) ||
            itemCount == 0)
        {
            return;
        }

        // A caller-supplied id that is already in the ledger makes a retried purchase a no-op.
        // Without an id, a fresh random one is generated.
        if (!string.IsNullOrEmpty(transactionId))
        {
            if (HasTransaction(transactionId))
            {
                // Already exists.
                return;
            }
        }
        else
        {
            transactionId = GenerateUniqueTransactionId();
        }

        SaveGameTransaction transaction = new SaveGameTransaction();
        transaction.id = transactionId;
        transaction.coins = -coinCost;
        transaction.itemName = itemName;
        transaction.itemCount = itemCount;

        // Applied before being added to the ledger, so a purchase the balance cannot cover leaves
        // no entry and no modification.
        if (!ProcessTransaction(transaction))
        {
            return;
        }
        m_transactions.Add(transaction);
        m_modifications++;
    }

    /// <summary>
    /// Token counterpart of BuyItem: the transaction carries -tokenCost tokens and is dropped
    /// unless ProcessTransaction accepts it.
    /// </summary>
    public void BuyTokenItem(int tokenCost, string itemName, int itemCount, string transactionId)
    {
        if (tokenCost < 0 ||
            string.IsNullOrEmpty(itemName) ||
            itemCount == 0)
        {
            return;
        }

        if (!string.IsNullOrEmpty(transactionId))
        {
            if (HasTransaction(transactionId))
            {
                // Already exists.
                return;
            }
        }
        else
        {
            transactionId = GenerateUniqueTransactionId();
        }

        SaveGameTransaction transaction = new SaveGameTransaction();
        transaction.id = transactionId;
        transaction.tokens = -tokenCost;
        transaction.itemName = itemName;
        transaction.itemCount = itemCount;

        if (!ProcessTransaction(transaction))
        {
            return;
        }
        m_transactions.Add(transaction);
        m_modifications++;
    }

    /// <summary>
    /// Removes items by recording a transaction with a negative item count. Example: with 3 items
    /// held, itemCount 5 gives 3 - 5 &lt; 0, so ProcessTransaction leaves the count at 3.
    /// </summary>
    public void ConsumeItem(string itemName, int itemCount)
    {
        if(string.IsNullOrEmpty(itemName) ||itemCount <= 0)
        {
            return;
        }

        SaveGameTransaction transaction = new SaveGameTransaction();
        transaction.id = GenerateUniqueTransactionId();
        transaction.itemName = itemName;
        transaction.itemCount = -itemCount;

        m_transactions.Add(transaction);

        ProcessTransaction(transaction);
        m_modifications++;
    }

    /// <summary>
    /// Grants items at no cost. A repeated transaction id is ignored, so the same reward applied
    /// twice counts once.
    /// </summary>
    public void AddRewardItem(string itemName, int itemCount, string transactionId)
    {
        if (string.IsNullOrEmpty(itemName) ||
            itemCount <= 0)
        {
            return;
        }

        if (!string.IsNullOrEmpty(transactionId))
        {
            if (HasTransaction(transactionId))
            {
                // Already exists.
                return;
            }
        }
        else
        {
            transactionId = GenerateUniqueTransactionId();
        }

        SaveGameTransaction transaction = new SaveGameTransaction();
        transaction.id = transactionId;
        transaction.itemName = itemName;
        transaction.itemCount = itemCount;

        m_transactions.Add(transaction);
        ProcessTransaction(transaction);
        m_modifications++;
    }

    /// <summary>
    /// Adds coins as a ledger entry. Negative amounts are rejected, and a known transaction id
    /// makes a retried grant a no-op.
    /// </summary>
    public void AddCoins(int coins, string transactionId)
    {
        if(coins < 0)
        {
            return;
        }

        if (!string.IsNullOrEmpty(transactionId))
        {
            SaveGameTransaction transactionMatch = m_transactions.Find(delegate(SaveGameTransaction t)
            {
                return t.id == transactionId;
            });

            if (transactionMatch != null)
            {
                // Already exists.
                return;
            }
        }
        else
        {
            transactionId = GenerateUniqueTransactionId();
        }

        SaveGameTransaction transaction = new SaveGameTransaction();
        transaction.id = transactionId;
        transaction.coins = coins;

        m_transactions.Add(transaction);
        ProcessTransaction(transaction);
        m_modifications++;
    }

    /// <summary>
    /// Checks the balance up front and returns silently on shortfall. Example: with 30 coins,
    /// RemoveCoins(40) gives 30 - 40 = -10, so no transaction is recorded.
    /// </summary>
    public void RemoveCoins(int coins)
    {
        if(coins < 0)
        {
            return;
        }

        if (m_coins - coins < 0)
        {
            return;
        }

        SaveGameTransaction transaction = new SaveGameTransaction();
        transaction.id = GenerateUniqueTransactionId();
        transaction.coins = -coins;

        m_transactions.Add(transaction);
        ProcessTransaction(transaction);
        m_modifications++;
    }

    /// <summary>
    /// Token counterpart of AddCoins, with the same id check and the same rejection of negative
    /// amounts.
    /// </summary>
    public void AddTokens(int tokens, string transactionId)
    {
        if (tokens < 0)
        {
            return;
        }

        if(!string.IsNullOrEmpty(transactionId))
        {
            SaveGameTransaction transactionMatch = m_transactions.Find(delegate(SaveGameTransaction t)
            {
                return t.id == transactionId;
            });

            if(transactionMatch != null)
            {
                // Already exists.
                return;
            }
        }
        else
        {
            transactionId = GenerateUniqueTransactionId();
        }

        SaveGameTransaction transaction = new SaveGameTransaction();
        transaction.id = transactionId;
        transaction.tokens = tokens;

        m_transactions.Add(transaction);
        ProcessTransaction(transaction);
        m_modifications++;
    }

    /// <summary>
    /// Token counterpart of RemoveCoins: refused when the balance would fall below zero.
    /// </summary>
    public void RemoveTokens(int tokens)
    {
        if(tokens < 0)
        {
            return;
        }

        if(m_tokens - tokens < 0)
        {
            return;
        }

        SaveGameTransaction transaction = new SaveGameTransaction();
        transaction.id = GenerateUniqueTransactionId();
        transaction.tokens = -tokens;

        m_transactions.Add(transaction);
        ProcessTransaction(transaction);
        m_modifications++;
    }

    /// <summary>
    /// Counts a change only for a new key or a different value. Setting 0 on a missing key still
    /// stores it, so HasProperty turns true even though GetProperty already returned 0 as the
    /// default.
    /// </summary>
    public void SetProperty(string key, int value)
    {
        int existingValue;
        if(m_properties.TryGetValue(key, out existingValue))
        {
            if(value == existingValue)
            {
                return;
            }
        }

        m_properties[key] = value;
        m_modifications++;
    }

    /// <summary>
    /// Same compare-then-store rule as SetProperty, applied to the map gift table.
    /// </summary>
    public void SetMapGiftArr(string key, int value)
    {
        int existingValue;
        if (m_MapGiftArr.TryGetValue(key, out existingValue))
        {
            if (value == existingValue)
            {
                return;
            }
        }

        m_MapGiftArr[key] = value;
        m_modifications++;
    }

    public int GetProperty(string key)
    {
        return GetProperty(key, 0);
    }

    public int GetProperty(string key, int defaultValue)
    {
        int value;
        if(m_properties.TryGetValue(key, out value))
        {
            return value;
        }
        return defaultValue;
    }

    public int GetMapGiftIndex(string key)
    {
        return GetMapGiftIndex(key, 0);
    }

    public int GetMapGiftIndex(string key, int defaultValue)
    {
        int value;
        if (m_MapGiftArr.TryGetValue(key, out value))
        {
            return value;
        }
        return defaultValue;
    }

    public bool HasProperty(string key)
    {
        return m_properties.ContainsKey(key);
    }

    public bool HasMapGift(string key)
    {
        return m_MapGiftArr.ContainsKey(key);
    }

    public void DeleteProperty(string key)
    {
        if(m_properties.ContainsKey(key))
        {
            m_properties.Remove(key);
            m_modifications++;
        }
    }

    public void DeleteMapGift(string key)
    {
        if (m_MapGiftArr.ContainsKey(key))
        {
            m_MapGiftArr.Remove(key);
            m_modifications++;
        }
    }

    /// <summary>
    /// A new key is appended and the list re-sorted. The timestamp is the Unix time of the last
    /// real change; an unchanged value returns early and keeps the old timestamp.
    /// </summary>
    public void SetString(string key, string value)
    {
        SaveGameString saveGameString = m_strings.Find(delegate(SaveGameString s)
        {
            return s.key == key;
        });
        if (saveGameString != null)
        {
            if(saveGameString.value == value)
            {
                // Already exists.
                return;
            }
        }
        else
        {
            saveGameString = new SaveGameString();
            saveGameString.key = key;

            m_strings.Add(saveGameString);
            m_strings.Sort();
        }

        int currentTimestamp = TimeUtils.GetCurrentUnixTimestamp();

        saveGameString.value = value;
        saveGameString.timestamp = currentTimestamp;
        m_modifications++;
    }

    public string GetString(string key)
    {
        return GetString(key, string.Empty);
    }

    public string GetString(string key, string defaultValue)
    {
        SaveGameString saveGameString = m_strings.Find(delegate(SaveGameString s)
        {
            return s.key == key;
        });
        if(saveGameString != null)
        {
            return saveGameString.value;
        }
        return defaultValue;
    }

    public bool HasString(string key)
    {
        SaveGameString saveGameString = m_strings.Find(delegate(SaveGameString s)
        {
            return s.key == key;
        });
        return saveGameString != null;
    }

    public void DeleteString(string key)
    {
        SaveGameString saveGameString = m_strings.Find(delegate(SaveGameString s)
        {
            return s.key == key;
        });
        if (saveGameString != null)
        {
            m_strings.Remove(saveGameString);
            m_modifications++;
        }
    }

    /// <summary>
    /// Never returns null: a missing name gets a new item stored under it. This insert is not
    /// counted as a modification.
    /// </summary>
    public SaveGameItem GetItem(string itemName)
    {
        SaveGameItem item;
        if(!m_items.TryGetValue(itemName, out item))
        {
            item = new SaveGameItem();
            m_items[itemName] = item;
        }
        return item;
    }

    /// <summary>
    /// Lazily creates a default challenge. Even the Get methods below therefore add an entry for an
    /// unknown name.
    /// </summary>
    private SaveGameChallenge GetChallenge(string challengeName)
    {
        SaveGameChallenge saveGameChallenge;
        if(!m_challenges.TryGetValue(challengeName, out saveGameChallenge))
        {
            saveGameChallenge = new SaveGameChallenge();
            m_challenges[challengeName] = saveGameChallenge;
        }

        return saveGameChallenge;
    }

    /// <summary>
    /// The value is compared first, so only a real change marks the save dirty.
    /// </summary>
    public void SetChallengeValue(string challengeName, int value)
    {
        SaveGameChallenge saveGameChallenge = GetChallenge(challengeName);
        if (value != saveGameChallenge.value)
        {
            saveGameChallenge.value = value;
            m_modifications++;
        }
    }

    public int GetChallengeValue(string challengeName)
    {
        SaveGameChallenge saveGameChallenge = GetChallenge(challengeName);
        return saveGameChallenge.value;
    }

    public void SetChallengeIsNew(string challengeName, bool isNew)
    {
        SaveGameChallenge saveGameChallenge = GetChallenge(challengeName);
        if (isNew != saveGameChallenge.isNew)
        {
            saveGameChallenge.isNew = isNew;
            m_modifications++;
        }
    }

    public bool GetChallengeIsNew(string challengeName)
    {
        SaveGameChallenge saveGameChallenge = GetChallenge(challengeName);
        return saveGameChallenge.isNew;
    }

    public void SetChallengeIsFinalised(string challengeName, bool isFinalised)
    {
        SaveGameChallenge saveGameChallenge = GetChallenge(challengeName);
        if (isFinalised != saveGameChallenge.isFinalised)
        {
            saveGameChallenge.isFinalised = isFinalised;
            m_modifications++;
        }
    }

    public bool GetChallengeIsFinalised(string challengeName)
    {
        SaveGameChallenge saveGameChallenge = GetChallenge(challengeName);
        return saveGameChallenge.isFinalised;
    }

    // NOTE: LEADERBOARD
    public SaveGameMission CreateMission(string missionId, LeaderboardUnits units, LeaderboardSorting sorting)
    {
        SaveGameMission mission = m_missions.Find(delegate(SaveGameMission m) { return m.Id == missionId; });
        if (mission == null)
        {
            mission = new SaveGameMission(missionId, units, sorting);
            m_missions.Add(mission);
            m_modifications++;
        }
        
        if(mission.Leaderboard.Units != units || mission.Leaderboard.Sorting != sorting)
        {
            mission.Leaderboard.Units = units;
            mission.Leaderboard.Sorting = sorting;
            m_modifications++;
        }
        return mission;
    }

    public SaveGameMission GetMission(string missionId)
    {
        SaveGameMission mission = m_missions.Find(delegate(SaveGameMission m) { return m.Id == missionId; });

        return mission;
    }

    public SaveGameLeaderboard GetLeaderboard(string missionId)
    {
        SaveGameMission mission = GetMission(missionId);
        return (mission != null) ? mission.Leaderboard : null;
    }

    /// <summary>
    /// Returns false when no mission has this id. After adding the entry, it submits whatever
    /// GetHeightScore reports, which is not necessarily the entry just added.
    /// </summary>
    public bool AddLeaderboardEntry(string missionId, SaveGameLeaderboardEntry entry)
    {
        SaveGameLeaderboard leaderboard = GetLeaderboard(missionId);
        if(leaderboard != null)
        {
            leaderboard.AddEntry(entry);
            m_modifications++;

            // Submit the current high score
            SubmitHighScore(missionId, leaderboard.GetHeightScore());

            return true;
        }

        return false;
    }

    /// <summary>
    /// Retries each mission's entry 0, the one SetHighScoreSubmitted treats as the highest, when
    /// that entry has not been marked submitted yet.
    /// </summary>
    public void SubmitHighScores()
    {
        foreach(SaveGameMission mission in m_missions)
        {
            if(mission.Leaderboard.EntryCount > 0)
            {
                SaveGameLeaderboardEntry entry = mission.Leaderboard.GetEntry(0) as SaveGameLeaderboardEntry;
                if (!entry.IsSubmitted)
                {
                    SubmitHighScore(mission.Id, entry);
                }
            }
        }
    }

    private void SubmitHighScore(string missionId, SaveGameLeaderboardEntry entry)
    {
        // Reported to the boards' service under the online player; marked submitted once it is taken
        OnlineManager online = OnlineManager.Instance;
        // When offline or not logged in, nothing is sent and IsSubmitted stays false, so
        // SubmitHighScores can retry later. On success, the callback reports the score back
        // through SaveGameManager.SetHighScoreSubmitted.
        if (online && online.IsLoggedIn)
        {
            KTPlayLeaderboard.KTPlayLeaderboard.ReportScore(GameTools.GetKTLeaderBoardID(missionId), entry.Score, online.Player.id, online.PlayerName, online.PlayerAvatar, delegate(KTError error)
            {
                if (error == null)
                {
                    SaveGameManager.SetHighScoreSubmitted(missionId, entry.Score);
                }
            });
        }
    }

    /// <summary>
    /// Marks entry 0 only when it still holds the submitted score. If a better score replaced it
    /// while the report was in flight, the new top entry stays unsubmitted for a later retry.
    /// </summary>
    public void SetHighScoreSubmitted(string missionId, int score)
    {
        SaveGameMission mission = GetMission(missionId);
        if (mission != null && mission.Leaderboard.EntryCount > 0)
        {
            // Get the highest score
            SaveGameLeaderboardEntry entry = mission.Leaderboard.GetEntry(0) as SaveGameLeaderboardEntry;

            // Check that we're setting the same score
            if (!entry.IsSubmitted && entry.Score == score)
            {
                entry.IsSubmitted = true;
                m_modifications++;
            }
        }
    }

    // NOTE: MEDALS
    public SaveGameMedal CreateMedal(string missionId, string medalId)
    {
        SaveGameMission mission = GetMission(missionId);
        if (mission != null)
        {
            SaveGameMedal medal = mission.Medals.Find(delegate(SaveGameMedal m) { return m.Id == medalId; });
            if (medal == null)
            {
                medal = new SaveGameMedal(medalId);
                mission.Medals.Add(medal);
                m_modifications++;
            }

            return medal;
        }

        return null;
    }

    public SaveGameMedal GetMedal(string missionId, string medalId)
    {
        SaveGameMission mission = GetMission(missionId);
        SaveGameMedal medal = null;
        if (mission != null)
        {
            medal = mission.Medals.Find(delegate(SaveGameMedal m) { return m.Id == medalId; });
        }

        return medal;
    }

    public void SetMedalIsFinalised(string missionId, string medalId, bool isFinalised)
    {
        SaveGameMedal medal = GetMedal(missionId, medalId);
        if (medal != null)
        {
            if (medal.IsFinalised != isFinalised)
            {
                medal.IsFinalised = isFinalised;
                m_modifications++;
            }
        }
    }

    /// <summary>
    /// A missing mission or medal reads as not finalised.
    /// </summary>
    public bool GetMedalIsFinalised(string missionId, string medalId)
    {
        SaveGameMedal medal = GetMedal(missionId, medalId);
        return (medal != null) ? medal.IsFinalised : false;
    }

    /// <summary>
    /// Lazily creates the starting mount under the mission and counts that creation as a
    /// modification.
    /// </summary>
    public SaveGameStartingMount GetStartingMount(string missionId, string startingMountId)
    {
        SaveGameMission mission = GetMission(missionId);
        SaveGameStartingMount startingMount = mission.StartingMounts.Find(delegate(SaveGameStartingMount m) { return m.Id == startingMountId; });
        if (startingMount == null)
        {
            startingMount = new SaveGameStartingMount(startingMountId);
            mission.StartingMounts.Add(startingMount);
            m_modifications++;
        }

        return startingMount;
    }

    public void SetStartingMountIsFinalised(string missionId, string startingMountId, bool isFinalised)
    {
        SaveGameStartingMount startingMount = GetStartingMount(missionId, startingMountId);
        if (startingMount.IsFinalised != isFinalised)
        {
            startingMount.IsFinalised = isFinalised;
            m_modifications++;
        }
    }

    public bool GetStartingMountIsFinalised(string missionId, string startingMountId)
    {
        return GetStartingMount(missionId, startingMountId).IsFinalised;
    }

    public int GetMissionRating(string missionId)
    {
        SaveGameMission mission = GetMission(missionId);
        return mission != null ? mission.Rating : 0;
    }

    /// <summary>
    /// The rating is always stored. Counting a change and queuing an online submit happen only
    /// while RatingRequiresSubmit is true.
    /// </summary>
    public void SetMissionRating(string missionId, int rating)
    {
        SaveGameMission mission = GetMission(missionId);
        if (mission != null)
        {
            mission.Rating = rating;

            if (mission.RatingRequiresSubmit)
            {
                m_modifications++;

                // Update the online task for this mission submit
                SubmitMissionRating(mission);
            }
        }
    }

    public void SubmitMissionRatings()
    {
        foreach (SaveGameMission mission in m_missions)
        {
            if (mission.RatingRequiresSubmit)
            {
                SubmitMissionRating(mission);
            }
        }
    }

    private void SubmitMissionRating(SaveGameMission mission)
    {
        // Check if we already have an existing task for this mission
        // - If it has started then we need to add another task
        // - If it isn't complete yet then we can modify it with a new rating
        OnlineTask_SubmitMissionRating task = OnlineManager.Instance.FindTask<OnlineTask_SubmitMissionRating>(delegate(OnlineTask_SubmitMissionRating t) { return t.MissionId == mission.Id; });
        if (task != null)
        {
            // NOTE: We cannot update the task if its status has changed from NotStarted
            if (task.Status == OnlineTaskStatus.NotStarted)
            {
                task.Rating = mission.Rating;
            }
        }
        else
        {
            OnlineManager.Instance.AddTask(new OnlineTask_SubmitMissionRating(mission.Id, mission.Rating), null);
        }
    }

    /// <summary>
    /// The rating must match the stored one. This keeps a confirmation for an older rating from
    /// clearing the flag after a newer rating was set.
    /// </summary>
    public void SetMissionRatingSubmitted(string missionId, int rating)
    {
        SaveGameMission mission = GetMission(missionId);
        if (mission != null)
        {
            // Check that we're setting the same score
            if (mission.RatingRequiresSubmit && mission.Rating == rating)
            {
                mission.RatingRequiresSubmit = false;
                m_modifications++;
            }
        }
    }

    // NOTE: DISTANCE
    public void UpdateBestDistance(string missionId, int distance)
    {
        SaveGameMission mission = GetMission(missionId);
        if (mission != null)
        {
            if (distance > mission.BestDistance)
            {
                mission.BestDistance = distance;
                m_modifications++;
            }
        }
    }

    public int GetBestDistance(string missionId)
    {
        SaveGameMission mission = GetMission(missionId);
        return mission.BestDistance;
    }

    // NOTE: FRIENDS:
    public void AddFriend(string playerId, string playerName)
    {
        // Ignore self as a friend and empty id
        if(String.IsNullOrEmpty(playerId) || playerId == OnlineManager.Instance.LastPlayerId)
        {
            return;
        }

        // Check for an existing friend
        SaveGameFriend saveGameFriend = m_friends.Find(delegate(SaveGameFriend f) { return f.id == playerId; });
        // Only the id is stored; playerName is not kept. An id already present is left unchanged.
        if (saveGameFriend == null)
        {
            saveGameFriend = new SaveGameFriend();
            saveGameFriend.id = playerId;
            m_friends.Add(saveGameFriend);
            m_modifications++;
        }
    }

    public void RemoveFriend(string playerId)
    {
        SaveGameFriend saveGameFriend = m_friends.Find(delegate (SaveGameFriend f) { return f.id == playerId; });
        if (saveGameFriend != null)
        {
            m_friends.Remove(saveGameFriend);
            m_modifications++;
        }
    }

    /// <summary>
    /// Keeps the first occurrence of each name, so in newest-first order the most recent position
    /// wins, then cuts the list to MaxRecentPlayerNames. Example: [b, a, b, c, d, e, f] becomes [b,
    /// a, c, d, e, f] after dedup and [b, a, c, d, e] after the cut.
    /// </summary>
    private void TrimRecentPlayerNames()
    {
        // Remove duplicates from the list
        for (int i = 0; i < m_recentPlayerNames.Count; ++i )
        {
            // j advances only when nothing was removed, because RemoveAt shifts the next name into
            // slot j.
            for(int j=i+1;j< m_recentPlayerNames.Count;)
            {
                if(m_recentPlayerNames[j] == m_recentPlayerNames[i])
                {
                    m_recentPlayerNames.RemoveAt(j);
                }
                else
                {
                    ++j;
                }
            }
        }

        // Trim the list if it's too big
        if(m_recentPlayerNames.Count > MaxRecentPlayerNames)
        {
            m_recentPlayerNames.RemoveRange(MaxRecentPlayerNames, m_recentPlayerNames.Count - MaxRecentPlayerNames);
            m_modifications++;
        }
    }

    /// <summary>
    /// Moves an existing name to the front instead of duplicating it. List.Remove drops only the
    /// first match; the trim pass removes any further copies.
    /// </summary>
    public void AddRecentPlayerName(string playerName)
    {
        // Remove duplicate name
        m_recentPlayerNames.Remove(playerName);

        // Insert at the beginning
        m_recentPlayerNames.Insert(0, playerName);
        m_modifications++;

        TrimRecentPlayerNames();
    }

    /// <summary>
    /// Resets to an empty save with a new install date, then zeroes the change counter, so a
    /// cleared save is not written until something else changes. RemoveAd, the game counters, the
    /// share and gift flags other than IsNobilityGift, QuitGameTime and HasUsedRedemptionCode keep
    /// their values.
    /// </summary>
    public void ClearAll()
    {
        m_id = string.Empty;
        ResetInstallDate();
        ClearTransactions();
        m_devices.Clear();
        m_properties.Clear();
        m_MapGiftArr.Clear();
        m_strings.Clear();
        m_items.Clear();
        m_challenges.Clear();
        m_missions.Clear();
        m_friends.Clear();
        m_recentPlayerNames.Clear();
        
        m_MapGiftArr.Clear();
        
        // Set through the property, whose increment is undone by ClearIsModified on the next line.
        IsNobilityGift = false;

        ClearIsModified();
    }

    private void ResetInstallDate()
    {
        m_installDate = DateTime.UtcNow.ToString("s");
    }

    /// <summary>
    /// Drops the ledger together with devices and item counts, since the totals are derived from
    /// those. Properties, strings, missions and challenges are kept.
    /// </summary>
    public void ClearTransactions()
    {
        m_coins = 0;
        m_tokens = 0;
        m_transactions.Clear();
        m_devices.Clear();
        m_items.Clear();
    }

    public void ClearIsModified()
    {
        m_modifications = 0;
    }

    /// <summary>
    /// Builds the object graph handed to the JSON encoder. Every key here must match what
    /// FromHashtable reads. The tutorial step is taken from the static tutorial manager, not from
    /// this instance.
    /// </summary>
    private Hashtable ToHashtable()
    {
        Hashtable json = new Hashtable();
        json["save_game_id"] = m_id;
        json["install_date"] = m_installDate;
        json["coins"] = m_coins;
        json["tokens"] = m_tokens;
        json["transactions"] = SaveGameUtils.ListToArrayList(m_transactions);
        json["devices"] = SaveGameUtils.ListToArrayList(m_devices);
        json["properties"] = new Hashtable(m_properties);
        json["strings"] = SaveGameUtils.ListToArrayList(m_strings);
        json["items"] = SaveGameUtils.DictionaryToHashtable(m_items);
        json["challenges"] = SaveGameUtils.DictionaryToHashtable(m_challenges);
        json["missions"] = SaveGameUtils.ListToArrayList(m_missions);
        json["friends"] = SaveGameUtils.ListToArrayList(m_friends);
        json["recent_player_names"] = new ArrayList(m_recentPlayerNames);
        json["valdedor_tutorial_progress"] = (int)Yodo1TutorialManager.Step;
        json["remove_ad"] = m_removeAd;

        // Write Map Gift Array
        json["MapGiftArr"] = new Hashtable(m_MapGiftArr);

        // Day's Game Count
        json["DayGameCount"] = m_gameCount;

        // Mission Game Count
        json["MissionGameCount"] = m_mission_gameCount;

        // Mission Pause Count
        json["MissionPauseCount"] = m_mission_pauseCount;

        // Last Time Show Basic Promotion
        json["ShowBasicPromotion"] = m_lastShowBasicPromotion;

        // Check if player has been fristShare Gift
        json["fristShare"] = m_fristShare;

        // Check if player has been QGiftBag Gift
        json["QGiftBag"] = m_QGiftBag;

        // Check if player has been QuitGameTime Gift
        json["QuitGameTime"] = m_QuitGameTime;

        // NOTE: NOBILITYGIFT:

        // Check if player has been Nobility Gift
        json["NobilityGift"] = m_IsNobilityGift;

        // NOTE: REDEMPTIONCODE:
        json["HasUsedRedemptionCode"] = m_hasUsedRedemptionCode;

        return json;
    }

    /// <summary>
    /// Clears everything first, so a key absent from data leaves that field at its ClearAll value.
    /// The property and gift casts require each JSON number to be boxed as a double; any other type
    /// throws InvalidCastException, which Load catches and reports as a failed load.
    /// </summary>
    private void FromHashtable(Hashtable data)
    {
        ClearAll();

        // An empty table keeps the cleared state. PostLoad does not run and the tutorial step is
        // left unchanged.
        if (data.Count == 0)
        {
            // Nothing to load
            return;
        }

        m_fristShare = HashtableUtils.GetInt(data, "fristShare");
        m_IsNobilityGift = HashtableUtils.GetBool(data, "NobilityGift");
        m_id = HashtableUtils.GetString(data, "save_game_id");
        m_installDate = HashtableUtils.GetString(data, "install_date");
        SaveGameUtils.ListFromArrayList(m_transactions, HashtableUtils.GetArrayList(data, "transactions"));
        SaveGameUtils.ListFromArrayList(m_devices, HashtableUtils.GetArrayList(data, "devices"));

        Hashtable properties = HashtableUtils.GetHashtable(data, "properties");
        foreach(DictionaryEntry entry in properties)
        {
            m_properties[(string)entry.Key] = (int)((double)entry.Value);
        }

        Hashtable MapGiftArr = HashtableUtils.GetHashtable(data, "MapGiftArr");
        foreach (DictionaryEntry entry in MapGiftArr)
        {
            m_MapGiftArr[(string)entry.Key] = (int)((double)entry.Value);
        }
        
        SaveGameUtils.ListFromArrayList(m_strings, HashtableUtils.GetArrayList(data, "strings"));
        SaveGameUtils.DictionaryFromHashtable(m_items, HashtableUtils.GetHashtable(data, "items"));
        SaveGameUtils.DictionaryFromHashtable(m_challenges, HashtableUtils.GetHashtable(data, "challenges"));
        SaveGameUtils.ListFromArrayList(m_missions, HashtableUtils.GetArrayList(data, "missions"));
        SaveGameUtils.ListFromArrayList(m_friends, HashtableUtils.GetArrayList(data, "friends"));
        
        foreach(String recentPlayerName in HashtableUtils.GetArrayList(data, "recent_player_names"))
        {
            if(!String.IsNullOrEmpty(recentPlayerName))
            {
                m_recentPlayerNames.Add(recentPlayerName);
            }
        }        

        // Writes into the static tutorial manager, so loading a save also changes global tutorial
        // state.
        Yodo1TutorialManager.Step = (Yodo1TutorialManager.Yodo1TutorialStep)HashtableUtils.GetInt(data, "valdedor_tutorial_progress");

        // Handle old save games where the tutorial progress value is the final step (no longer used)
        if (Yodo1TutorialManager.Step == Yodo1TutorialManager.Yodo1TutorialStep.Yodo1TutorialStep_RotateDone)
        {
            Yodo1TutorialManager.Step = (Yodo1TutorialManager.Yodo1TutorialStep)((int)Yodo1TutorialManager.Step + 1);
        }

        m_removeAd = HashtableUtils.GetBool(data, "remove_ad");

        // Get last show basic promotion time
        m_lastShowBasicPromotion = HashtableUtils.GetInt(data, "ShowBasicPromotion");

        // Get DayGameCount value
        m_gameCount = HashtableUtils.GetInt(data, "DayGameCount");

        // Get MissionGameCount
        m_mission_gameCount = HashtableUtils.GetInt(data, "MissionGameCount");

        // Get MissionPauseCount
        m_mission_pauseCount = HashtableUtils.GetInt(data, "MissionPauseCount");

        // Load QGiftBag value
        m_QGiftBag = HashtableUtils.GetBool(data, "QGiftBag");
        // Load QuitGameTime value
        m_QuitGameTime = HashtableUtils.GetString(data, "QuitGameTime");

        // NOTE: REDEMPTIONCODE:
        m_hasUsedRedemptionCode = HashtableUtils.GetBool(data, "HasUsedRedemptionCode");

        // Perform post load fixups on the save data
        PostLoad();
    }

    private void SwapValues(ref byte a, ref byte b)
    {
        byte temp = a;
        a = b;
        b = temp;
    }

    /// <summary>
    /// Swap, then XOR. UnmixUpData runs the same two steps in the opposite order. Each step undoes
    /// itself, so the pair is an exact inverse.
    /// </summary>
    private void MixUpData(ref byte[] data)
    {
        SwapMixBytes(ref data);
        ApplyMixBytes(ref data);
    }

    private void UnmixUpData(ref byte[] data)
    {
        ApplyMixBytes(ref data);
        SwapMixBytes(ref data);
    }

    /// <summary>
    /// Swaps four fixed, disjoint byte pairs within the first 8 bytes and, when there are at least
    /// 16 bytes, four more within bytes 8 to 15. Shorter arrays leave those positions alone.
    /// Running it twice restores the input.
    /// </summary>
    private void SwapMixBytes(ref byte[] data)
    {
        if (data.Length >= 8)   // old GZip
        {
            SwapValues(ref data[0], ref data[5]);
            SwapValues(ref data[1], ref data[7]);
            SwapValues(ref data[2], ref data[4]);
            SwapValues(ref data[3], ref data[6]);
        }

        if (data.Length >= 16)  // new Gzip
        {
            SwapValues(ref data[8], ref data[15]);
            SwapValues(ref data[9], ref data[12]);
            SwapValues(ref data[10], ref data[14]);
            SwapValues(ref data[11], ref data[13]);
        }
    }

    /// <summary>
    /// XORs only the leading min(data length, key length) bytes. A short file is mixed end to end;
    /// a longer one keeps its tail unchanged.
    /// </summary>
    private void ApplyMixBytes(ref byte[] data)
    {
        for (int index = 0; index < Mathf.Min(data.Length, MixHeadersData.Length); ++index)
        {
            data[index] ^= (byte)MixHeadersData[index];
        }
    }

    /// <summary>
    /// Merges another save into this one. The earlier install date wins, unseen devices and
    /// transactions are added, int maps keep the larger value, and strings, items, challenges,
    /// missions and friends go through SaveGameUtils merges that return a change count.
    /// </summary>
    public void ApplyLocalChanges(SaveGame localSaveGame)
    {
        // Compares as strings. For values in the sortable "s" format that ResetInstallDate writes,
        // this follows time order.
        if (localSaveGame.InstallDate.CompareTo(InstallDate) < 0)
        {
            SetInstallDate(localSaveGame.InstallDate);
        }

        // Merge devices
        SaveGameDevice currentDevice = GetOrCreateCurrentDevice();
        foreach (SaveGameDevice device in localSaveGame.m_devices)
        {
            // A device this save has not seen adds its whole stored balance to the totals.
            if (!m_devices.Contains(device))
            {
                m_devices.Add(device);

                m_coins += device.coins;
                m_tokens += device.tokens;
                m_modifications++;
            }
            else if (device.Equals(currentDevice))
            {
                // Only allow increased coins/tokens for current device
                int coinsDiff = device.coins - currentDevice.coins;
                int tokensDiff = device.tokens - currentDevice.tokens;

                // A local copy with less of either currency is skipped entirely. Example: coins
                // +10 but tokens -5 applies neither.
                if (coinsDiff < 0 || tokensDiff < 0)
                {
                    continue;
                }

                if (coinsDiff > 0 || tokensDiff > 0)
                {
                    // The stored device object is replaced so its balances match the local copy,
                    // and only the difference is added to the totals.
                    m_devices.Remove(currentDevice);
                    m_devices.Add(device);

                    m_coins += coinsDiff;
                    m_tokens += tokensDiff;
                    m_modifications++;
                }
            }
        }

        // Merge transactions
        m_discardedTransactions.Clear();
        foreach (SaveGameTransaction transaction in localSaveGame.m_transactions)
        {
            if (!m_transactions.Contains(transaction))
            {
                // Local transactions are tried in their own order. One that would push a total
                // below zero is deferred, since a credit later in the list may cover it.
                if (ProcessTransaction(transaction))
                {
                    m_transactions.Add(transaction);
                    m_modifications++;
                }
                else
                {
                    m_discardedTransactions.Add(transaction);
                }
            }
        }

        // Reprocess discarded transactions
        for (int i = 0; i < m_discardedTransactions.Count; )
        {
            SaveGameTransaction transaction = m_discardedTransactions[i];
            if (ProcessTransaction(transaction))
            {
                m_transactions.Add(transaction);
                m_discardedTransactions.RemoveAt(i);
                m_modifications++;
            }
            else
            {
                i++;
            }
        }

        // Merge properties
        foreach (KeyValuePair<string, int> entry in localSaveGame.m_properties)
        {
            int value;
            if (!m_properties.TryGetValue(entry.Key, out value))
            {
                m_properties[entry.Key] = entry.Value;
                m_modifications++;
            }
            else if (entry.Value > value)
            {
                m_properties[entry.Key] = entry.Value;
                m_modifications++;
            }
        }

        // Merge MapGiftArr
        foreach (KeyValuePair<string, int> entry in localSaveGame.m_MapGiftArr)
        {
            int value;
            if (!m_MapGiftArr.TryGetValue(entry.Key, out value))
            {
                m_MapGiftArr[entry.Key] = entry.Value;
                m_modifications++;
            }
            else if (entry.Value > value)
            {
                m_MapGiftArr[entry.Key] = entry.Value;
                m_modifications++;
            }
        }

        // Merge strings
        int modifications = SaveGameUtils.MergeList(m_strings, localSaveGame.m_strings);
        // Only a positive count from the merge helper is added to the counter.
        if (modifications > 0)
        {
            m_modifications += modifications;
        }

        // Merge items
        modifications = SaveGameUtils.MergeDictionary(m_items, localSaveGame.m_items);
        if (modifications > 0)
        {
            m_modifications += modifications;
        }

        // Manage challenges
        modifications = SaveGameUtils.MergeDictionary(m_challenges, localSaveGame.m_challenges);
        if (modifications > 0)
        {
            m_modifications += modifications;
        }
        
        // Manage missions
        modifications = SaveGameUtils.MergeList(m_missions, localSaveGame.m_missions);
        if (modifications > 0)
        {
            m_modifications += modifications;
        }

        // Manage friends
        modifications = SaveGameUtils.MergeList(m_friends, localSaveGame.m_friends);
        if (modifications > 0)
        {
            m_modifications += modifications;
        }

        // Merge the recent players based on the local order        
        int recentPlayerInsertIndex = 0;
        foreach(string recentPlayerName in localSaveGame.m_recentPlayerNames)
        {            
            if (!m_recentPlayerNames.Contains(recentPlayerName))
            {
                m_recentPlayerNames.Insert(recentPlayerInsertIndex++, recentPlayerName);
                m_modifications++;
            }
        }
        TrimRecentPlayerNames();
    }

    /// <summary>
    /// Returns false without writing when nothing changed, when JSON encoding fails, or when any
    /// exception is caught and logged. Returns true only after the file is written.
    /// </summary>
    public bool Save(string path)
    {
        try
        {
            if (m_modifications == 0)
            {
                // Nothing has changed
                return false;
            }

            // Empties the shared static builder, which still holds the text from the previous
            // Save.
            s_jsonStringBuffer.Remove(0, s_jsonStringBuffer.Length);

            Hashtable jsonSaveGame = ToHashtable();
            if (!MiniJSON.jsonEncode(jsonSaveGame, s_jsonStringBuffer))
            {
                return false;
            }

            s_jsonBytesSize = CompressionUtils.GetBytesBuffered(s_jsonStringBuffer.ToString(), ref s_jsonBytes);
            // Only the first s_jsonBytesSize bytes of the shared buffer are compressed; the rest
            // is stale data.
            m_compressedBytes = CompressionUtils.CompressBinaryGzip(s_jsonBytes, s_jsonBytesSize);

            // Mixing works in place on m_compressedBytes, so CompressedBytes returns the mixed
            // form, identical to the file contents.
            MixUpData(ref m_compressedBytes);
            File.WriteAllBytes(path, m_compressedBytes);
            
            // Cleared only after the write succeeds, so a failed write leaves the save dirty for
            // the next attempt.
            ClearIsModified();
            return true;
        }
        catch (Exception e)
        {
            LocalLog("Failed to save save game: {0}", e.Message);
        }

        return false;
    }

    /// <summary>
    /// Returns false when the file is missing. Read errors are caught and logged, and also give
    /// false.
    /// </summary>
    public bool Load(string path)
    {
        try
        {
            if (!File.Exists(path))
            {
                return false;
            }

            byte[] compressedBytes = File.ReadAllBytes(path);
            return Load(compressedBytes);
        }
        catch (Exception e)
        {
            LocalLog("Failed to load save game: {0}", e.Message);
            LocalLog(e.StackTrace);
        }

        return false;
    }
    /// <summary>
    /// Shared by all instances and emptied by Save before each use.
    /// </summary>
    private static StringBuilder s_jsonStringBuffer = new StringBuilder(1000);
    /// <summary>
    /// The parameter hides the field of the same name. Unmixing XORs and swaps the caller's array
    /// in place, and the field is never assigned here.
    /// </summary>
    public bool Load(byte[] m_compressedBytes)
    {
        try
        {
            UnmixUpData(ref m_compressedBytes);

            string jsonSaveGame = null;

            // Tries the current mixed format first. If gzip rejects it, MixUpData reapplies the
            // mix, which restores the bytes as they were read, so the next decode treats the file
            // as plain gzip.
            try
            {
                jsonSaveGame = CompressionUtils.DecompressTextGzip(m_compressedBytes);
            }
            catch (ZlibException)
            {
                // Support for older V1 compression
                MixUpData(ref m_compressedBytes);
            }

            // After the fallback, a ZlibException from this decode is caught by the outer handler
            // and reported as a decompression failure.
            if (String.IsNullOrEmpty(jsonSaveGame))
            {
                jsonSaveGame = CompressionUtils.DecompressTextGzip(m_compressedBytes);
            }

            Hashtable saveGameHashtable = jsonSaveGame.hashtableFromJson();
            FromHashtable(saveGameHashtable);

            return true;
        }
        catch (ZlibException)
        {
            LocalLog("Failed to load save game: Failed to decompress save game");
        }
        catch (Exception e)
        {
            LocalLog("Failed to load save game: {0}", e.Message);
            LocalLog(e.StackTrace);
        }

        return false;
    }

    /// <summary>
    /// Totals are rebuilt as device balances plus a replay of the ledger. Example: one device with
    /// 100 coins, then transactions +50 and -30, gives 120. A transaction that cannot apply at its
    /// position is skipped but stays in the ledger.
    /// </summary>
    private void PostLoad()
    {
        LocalLog("PostLoad Started");

        // Trim the recent name list
        TrimRecentPlayerNames();

        // Remove (and count) missions with missing ids
        int missionsRemoved = m_missions.RemoveAll(delegate(SaveGameMission m) { return string.IsNullOrEmpty(m.Id); });
        if (missionsRemoved > 0)
        {
            m_modifications += missionsRemoved;
        }

        // Reset to zero and recalculate from transactions, in case persistent data has been tampered with.
        m_coins = 0;
        m_tokens = 0;

        // Manually clear items
        foreach (KeyValuePair<string, SaveGameItem> kvp in m_items)
        {
            // Counts are zeroed rather than entries removed, so every loaded item keeps its key
            // while the replay refills the counts.
            kvp.Value.Count = 0;
        }

        m_devices.ForEach(delegate (SaveGameDevice device)
        {
            m_coins += device.coins;
            m_tokens += device.tokens;
        });

        m_transactions.ForEach(delegate(SaveGameTransaction t)
        {
            ProcessTransaction(t);
        });

        LocalLog("PostLoad Completed:");
        LocalLog("  Coins={0}", m_coins);
        LocalLog("  Tokens={0}", m_tokens);
        LocalLog("  Transactions={0}", m_transactions.Count);
    }

    /// <summary>
    /// Formats a random 32-bit value as eight hex digits; for example, -1 formats as FFFFFFFF. It
    /// retries up to 100 times against ids already in the ledger, then falls back to a UUID.
    /// </summary>
    private string GenerateUniqueTransactionId()
    {
        // Use a unique device instance id rather than relying on the time to be accurate
        const int MaxUniqueTransactionAttempts = 100;
        for (int i = 0; i < MaxUniqueTransactionAttempts; ++i)
        {
            string transactionId = UnityEngine.Random.Range(int.MinValue, int.MaxValue).ToString("X8");
            if (m_transactions.Find(delegate(SaveGameTransaction t) { return t.id == transactionId; }) == null)
            {
                return transactionId;
            }
        }

        // Should always return almost instantly, but generate a UUID as a last resort
        return UUIDUtils.GenerateUUID();
    }

    /// <summary>
    /// All three checks run before any total changes, so a rejected transaction alters nothing.
    /// Only negative deltas are checked. Example: 20 coins and 3 tokens with a transaction of -15
    /// coins and -5 tokens fails on tokens, and coins stay 20.
    /// </summary>
    private bool ProcessTransaction(SaveGameTransaction transaction)
    {
        if(transaction.coins < 0 && m_coins + transaction.coins < 0)
        {
            return false;
        }

        if(transaction.tokens < 0 && m_tokens + transaction.tokens < 0)
        {
            return false;
        }

        if(transaction.itemCount < 0 && GetItem(transaction.itemName).Count + transaction.itemCount < 0)
        {
            return false;
        }

        m_coins += transaction.coins;
        m_tokens += transaction.tokens;
        // Currency-only transactions carry no item name. The guard keeps GetItem from being called
        // with it and from creating an item entry.
        if (transaction.itemCount != 0)
        {
            GetItem(transaction.itemName).Count += transaction.itemCount;
        }

        return true;
    }

    /// <summary>
    /// The instance id is a random positive int kept in PlayerPrefs, where 0 means unset;
    /// Random.Range(1, int.MaxValue) never returns 0. Together with the unique device id it picks
    /// the device entry, so clearing PlayerPrefs leads to a new entry.
    /// </summary>
    private SaveGameDevice GetOrCreateCurrentDevice()
    {
        int deviceInstanceId = PlayerPrefs.GetInt("device_instance_id");
        if(deviceInstanceId == 0)
        {
            deviceInstanceId = UnityEngine.Random.Range(1, int.MaxValue);
            PlayerPrefs.SetInt("device_instance_id", deviceInstanceId);
        }

        return GetOrCreateDevice(UUIDUtils.GetUniqueDeviceId(), deviceInstanceId);
    }

    /// <summary>
    /// Both the device id and the instance id must match. Otherwise a new device entry is appended
    /// and returned.
    /// </summary>
    private SaveGameDevice GetOrCreateDevice(string deviceId, int deviceInstanceId)
    {
        SaveGameDevice saveGameDevice = m_devices.Find(delegate(SaveGameDevice d)
        {
            return d.id == deviceId && d.instanceId == deviceInstanceId;
        });
        if(saveGameDevice == null)
        {
            saveGameDevice = new SaveGameDevice();
            saveGameDevice.id = deviceId;
            saveGameDevice.instanceId = deviceInstanceId;

            m_devices.Add(saveGameDevice);
        }
        return saveGameDevice;
    }

    /// <summary>
    /// Because of the Conditional attribute, calls and their argument evaluation are removed unless
    /// LOCAL_DEBUG is defined.
    /// </summary>
    [System.Diagnostics.Conditional("LOCAL_DEBUG")]
    private static void LocalLog(string format, params object[] args)
    {
    }
}
