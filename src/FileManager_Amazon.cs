using UnityEngine;

// This class implements file saving/loading for Amazon using local storage
public class FileManager_Amazon : FileManager_Local {
}
