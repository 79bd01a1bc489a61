/*
 * Forwards animation events from the zombie model to the ZombieMovement on a parent object, which
 * Start finds once.
 */
using UnityEngine;

public class ZombieAnimator : MonoBehaviour {

	ZombieMovement zombie;

	void Start(){
		zombie = GetComponentInParent<ZombieMovement>();
	}

	public void AttackHitFrame(){
		zombie.AttackHitFrame();
	}

	public void Footstep(){
		zombie.DoFootstepSound();
	}

	public void PostAttackSound(){
		zombie.PostAttackSound();
	}
}
