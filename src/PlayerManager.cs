using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps one player per type, spawned from the Pool. The Human_Local player is Player.Instance.
/// </summary>
public static class PlayerManager
{
	public enum PlayerType
	{
		Human_Local
	}

	public static Action<Player> PlayerAdded;

	private static Dictionary<PlayerType, Player> s_players = new Dictionary<PlayerType, Player>();

	/// <summary>
	/// Any player of the type already there is removed first.
	/// </summary>
	public static Player SpawnPlayer(Player playerPrefab, PlayerType type, Vector3 position, Quaternion rotation)
	{
		RemovePlayer(type);
		Player player = Pool.Spawn(playerPrefab, position, rotation);
		AddPlayer(type, player);
		return player;
	}

	public static void RemovePlayer(PlayerType type)
	{
		Player player;
		if (s_players.TryGetValue(type, out player))
		{
			s_players.Remove(type);
			if (Player.Instance == player)
			{
				Player.Instance = null;
			}
			if (player)
			{
				Pool.Despawn(player);
			}
		}
	}

	/// <summary>
	/// Spawns playerPrefab in place of oldPlayer, with the same type, the given pose and velocity
	/// and the attachments it accepts. The game camera glides across the change of look-at point.
	/// </summary>
	public static Player ReplacePlayer(Player oldPlayer, Player playerPrefab, Vector3 position, Quaternion rotation, Vector2 velocity)
	{
		PlayerType type = PlayerType.Human_Local;
		foreach (KeyValuePair<PlayerType, Player> pair in s_players)
		{
			if (pair.Value == oldPlayer)
			{
				type = pair.Key;
			}
		}

		Player player = Pool.Spawn(playerPrefab, position, rotation);
		player.Actor.Velocity = velocity;
		oldPlayer.HandOver(player);

		GUIScreen_Game gameScreen = GUIScreen.Get<GUIScreen_Game>();
		if (gameScreen)
		{
			gameScreen.AddPlayerChangeOffset(player.LookAtPos - oldPlayer.LookAtPos);
		}

		RemovePlayer(type);
		AddPlayer(type, player);
		return player;
	}

	private static void AddPlayer(PlayerType type, Player player)
	{
		s_players[type] = player;
		if (type == PlayerType.Human_Local)
		{
			Player.Instance = player;
		}

		if (PlayerAdded != null)
		{
			PlayerAdded(player);
		}
	}
}
