using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What a mission starts on: an optional NPC shown first (at npcOffset from the start, after
/// npcSpawnDelay), then the player prefab after playerSpawnDelay with its attachments.
/// </summary>
public class StartingMount : MonoBehaviour
{
	public GameObject npc;
	public bool useDefaultPlayerNPC;
	public Vector2 npcOffset;
	public float npcSpawnDelay;

	public Player playerPrefab;
	public float playerSpawnDelay;
	public List<Attachment> playerAttachments = new List<Attachment>();
}
