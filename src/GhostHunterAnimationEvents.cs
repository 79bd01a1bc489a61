/*
 * Forwards animation events from the animated model to its linked GhostHunter.
 */
using UnityEngine;

public class GhostHunterAnimationEvents : MonoBehaviour {

	public GhostHunter ghostHunter;
	
	public void OnShoot ()
	{
		ghostHunter.OnShoot();
	}

	public void Footstep ()
	{
		ghostHunter.DoFootStepSound();
	}
}
