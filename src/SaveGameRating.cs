/*
 * Holds one mission rating, where 0 means no rating, plus a flag for whether it still has to be
 * sent to the server; Merge decides which copy's value and flag survive.
 */
using System.Collections;

public class SaveGameRating : ISaveGameElement<SaveGameRating>
{
	private const int InvalidValue=0;
	private int m_value;
	public SaveGameRating()
	{
		m_value=InvalidValue;
		RequiresSubmit=false;
	}
	
	public int Value
	{
		get {return m_value;}
		// Only a real change flags the rating for submission, so setting the same value again
		// leaves the flag as it was.
		set
		{
			if(value!=m_value)
			{
				m_value=value;
				RequiresSubmit=true;
			}
		}
	}

	public bool RequiresSubmit
	{
		get;
		set;
	}
	
	public SaveGameRating Copy()
	{
		return new SaveGameRating()
		{
			m_value=m_value,
			RequiresSubmit =RequiresSubmit
		};
	}
	
	/// <summary>
	/// A pending rating here gives way only to a submitted, non-zero, different one: here 3 pending
	/// and other 4 submitted gives 4, not pending, true. A non-pending rating here takes any
	/// pending other.
	/// </summary>
	public bool Merge(SaveGameRating other)
	{
		if(RequiresSubmit)
		{
			if(!other.RequiresSubmit&&other.Value!=InvalidValue&&other.Value!=Value)
			{
				m_value=other.Value;
				RequiresSubmit=false;
				return true;
			}
		}
		else
		{
			if(other.RequiresSubmit)
			{
				m_value=other.Value;
				RequiresSubmit=true;
				return true;
			}
		}
		return false;
	}
	public Hashtable ToHashtable() {
		Hashtable ret = new Hashtable();
		ret["value"]=m_value;
		ret["requires_submit"]=RequiresSubmit;
		return ret;
	}
	
	public void FromHashtable(Hashtable data) {
		m_value=HashtableUtils.GetInt(data,"value");
		RequiresSubmit=HashtableUtils.GetBool(data,"requires_submit");
	}
	

	
	public override string ToString() {
		string ret = (m_value==0)?"invalid":m_value.ToString();
        
		if (RequiresSubmit) {                        
			ret += " (not yet submitted)";                                           
		}
        
		return  ret;                                     
	}
}
