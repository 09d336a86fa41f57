using UnityEngine;

/// <summary>
/// Tells where the game keeps its files; each platform has its own subclass.
/// </summary>
public abstract class FileManager : MonoBehaviour
{
	public static FileManager Instance;

	public abstract string LocalDocumentsPath { get; }

	protected virtual void Awake()
	{
		Instance = this;
	}
}
