/*
 * Kills a guard or the zombie found in this trigger while the parent's doorClose animation is
 * playing. Entering, staying and leaving all run the same check.
 */
using UnityEngine;

public class KillerDoor : MonoBehaviour {
	
	Animation door;
	
	// Use this for initialization
	void Start () {
		door = GetComponentInParent<Animation>();
	}
	
	void OnTriggerStay (Collider collision)
	{
		CheckIfKilled(collision);
	}
	
	void OnTriggerEnter (Collider collision)
	{
		CheckIfKilled(collision);
	}
	
	void OnTriggerExit (Collider collision)
	{
		CheckIfKilled(collision);
	}
	
	void CheckIfKilled (Collider collision)
	{
		if (door.IsPlaying("doorClose"))
		{
			if (collision.transform.tag == "Guard")
			{
				Debug.Log ("DOOR KILL GUARD");
				// The object's tag decides which component is fetched; Die is called by name after
				// 0.25 s.
				collision.transform.GetComponent<Guard>().Invoke("Die", 0.25f);
			}
			else if (collision.transform.tag == "Zombie")
			{
				Debug.Log ("DOOR KILL ZOMBIE");
				collision.transform.GetComponent<ZombieMovement>().Invoke("Die", 0.25f);
			}
		}
	}
	
}
