/*
 * Relays animation events on the model to its Guard, for shots and footsteps.
 */
using UnityEngine;

public class GuardAnimationEvents : MonoBehaviour {

	public Guard guard;
	
	public void OnShoot ()
	{
		guard.OnShoot();
	}

	public void Footstep ()
	{
		guard.DoFootStepSound();
	}

}
