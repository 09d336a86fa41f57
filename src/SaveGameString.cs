/*
 * Keyed string entry with a timestamp, stored and merged as one element of a save game; equality,
 * hash and ordering go by key alone, while Merge keeps whichever value is newer.
 */
using System;
using System.Collections;

public class SaveGameString : ISaveGameElement<SaveGameString>, System.IComparable, IEquatable<SaveGameString>
{
	public string	key;
	public string	value;
	public int		timestamp;
	
	public SaveGameString() { }
	
	public SaveGameString Copy()
	{
		return new SaveGameString()
		{
			key			= key,
			value		= value,
			timestamp	= timestamp
		};
	}
	
	/// <summary>
	/// Only a strictly greater timestamp replaces the value, so on equal timestamps this side's
	/// value stays and false is returned; the key is never changed.
	/// </summary>
	public bool Merge(SaveGameString other)
	{
		if (other.timestamp > timestamp)
		{
			value		= other.value;
			timestamp	= other.timestamp;
			return true;
		}
		return false;
	}
	
	public Hashtable ToHashtable()
	{
		Hashtable ret			= new Hashtable();
		ret["key"]				= key;
		ret["value"]			= value;
		ret["timestamp"]		= timestamp;
		return ret;
	}
	
	public void FromHashtable(Hashtable data)
	{
		key						= HashtableUtils.GetString(data, "key");
		value					= HashtableUtils.GetString(data, "value");
		timestamp				= HashtableUtils.GetInt(data, "timestamp");
	}
	
	public bool Equals(SaveGameString other)
	{
		return key == other.key;
	}

	public override bool Equals(object other) 
	{
		if (other is SaveGameString) 
		{
			return Equals((SaveGameString)other);
		}
		return base.Equals(other);
	}
	
	public override int GetHashCode() 
	{
		return key != null ? key.GetHashCode() : 0;
	}
	
	/// <summary>
	/// A null or non-SaveGameString argument returns 1, placing it before this one; otherwise the
	/// keys decide.
	/// </summary>
	public int CompareTo(object obj)
	{
		SaveGameString other	= obj as SaveGameString;
		
		if (other == null)
		{
			return 1;
		}
		
		return key.CompareTo(other.key);
	}
	
	public override string ToString()
	{
		return StringUtils.Concat(key, ": ", value, " (", timestamp.ToString(), ")");
	}
}
