using UnityEngine;

/// <summary>
/// Something a player carries, e.g. a hat or a passenger. Players accept it by its category and
/// hang it on the model node named nodeName (the player's root when the node is missing).
/// </summary>
public class Attachment : MonoBehaviour
{
	public string attachmentCategory;
	public string nodeName;
}
