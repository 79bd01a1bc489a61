/*
 * Moves the bullet each frame by b_velocity along its own local axes, since Translate defaults to
 * self space. Any collision destroys it, after first calling KillByDeathField on a zombie, guard
 * or scientist.
 */
using UnityEngine;

public class Turret_Bullet : MonoBehaviour {

	public Vector3 b_velocity;

	// Update is called once per frame
	void Update () {
		transform.Translate(b_velocity * Time.deltaTime);
	}

	void OnCollisionEnter (Collision collision)
	{
		if (collision.transform.tag == "Zombie" || collision.transform.tag == "Guard" || collision.transform.tag == "Scientist")
		{
			collision.transform.SendMessage("KillByDeathField");
		}
		Destroy (gameObject);
	}

}
