using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// A ISaveGameElement subclass, representing a mission inside a SaveGame.
/// All instances of the SaveGame class will have correctly initialized SaveGameMission instances as their missions.
/// </summary>
public class SaveGameMission : ISaveGameElement<SaveGameMission>, IEquatable<SaveGameMission> {
	
	// Private properties
	string				m_id;
	SaveGameLeaderboard	m_leaderboard = new SaveGameLeaderboard();
	List<SaveGameMedal> m_medals = new List<SaveGameMedal>();
	List<SaveGameStartingMount> m_startingMounts = new List<SaveGameStartingMount>();
	int					m_bestDistance;
	public SaveGameRating m_rating=new SaveGameRating();
	
	
	public SaveGameMission() { }
	
	public SaveGameMission(string missionId, LeaderboardUnits units, LeaderboardSorting sorting) {
		m_id = missionId;
		m_leaderboard.Units = units;
		m_leaderboard.Sorting = sorting;
	}
	
	/// <summary>
	/// The mission's leaderboard.
	/// </summary>
	public SaveGameLeaderboard Leaderboard { get { return m_leaderboard; } }
	
	/// <summary>
	/// The mission's medals.
	/// </summary>
	public List<SaveGameMedal> Medals { get { return m_medals; } }

	/// <summary>
	/// The mission's starting mounts.
	/// </summary>
	public List<SaveGameStartingMount> StartingMounts { get { return m_startingMounts; } }

	/// <summary>
	/// The player's best distance in this mission.
	/// </summary>
	public int BestDistance {
		get { return m_bestDistance; }
		set { m_bestDistance = value; }
	}
	
	/// <summary>
	/// The player's rating for this mission.
	/// </summary>
	public int Rating {
		get {
			return m_rating.Value;
		}
		set {
			m_rating.Value=value;
		}
	}
	
	/// <summary>
	/// True if this mission requires the mission rating to be submitted to the server.
	/// </summary>
	public bool RatingRequiresSubmit {
		get {
			return m_rating.RequiresSubmit;
		}
		set {
			m_rating.RequiresSubmit=value;
		}
	}
	
	public string Id { get { return m_id; } }
	
	
	/// <summary>
	/// Returns a copy of this mission save game.
	/// </summary>
	public SaveGameMission Copy() {
		// The constructor already sets id, units and sorting; the leaderboard is then replaced by
		// a full copy so entries come across too.
		SaveGameMission copy = new SaveGameMission(m_id, m_leaderboard.Units, m_leaderboard.Sorting);
		copy.m_id = m_id;
		copy.m_leaderboard = Leaderboard.Copy();
		copy.m_medals = new List<SaveGameMedal>();
		// Each medal and starting mount is copied too, so finalising one on the copy leaves the
		// source mission as it was.
		copy.m_medals.AddRange(m_medals.ConvertAll(m => m.Copy()));
		copy.m_startingMounts = new List<SaveGameStartingMount>();
		copy.m_startingMounts.AddRange(m_startingMounts.ConvertAll(m => m.Copy()));
		copy.m_bestDistance = m_bestDistance;
		copy.m_rating=m_rating.Copy();
		return copy;
	}
	
	/// <summary>
	/// Merges the other mission with this mission, and returns true if the merge resulted in a change.
	/// </summary>
	public bool Merge(SaveGameMission other) {
		// Each part is merged in turn and the results are OR-ed, so the result is true if any
		// single part changed.
		bool ret = false;
		
		//	Merge leaderboards
		ret |= Leaderboard.Merge(other.Leaderboard);
		
		//	Merge medals
		foreach (SaveGameMedal otherMedal in other.m_medals) {
			// Medals are matched by id; the first local medal with that id takes the merge.
			SaveGameMedal thisMedal = m_medals.Find(m => m.Id == otherMedal.Id);
			if (thisMedal == null) {
				// An unmatched medal with an empty id is skipped, so blank entries from the other
				// save never get added.
				if (string.IsNullOrEmpty(otherMedal.Id)) {
					continue;
				}
				// New medals are copied so later changes to this mission do not reach into the
				// other save.
				m_medals.Add(otherMedal.Copy());
				ret = true;
			} else {
				ret |= thisMedal.Merge(otherMedal);
			}
		}
		
		//	Merge starting mounts
		foreach (SaveGameStartingMount otherStartingMount in other.m_startingMounts) {
			SaveGameStartingMount thisStartingMount = m_startingMounts.Find(m => m.Id == otherStartingMount.Id);
			if (thisStartingMount == null) {
				if (string.IsNullOrEmpty(otherStartingMount.Id)) {
					continue;
				}
				m_startingMounts.Add(otherStartingMount.Copy());
				ret = true;
			} else {
				ret |= thisStartingMount.Merge(otherStartingMount);
			}
		}
		
		//	Merge best distance
		if (other.m_bestDistance > m_bestDistance) {
			ret = true;
			m_bestDistance = other.m_bestDistance;
		}
		
		//	Set rating
		ret |= m_rating.Merge(other.m_rating);
		
		return ret;
	}
	
	
	public Hashtable ToHashtable() {
		Hashtable ret = new Hashtable();
		ret["id"] = m_id;
		ret["leaderboard"] = Leaderboard.ToHashtable();
		ret["medals"] = SaveGameUtils.ListToArrayList(m_medals);
		ret["starting_mounts"] = SaveGameUtils.ListToArrayList(m_startingMounts);
		ret["best_distance"] = m_bestDistance;
		ret["rating"]=m_rating.ToHashtable();
		return ret;
	}
	
	public void FromHashtable(Hashtable data) {
		m_id = HashtableUtils.GetString(data, "id");
		m_leaderboard.FromHashtable(HashtableUtils.GetHashtable(data, "leaderboard"));
		// Medals and starting mounts are filled into the existing lists rather than new ones.
		SaveGameUtils.ListFromArrayList<SaveGameMedal>(m_medals, HashtableUtils.GetArrayList(data, "medals"));
		SaveGameUtils.ListFromArrayList<SaveGameStartingMount>(m_startingMounts, HashtableUtils.GetArrayList(data, "starting_mounts"));
		m_bestDistance = HashtableUtils.GetInt(data, "best_distance");
		m_rating.FromHashtable(HashtableUtils.GetHashtable(data, "rating"));
	}
	
	/// <summary>
	/// Missions compare equal by id alone, matching the hash code, so two missions with the same id
	/// but different progress count as the same.
	/// </summary>
	public bool Equals(SaveGameMission other) {
		return m_id == other.m_id;
	}
	
	public override bool Equals(object other) {
		if (other is SaveGameMission) {
			return Equals((SaveGameMission)other);
		}
		return base.Equals(other);
	}
	
	public override int GetHashCode() {
		return m_id != null ? m_id.GetHashCode() : 0;
	}
	
	public override string ToString() {
		StringBuilder ret = new StringBuilder();
		ret.Append(m_id).Append(":\n");
		
		ret.Append(Leaderboard.ToString());
		
		ret.Append("  ").Append("[Medals]\n");
		if (m_medals.Count > 0) {
			foreach (SaveGameMedal medal in m_medals) {
				ret.Append("  ").Append("  ").Append(medal.ToString()).Append("\n");
			}
		} else {
			ret.Append("  ").Append("  ").Append("<no entries>\n");
		}
		
		ret.Append("  ").Append("[Starting Mounts]\n");
		if (m_startingMounts.Count > 0) {
			foreach (SaveGameStartingMount startingMount in m_startingMounts) {
				ret.Append("  ").Append("  ").Append(startingMount.ToString()).Append("\n");
			}
		} else {
			ret.Append("  ").Append("  ").Append("<no entries>\n");
		}
		
		ret.Append("  ").Append("[Best Distance] ").Append(m_bestDistance.ToString()).Append("\n");
		ret.Append("  ").Append("[Rating] ").Append(m_rating.ToString()).Append("\n");
		
		return ret.ToString();
	}
}
