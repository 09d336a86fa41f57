using System.Collections;

/// <summary>
/// A ISaveGameElement subclass, representing a starting mount inside a SaveGameMission.
/// All instances of the SaveGameMission class will have correctly initialized SaveGameStartingMount instances as their starting mounts.
/// </summary>
public class SaveGameStartingMount : ISaveGameElement<SaveGameStartingMount> {
	
	public SaveGameStartingMount() {
		Id = string.Empty;
		IsFinalised = false;
	}
	public SaveGameStartingMount(string id) {
		Id = id;
		IsFinalised = false;
	}
	
	/// <summary>
	/// The starting mount's ID, which corresponds to a startingmountinfo file in Resources/Data/StartingMounts.
	/// </summary>
	public string Id { get; set; }
	
	/// <summary>
	/// Whether the player has viewed the starting mount info dialog.
	/// </summary>
	public bool IsFinalised { get; set; }
	
	public SaveGameStartingMount Copy() {
		return new SaveGameStartingMount() {
			Id = Id,
			IsFinalised = IsFinalised
		};
	}
	
	public bool Merge(SaveGameStartingMount other) {
		// Mounts with different ids are left alone and report no change.
		if (other.Id != Id) {
			return false;
		}
		
		bool otherIsGreater = false;
		// Finalised can only move from false to true in a merge, so a viewed starting mount stays
		// viewed after syncing with any copy.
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
		// These casts throw on a missing or wrongly typed key, so stored data must always hold
		// both fields.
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
