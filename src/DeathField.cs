/*
 * Kills anything entering the trigger, except Ghost- and Gib-tagged colliders, by sending it
 * KillByDeathField, and shows or hides its collider and child renderers as it is switched.
 * SwitchOn moves the field away from its starting state and SwitchOff back toward it, and only the
 * return to the starting state waits delayBeforeTurnBackOn.
 */
using UnityEngine;

public class DeathField : MonoBehaviour
{
	public bool startsActivated = true;
	public float delayBeforeTurnBackOn = 1;
	
	private bool activated;
	
	private Renderer[] r;
	
	public AudioClip zapSound;
	
	void Start()
	{
		r = GetComponentsInChildren< Renderer >();
		
		if ( startsActivated )
			Activate( false );
		else
			Deactivate( false );
	}

	
	void OnTriggerEnter( Collider other )
	{
		if ( other.tag != "Ghost" && other.tag != "Gib" )
		{
			audio.PlayOneShot( zapSound );
			Debug.Log ( "KillByDeathField" );
			other.SendMessage( "KillByDeathField" );
		} 
	}
	
	public void SwitchOn()
	{
		if ( !activated && startsActivated == false )
			Activate();
		else if ( activated && startsActivated == true )
			Deactivate();
	}
	
	public void SwitchOff()
	{
		if ( activated && startsActivated == false )
			Deactivate();
		else if ( !activated && startsActivated == true )
			Activate ();
	}
	
	void Activate( bool useDelay = true )
	{
		CancelInvoke();
		// The flag flips immediately while the collider and renderers may follow after the delay;
		// CancelInvoke drops any pending opposite change.
		activated = true;
		if ( useDelay && startsActivated)
			Invoke( "TurnOnAfterDelay", delayBeforeTurnBackOn);
		else
			TurnOnAfterDelay();
	}
	
	void TurnOnAfterDelay()
	{
		GetComponent< BoxCollider >().enabled = true;
		foreach( Renderer _r in r )
			_r.enabled = true;
	}
	
	void Deactivate( bool useDelay = true )
	{
		CancelInvoke();
		activated = false;
		if ( !startsActivated && useDelay )
			Invoke( "TurnOffAfterDelay", delayBeforeTurnBackOn );
		else
			TurnOffAfterDelay();
	}
	
	void TurnOffAfterDelay()
	{
		GetComponent< BoxCollider >().enabled = false;
		foreach( Renderer _r in r )
			_r.enabled = false;
	}
}
