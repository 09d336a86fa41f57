using UnityEngine;

/** Player crossed checkpoint - award bonus, bonus time and ticker */
public class Checkpoint : MonoBehaviour 
{
	#region MonoBehaviour

	// Default
	void OnEnable()
	{
		// Cleared on every enable, so a re-enabled checkpoint can award points again.
		m_passed = false;
	}

	void FixedUpdate()
	{
		if( m_passed == false && Player.Instance != null )
		{
			// Lazy "just farther than" position check
			if( Player.Instance.transform.position.x >= transform.position.x )
			{
				m_passed = true;

				Singleton<StuntManager>.Instance.AddScore( 2500, "Checkpoint!", 1, false);
			}
		}
	}
	#endregion

	#region Public
	public int		timeIncrement = 10;
	#endregion

	#region Private

	bool			m_passed;
	#endregion 



}
