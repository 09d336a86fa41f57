using UnityEngine;

// Keeps files in the app's persistent data folder on the device
public class FileManager_Local : FileManager
{
	public override string LocalDocumentsPath
	{
		get { return Application.persistentDataPath; }
	}
}
