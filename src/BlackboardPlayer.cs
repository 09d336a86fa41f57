using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// One player of a versus game as the blackboards hold them: who they are (sent by their device in
/// its hello) and how they are doing (kept by the server).
/// </summary>
public class BlackboardPlayer
{
	public enum State
	{
		NotReady,
		Ready,
		Loading,
		Loaded,
		Playing,
		Dead
	}

	public enum ConnectionState
	{
		Connected,
		Lost
	}

	public enum PingState
	{
		Low,
		Medium,
		High
	}

	public enum ChallengeStatus
	{
		None,
		Successful,
		Failed
	}

	// Identity
	public int uid;
	public string displayName = string.Empty;
	public string avatarName = string.Empty;
	public string onlinePlayerId = string.Empty;
	// Names of the versus missions this player has unlocked
	public List<string> unlockedMissions = new List<string>();

	// Status
	public State state;
	public ConnectionState connectionState;
	public PingState pingState;
	// Set once the player's device has received the blackboard
	public bool IsNegotiationComplete;

	// Game
	public int points;
	public int placement;
	public ChallengeStatus challengeStatus;
	// Order among those who completed the current challenge, and the points it earned
	public int challengePlacement;
	public int challengePoints;

	public string GetAvatarIconName()
	{
		Item avatarItem = ItemManager.Instance.GetItem("avatar", avatarName);
		return avatarItem ? avatarItem.iconName : ItemManager.Instance.GetItemSet("avatar", "IOS").DefaultItem.iconName;
	}

	public void Write(BinaryWriter writer)
	{
		writer.Write(uid);
		writer.Write(displayName);
		writer.Write(avatarName);
		writer.Write(onlinePlayerId);
		writer.Write(string.Join(",", unlockedMissions));
		writer.Write((byte)state);
		writer.Write((byte)connectionState);
		writer.Write((byte)pingState);
		writer.Write(IsNegotiationComplete);
		writer.Write(points);
		writer.Write(placement);
		writer.Write((byte)challengeStatus);
		writer.Write(challengePlacement);
		writer.Write(challengePoints);
	}

	public void Read(BinaryReader reader)
	{
		uid = reader.ReadInt32();
		displayName = reader.ReadString();
		avatarName = reader.ReadString();
		onlinePlayerId = reader.ReadString();
		unlockedMissions = new List<string>(reader.ReadString().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
		state = (State)reader.ReadByte();
		connectionState = (ConnectionState)reader.ReadByte();
		pingState = (PingState)reader.ReadByte();
		IsNegotiationComplete = reader.ReadBoolean();
		points = reader.ReadInt32();
		placement = reader.ReadInt32();
		challengeStatus = (ChallengeStatus)reader.ReadByte();
		challengePlacement = reader.ReadInt32();
		challengePoints = reader.ReadInt32();
	}
}
