using System.Collections;

/// <summary>
/// A piece of save game data that can be copied, merged with another copy and (de)serialised.
/// </summary>
public interface ISaveGameElement<T>
{
	T Copy();
	// Returns true when the merge changed this element.
	bool Merge(T other);
	Hashtable ToHashtable();
	void FromHashtable(Hashtable data);
}
