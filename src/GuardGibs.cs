/*
 * On spawn, every child rigidbody gets an explosion force from a point just above and left of the
 * root, scattering the pieces.
 */
using UnityEngine;

public class GuardGibs : MonoBehaviour {

	Rigidbody[] gibs;

	// Use this for initialization
	void Start () {
		gibs = GetComponentsInChildren<Rigidbody>();
		foreach (Rigidbody gib in gibs)
		{
			gib.AddExplosionForce(300, transform.position + Vector3.up*1 + Vector3.left*0.2f, 3);
		}
	}
}
