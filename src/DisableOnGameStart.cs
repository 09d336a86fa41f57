using UnityEngine;
using System.Collections.Generic;

/** Disable referenced children/components to be enabled only on game start */
public class DisableOnGameStart : MonoBehaviour 
{
	#region MonoBehaviour

	void OnGameLoadScreenOpened( GUIScreen screen )
	{
		// Emission is stopped here and turned back on in OnEnable.
		particles.ForEach( p => p.enableEmission = false );
		sounds.ForEach( s => s.StopSound() );
	}

	void OnPlayerSpawned( Player player )
	{
		// Lazy as playing time is based on Update
		Invoke("Deactivate", 0.0f);
	}

	void Deactivate()
	{
		// Disable us!
		gameObject.SetActive(false);
	}

	void OnEnable()
	{
		particles.ForEach( p => p.enableEmission = true );

		// Event registration
		GUIScreen.Get<GUIScreen_GameLoad>().Opened += OnGameLoadScreenOpened;
		Mission.PlayerSpawned += OnPlayerSpawned;
	}

	void OnDisable()
	{
		// Mirrors the subscriptions in OnEnable, so handlers are never added twice.
		GUIScreen.Get<GUIScreen_GameLoad>().Opened -= OnGameLoadScreenOpened;
		Mission.PlayerSpawned -= OnPlayerSpawned;
	}
	#endregion

	#region Public
	public List<ParticleSystem>		particles;
	public List<SoundEffect>		sounds;
	#endregion

	#region Private
	#endregion 

}
