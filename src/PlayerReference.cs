using UnityEngine;

/// <summary>
/// A loadable set of prefabs for one player type: the player, the NPC that stands in for it at a
/// mission start, and the attachment it starts with.
/// </summary>
public class PlayerReference : MonoBehaviour
{
	public Player playerPrefab;
	public GameObject npcPrefab;
	public Attachment playerAttachment;
}
