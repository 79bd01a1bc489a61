/*
 * Makes the zombie invincible for invincibilityTime seconds when it enters this trigger and is not
 * already invincible.
 */
using UnityEngine;

public class VendingMachine : MonoBehaviour {

	ZombieMovement zombie;

	public float invincibilityTime = 10;

	// Use this for initialization
	void Start () {
		zombie = FindObjectOfType<ZombieMovement>();
	}
	
	void OnTriggerEnter (Collider other) {
		if (other.tag == "Zombie" && !zombie.invincible)
		{
			zombie.SetInvincible(invincibilityTime);
		}
	}
}
