/*
 * Moves the player's ghost from input axes taken relative to the camera, applying each step
 * through its Rigidbody. Trigger contacts drive the rest: external walls push it back along its
 * last step, and internal walls start a one-unit phase through. Guards and scientists get spooked,
 * and the spook animation and face stay until half a second passes without a spook. LoseHP takes
 * guard shots, and at zero hp the ghost reports a lost level to GameController before it is
 * destroyed.
 */
using UnityEngine;
using System.Collections;

public class GhostMovement : MonoBehaviour {

	public float speed = 5;
	Vector3 lastPosition;
	/// <summary>
	/// Holds the last free movement step; it is reversed while in an external wall and used as the
	/// phase direction, and it keeps its value while movement is blocked.
	/// </summary>
	Vector3 lastVector;
	public float phaseTime = 0.5f;

	public Animator anim;

	public GhostFace ghostFace;

	bool inExternalWall;
	bool phasingThroughWall;

	float yOffset;
	float timeSinceLastSpook;

	Vector3 computerConsolePosition = Vector3.zero;
	bool usingComputerConsole;

	public Transform deathPrefab;

	//timers

	float spookImmobileTimer;

	int hp = 5;

	public float scientistSpookImmobilityTime = 0.75f;

	[HideInInspector]
	public Vector3 respawnPosition = Vector3.zero;
	
	// Update is called once per frame
	void Update () 
	{
		timeSinceLastSpook+=Time.deltaTime;

		if (spookImmobileTimer>0)
		{
			spookImmobileTimer-=Time.deltaTime;
		}

		// Clears the spook visuals half a second after the latest spook; staying in a guard's
		// trigger keeps resetting the timer through SpookGuard.
		if(timeSinceLastSpook>0.5f)
		{
			anim.SetBool("spooking", false);
			ghostFace.ShowNormalFace();
		}
	
		lastPosition = rigidbody.position;

		Transform cam = Camera.main.transform; 
		Vector3 forward = cam.TransformDirection(Vector3.forward); 
		forward.y = 0; 
		forward = forward.normalized; 

		// The horizontal perpendicular of forward: a camera facing +z gives right = +x.
		Vector3 right = new Vector3(forward.z, 0, -forward.x); 

		float horizontalMove = Input.GetAxis("GhostHorizontal") * Time.deltaTime * speed; 
		float verticalMove = Input.GetAxis("GhostVertical") * Time.deltaTime * speed; 
		Vector3 direction = horizontalMove * right + verticalMove * forward; 


		anim.SetFloat("movement", direction.magnitude*10);

		// Input is ignored while phasing or while frozen after spooking a scientist. Inside an
		// external wall the ghost instead retreats by lastVector each frame until OnTriggerExit
		// clears the flag.
		if (!inExternalWall && !phasingThroughWall && spookImmobileTimer<=0)
		{
			lastVector = direction;
			rigidbody.MovePosition(transform.position + direction);
		}
		else if (inExternalWall)
		{
			rigidbody.MovePosition(transform.position - lastVector);
		}

		if (!usingComputerConsole)
		{
			if (direction != Vector3.zero)
			{
				rigidbody.MoveRotation(Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(direction), Time.deltaTime * 15));
			}
		}
		else
		{
			rigidbody.MoveRotation(Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(computerConsolePosition-transform.position), Time.deltaTime * 15));
		}

	}

	void OnTriggerEnter (Collider other)
	{
		if (other.tag == "ExternalWall")
		{
			inExternalWall = true;
		}
		else if (other.tag == "InternalWall")
		{
			StartCoroutine(PhaseThroughWall(lastVector));
		}
		else if (other.tag == "Guard")
		{
			anim.SetBool("spooking", true);
			SpookGuard(other.GetComponent<Guard>());
			audio.PlayOneShot(audio.clip);
			ghostFace.ShowSpookFace();
		}
		else if (other.tag == "Scientist")
		{
			timeSinceLastSpook = 0;
			// Freezes input movement for scientistSpookImmobilityTime seconds, counted down in
			// Update.
			spookImmobileTimer = scientistSpookImmobilityTime;
			anim.SetBool("spooking", true);
			other.GetComponent<Scientist>().GetSpooked();
			audio.PlayOneShot(audio.clip);
			ghostFace.ShowSpookFace();
		}
	}

	public void LoseHP (int amount)
	{
		hp -= amount;

		if (hp <= 0)
		{
			Die();
		}
	}

	public void Die ()
	{
		hp = 0;
		// Reports the loss before the object is destroyed.
		GameController.instance.LoseLevel();

		Transform deathEffect = Instantiate(deathPrefab, transform.position + Vector3.up/2, Quaternion.identity) as Transform;
		Destroy(deathEffect.gameObject, 2);

		Destroy(gameObject);
	}

	void OnTriggerStay (Collider other)
	{
		if (other.tag=="Guard")
		{
			SpookGuard(other.GetComponent<Guard>());
		}
		else if (other.tag == "Scientist")
		{
			anim.SetBool("spooking", true);
		}
	}

	void OnTriggerExit (Collider other)
	{
		if (other.tag=="ExternalWall")
		{
			inExternalWall = false;
		}
		else if (other.tag == "Guard")
		{
			anim.SetBool("spooking", false);
			ghostFace.ShowNormalFace();
		}
		else if (other.tag == "Scientist")
		{
			anim.SetBool("spooking", false);
			ghostFace.ShowNormalFace();
		}
	}

	void SpookGuard (Guard g)
	{
		timeSinceLastSpook = 0;
		g.GetSpooked();	
	}

	public void BeginUsingComputerConsole ( Vector3 consolePos)
	{
		computerConsolePosition = consolePos;
		// Flattened to the ghost's height so the facing rotation in Update stays level.
		computerConsolePosition.y = transform.position.y;
		anim.SetBool("usingConsole", true);
		usingComputerConsole = true;
	}

	public void StopUsingComputerConsole ()
	{
		anim.SetBool("usingConsole", false);
		usingComputerConsole = false;
	}

	public int GetHP ()
	{
		return hp;
	}

	IEnumerator PhaseThroughWall (Vector3 direction)
	{
		phasingThroughWall = true;

		Vector3 startPosition = rigidbody.position;
		// Moves 1 unit along the given step over phaseTime seconds, then snaps to the end point; a
		// zero step normalizes to zero and leaves the ghost in place.
		Vector3 endPosition = startPosition + direction.normalized * 1f;

		float time = 0;

		while (time < phaseTime)
		{
			rigidbody.MovePosition(Vector3.Lerp(startPosition, endPosition, time/phaseTime));
			time += Time.deltaTime;
			yield return 0;
		}

		rigidbody.MovePosition(endPosition);
		phasingThroughWall = false;
	}

	public void DoWinAnimation ()
	{
		Vector3 camPosition = new Vector3(Camera.main.transform.position.x, transform.position.y, Camera.main.transform.position.z);
		anim.SetTrigger("win");
		// The win face appears 0.67 seconds after the win trigger.
		ghostFace.Invoke("ShowWinFace", 0.67f);
	}
}
