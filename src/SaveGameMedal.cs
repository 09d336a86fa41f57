using System.Collections;

/// <summary>
/// A ISaveGameElement subclass, representing a medal inside a SaveGameMission.
/// All instances of the SaveGameMission class will have correctly initialized SaveGameMedal instances as their medals.
/// </summary>
public class SaveGameMedal : ISaveGameElement<SaveGameMedal> {
	
	public SaveGameMedal() {
		Id = string.Empty;
		IsFinalised = false;
	}
	public SaveGameMedal(string id) {
		Id = id;
		IsFinalised = false;
	}
	
	/// <summary>
	/// The medal's ID, which corresponds to a medalinfo file in Resources/Data/Medals.
	/// </summary>
	public string Id { get; set; }
	
	/// <summary>
	/// Whether the player has viewed the medal info dialog.
	/// </summary>
	public bool IsFinalised { get; set; }
	
	public SaveGameMedal Copy() {
		return new SaveGameMedal() {
			Id = Id,
			IsFinalised = IsFinalised
		};
	}
	
	/// <summary>
	/// Medals with different ids are never merged; the call returns false and leaves this medal
	/// unchanged.
	/// </summary>
	public bool Merge(SaveGameMedal other) {
		if (other.Id != Id) {
			return false;
		}
		
		bool otherIsGreater = false;
		// Finalised only moves from false to true, so a merge can mark a medal viewed but never
		// un-view it, whichever side is merged into which.
		if (other.IsFinalised && !IsFinalised) {
			IsFinalised = true;
			otherIsGreater = true;
		}
		
		return otherIsGreater;
	}
	
	
	
	public Hashtable ToHashtable() {
		Hashtable ret = new Hashtable();
		ret["id"] = Id;
		ret["is_finalised"] = IsFinalised;
		return ret;
	}
	
	public void FromHashtable(Hashtable data) {
		// Direct casts throw if either key is missing or holds another type, unlike the
		// HashtableUtils reads used elsewhere.
		Id = (string)data["id"];
		IsFinalised = (bool)data["is_finalised"];
	}
	
	public override string ToString() {
		string ret = "  " + Id;
		if (IsFinalised) {
			ret += " *";
		}
		return ret;
	}
}
