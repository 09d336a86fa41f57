/*
 * Holds one purchase record of coin, token and item amounts under an id, and converts it to and
 * from a Hashtable for save data. Identity is the id alone: Equals and GetHashCode ignore the
 * amounts, so collection lookups match records by id. Merge then overwrites the matched record's
 * amounts with the other record's amounts. ToHashtable writes only non-zero and non-empty values,
 * and FromHashtable reads back whichever keys are present.
 */
using System.Collections;
using System;

/**
 * A transaction is a record of a user's purchase. For example when they receive coins.
 */
public class SaveGameTransaction : ISaveGameElement<SaveGameTransaction>, IEquatable<SaveGameTransaction>
{
    public string id;

    public int coins;

    public int tokens;

    public int itemCount;

    public string itemName = string.Empty;

    public SaveGameTransaction Copy()
    {
        // Every field is an int or an immutable string, so the copy shares no mutable state with
        // this instance.
        return new SaveGameTransaction { id = id, coins = coins, tokens = tokens, itemName = itemName, itemCount = itemCount };
    }

    public bool Merge(SaveGameTransaction other)
    {
        // This assumes other is a merged version of this instance.
        if (id != other.id)
        {
            return false;
        }

        // Returns true only when some amount differs and has been overwritten. For example, coins
        // 10 against other.coins 15 sets coins to 15 and reports true.
        if (coins != other.coins || tokens != other.tokens ||
            itemName != other.itemName || itemCount != other.itemCount)
        {
            coins = other.coins;
            tokens = other.tokens;
            itemName = other.itemName;
            itemCount = other.itemCount;
            return true;
        }

        // No merge
        return false;
    }

    public Hashtable ToHashtable()
    {
        Hashtable hashtable = new Hashtable();
        hashtable["id"] = id;
        // Zero and empty values are left out of the table, so a record with only an id becomes
        // just the "id" entry.
        if (coins != 0)
        {
            hashtable["coins"] = coins;
        }
        if (tokens != 0)
        {
            hashtable["tokens"] = tokens;
        }
        if (!string.IsNullOrEmpty(itemName))
        {
            hashtable["item_name"] = itemName;
        }
        if (itemCount != 0)
        {
            hashtable["item_count"] = itemCount;
        }
        return hashtable;
    }

    public Hashtable ToHashtableWithoutPayload()
    {
        Hashtable hashtable = new Hashtable();
        hashtable["id"] = id;
        return hashtable;
    }

    public void FromHashtable(Hashtable data)
    {
        id = data.GetString("id");
        coins = data.GetInt("coins");
        tokens = data.GetInt("tokens");
        itemName = data.GetString("item_name");
        itemCount = data.GetInt("item_count");
    }

    #region IEquatable

    /**
     * An equatable object is unique solely based on its 'id' field, not by its values. 
     */
    public bool Equals(SaveGameTransaction other)
    {
        return id == other.id;
    }

    public override bool Equals(object other)
    {
        return other is SaveGameTransaction ? Equals((SaveGameTransaction)other) : base.Equals(other);
    }

    public override int GetHashCode()
    {
        // The hash uses only the id, which keeps it consistent with Equals; a null id hashes to 0.
        return id != null ? id.GetHashCode() : 0;
    }

    #endregion

    public override string ToString()
    {
        string str = id;
        if (coins != 0)
        {
            str += string.Format(", {0} coins", coins);
        }

        if (tokens != 0)
        {
            str += string.Format(", {0} tokens", tokens);
        }

        if (!string.IsNullOrEmpty(itemName))
        {
            // The item count is printed only next to a non-empty item name. For example, id "t1"
            // with 50 coins and 2 of "sword" gives "t1, 50 coins, sword 2".
            str += string.Format(", {0} {1}", itemName, itemCount);
        }

        return str;
    }
}
