using UnityEngine;

public class Translator : MonoBehaviour 
{	
    public Vector3 velocity;
	
	// Update is called once per frame
	void Update() 
    {
        // Scaled by frame time, so velocity is in world units per second.
        transform.position += velocity * Time.deltaTime;
    }
}
