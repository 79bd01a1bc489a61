/*
 * While activated, sends KillByDeathField to Zombie- and Guard-tagged colliders inside the
 * trigger, on entry and on every stay callback; SwitchOn starts the particle gas.
 */
using UnityEngine;

public class DeathGas : MonoBehaviour
{
	ParticleSystem gas;

	bool activated;

	void Start ()
	{
		gas = GetComponentInChildren< ParticleSystem >();
	}
	
	public void SwitchOn()
	{
		CancelInvoke();
		activated = true;
		gas.Play();
	}
	
	public void SwitchOff()
	{
		// The gas stops at once but stays lethal for two more seconds; a SwitchOn within that
		// window cancels the pending Deactivate.
		Invoke( "Deactivate", 2.0f );
		gas.Stop();
	}
	
	void OnTriggerEnter( Collider other )
	{
		if ( other.tag == "Zombie" || other.tag == "Guard" )
		{
			if ( activated )
			{
				Debug.Log ( "KillByDeathField" );
				other.SendMessage( "KillByDeathField" );
			}
		}
	}
	
	void OnTriggerStay( Collider other )
	{
		if ( other.tag == "Zombie" || other.tag == "Guard" )
		{
			if ( activated )
			{
				Debug.Log ( "KillByDeathField" );
				other.SendMessage( "KillByDeathField" );
			}
		}
	}

	void Deactivate ()
	{
		activated = false;
	}
}
