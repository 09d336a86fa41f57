using UnityEngine;

// Overloaded store manager for Amazon store
// At the moment this just uses the none functionality
public class StoreManager_Amazon : StoreManager_None {
}
