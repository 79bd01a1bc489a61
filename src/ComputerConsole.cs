/*
 * Turns a trigger volume into a switch that a Ghost-tagged collider, or a Scientist-tagged one
 * when forScientistUse is set, holds on by standing inside it. Entering schedules Activate after
 * activationDelay and flashes the screen texture meanwhile. Activate sends SwitchOn to the targets
 * once all linkedActivators report active, and leaving cancels pending calls and sends SwitchOff.
 * With oneTimeActivation the first activation latches, so later exits neither switch targets off
 * nor reset the texture.
 */
using UnityEngine;

public class ComputerConsole : MonoBehaviour
{
	public GameObject[] targets;
	
	public Texture2D deactivatedTexture, activatedTexture;
	public Texture2D deactivatedTexture_scientist, activatedTexture_scientist;
	private Renderer renderer;
	public AudioClip onSound, offSound;

	public bool oneTimeActivation;
	/// <summary>
	/// Set by the first Activate when oneTimeActivation is on; once true, Activate and
	/// OnTriggerExit leave targets, texture and sound untouched.
	/// </summary>
	private bool oneTimeActivated;
	
	public float activationDelay;

	public Transform[] linkedActivators;
	
	/// <summary>
	/// Written only inside Activate's target loop, so it becomes true only when targets is
	/// non-empty, even when the SwitchOn send was withheld.
	/// </summary>
	private bool activated;
	public bool forScientistUse;

	void Start()
	{
		renderer = GetComponentInChildren<Renderer>();
		// Only scientist consoles set a starting texture here; ghost consoles keep the material's
		// own texture until Activate or an exit changes it.
		if ( forScientistUse )
			renderer.material.mainTexture = deactivatedTexture_scientist;
	}
	
	void OnTriggerEnter( Collider other )
	{
		if ( other.tag == "Ghost" && !forScientistUse )
		{
			Invoke ( "Activate", activationDelay );
			// Flashing runs only while a real delay is pending and the console has not latched;
			// CancelInvoke in Activate or OnTriggerExit stops it.
			if ( activationDelay > 0 && !oneTimeActivated )
				InvokeRepeating( "FlashTimer", 0.15f, 0.15f );
			other.GetComponent< GhostMovement >().BeginUsingComputerConsole( this.transform.position );
		}
		else if ( other.tag == "Scientist" && forScientistUse )
		{
			Invoke( "Activate", activationDelay );
			if ( activationDelay > 0 && !oneTimeActivated )
				InvokeRepeating( "FlashTimer", 0.15f, 0.15f );
		}
	}
	
	void OnTriggerExit( Collider other )
	{
		if ( other.tag == "Ghost" && !forScientistUse )
		{
			foreach( GameObject target in targets )
			{
				if ( !oneTimeActivated )
					target.SendMessage( "SwitchOff" );
			}
			// Cancels both a pending Activate and FlashTimer, so leaving before activationDelay
			// elapses activates nothing.
			CancelInvoke();
			if ( !oneTimeActivated )
			{
				renderer.material.mainTexture = deactivatedTexture;
				audio.PlayOneShot( offSound );
				activated = false;
			}
			other.GetComponent< GhostMovement >().StopUsingComputerConsole();
		}
		else if ( other.tag == "Scientist" && forScientistUse )
		{
			foreach( GameObject target in targets )
			{
				if ( !oneTimeActivated )
					target.SendMessage( "SwitchOff" );
			}
			
			CancelInvoke();
			if ( !oneTimeActivated )
			{
				renderer.material.mainTexture = deactivatedTexture_scientist;
				audio.PlayOneShot( offSound );
				activated = false;
			}
		}
	}
	
	void Activate()
	{
		CancelInvoke();
		foreach( GameObject target in targets )
		{
			if ( !oneTimeActivated )
			{
				// With two linked activators of which one is active, the check returns false and
				// no SwitchOn is sent, yet activated is still set.
				if ( CheckIfAllLinkedAreActive() == true )
					target.SendMessage( "SwitchOn" );
				activated = true;
			}
		}

		if ( !oneTimeActivated )
		{	
			if ( !forScientistUse )
				renderer.material.mainTexture = activatedTexture;
			else
				renderer.material.mainTexture = activatedTexture_scientist;
		
			audio.PlayOneShot( onSound );
		}
		if ( oneTimeActivation )
			oneTimeActivated = true;
	}

	/// <summary>
	/// Swaps the current texture for its partner every 0.15 seconds; a texture matching none of the
	/// four is left as is.
	/// </summary>
	void FlashTimer()
	{
		if ( renderer.material.mainTexture == activatedTexture )
			renderer.material.mainTexture = deactivatedTexture;
		else if ( renderer.material.mainTexture == deactivatedTexture )
			renderer.material.mainTexture = activatedTexture;
		else if ( renderer.material.mainTexture == activatedTexture_scientist )
			renderer.material.mainTexture = deactivatedTexture_scientist;
		else if ( renderer.material.mainTexture == deactivatedTexture_scientist )
			renderer.material.mainTexture = activatedTexture_scientist;
	}

	public bool GetActivated()
	{
		return activated;
	}
	
	bool CheckIfAllLinkedAreActive()
	{
		// Counts entries carrying an active GroundSwitch or ComputerConsole; for example, 3 linked
		// with 3 active gives 3 >= 3 and returns true. An empty array sets no condition, so it
		// returns true.
		int numLinked = linkedActivators.Length;
		int numActive = 0;
		if ( numLinked > 0 )
		{
			//ground switches and computer consoles are stored in the same array,
			//so check each activator for both
			foreach( Transform activator in linkedActivators )
			{
				if ( activator.GetComponent< GroundSwitch >() != null &&
					activator.GetComponent< GroundSwitch >().GetActivated() == true )
					{
						numActive ++;
					}
				if ( activator.GetComponent< ComputerConsole >() != null &&
					activator.GetComponent< ComputerConsole >().GetActivated() == true )
					{
						numActive ++;
					}
			}
			
			if ( numActive >= numLinked )
				return true;
			else
				return false;
		}
		else
			return true;	//need to return true if there's not 
							//linked activators in the array
	}
}
