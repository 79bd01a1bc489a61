/*
 * Drives an enemy guard through three states: patrolling waypoints with a NavMeshAgent, attacking
 * the ghost, and recovering after being spooked. Start launches three polling coroutines that
 * watch for arrival at a waypoint, sight of the ghost and chances to shoot. Update turns the guard
 * and runs the timers that send it back to patrol. A shot begins by setting the Shooting animator
 * flag, and the animation event then calls OnShoot, which draws the beam and damages the ghost.
 * Damage to the guard itself ends in Die.
 */
using UnityEngine;
using System.Collections;

public class GhostHunter : MonoBehaviour {

	/// <summary>
	/// Serves both as the detection radius and as the shooting range; outside it an attacking guard
	/// chases instead of shooting.
	/// </summary>
	public float alertRange = 3f;

	/// <summary>
	/// Measured from the current waypoint, not from the guard: an attacking guard only chases while
	/// that waypoint is within this distance.
	/// </summary>
	public float returnToPatrolDistance = 5f;
	/// <summary>
	/// Seconds in the attack state without a successful shot before giving up; each shot resets the
	/// count.
	/// </summary>
	public float returnToPatrolAfterNoSightTime = 2f;
	public float shotDelay = 1f;
	public int maxHP = 3;

	public float speed = 1f;
	public float spookTime = 1.5f;

	public AudioClip[] gunShotSounds;
	public AudioClip deathSound;
	public AudioClip grabbedSound;

	public AudioClip[] footstepSounds;

	public Renderer muzzleFlash;

	private State state;
	private NavMeshAgent agent;

	public Vector3[] waypoints;
	/// <summary>
	/// Indexed in step with waypoints, so it needs at least as many entries; a value above zero
	/// pauses the guard for that many seconds.
	/// </summary>
	public float[] waitAtWaypoints;
	public WaypointMode waypointMode;
	private int curWaypoint;
	/// <summary>
	/// True while a PINGPONG route is walking back toward index 0.
	/// </summary>
	private bool pingPongReverse;

	private ZombieMovement zombie;
	private GhostMovement ghost;

	private float returnToPatrolAfterNoSightTimer;
	private float shotTimer;

	private int hp;

	private float spookTimer;

	public Transform deathPrefab;
	public Transform guardGibs;
	public Transform bloodPool;

	public Animator anim;

	/// <summary>
	/// Set by GetGrabbed; it only stops GetSpooked from changing the spook and shooting animations.
	/// </summary>
	private bool grabbed;

	/// <summary>
	/// Set by OnShoot on the shot that finishes the ghost and never cleared, so TryToShootGhost
	/// returns early from then on.
	/// </summary>
	private bool stopShooting;

	//ghost juuuuuuuuuice
	ParticleSystem ghostJuice;

	enum State
	{
		PATROLLING,
		SPOOKED,
		ATTACKGHOST
	}

	public enum WaypointMode
	{
		LOOP,
		PINGPONG
	}

	void Start () 
	{
		agent = GetComponent<NavMeshAgent>();
		zombie = FindObjectOfType<ZombieMovement>();
		ghost = FindObjectOfType<GhostMovement>();

		ghostJuice = GetComponentInChildren<ParticleSystem>();

		state = State.PATROLLING;	
		// Needs at least one waypoint; patrol begins at index 0, where curWaypoint starts.
		agent.SetDestination(waypoints[0]);

		StartCoroutine(CheckIfAtWaypoint());
		StartCoroutine(CheckIfGhostInRange());
		StartCoroutine(CheckIfCanAttackGhost());

		hp = maxHP;
		// Must run after ghostJuice is assigned, because HideMuzzleFlash also stops that particle
		// system.
		HideMuzzleFlash();
	}

	void Update ()
	{
		switch (state)
		{
			case State.PATROLLING:
			// Zeroed on every patrol frame, so a new attack always gets the full
			// returnToPatrolAfterNoSightTime.
			returnToPatrolAfterNoSightTimer = 0;
				agent.speed = speed; 
				anim.SetFloat("WalkSpeed", agent.velocity.magnitude);
				break;
			case State.ATTACKGHOST:
				TurnToFaceGhost();
				shotTimer-=Time.deltaTime;

				// Clamped at zero so the shotTimer <= 0 check in TryToShootGhost passes as soon as
				// the delay has run out.
				if (shotTimer < 0)
				{
					shotTimer = 0;
				}

				returnToPatrolAfterNoSightTimer+=Time.deltaTime;

				if (returnToPatrolAfterNoSightTimer >= returnToPatrolAfterNoSightTime)
				{
					ReturnToPatrol();
				}
				break;
			case State.SPOOKED:
				spookTimer+=Time.deltaTime;

				if (spookTimer >= spookTime)
				{
					spookTimer = 0;
					anim.SetBool("Spooked", false);

					ReturnToPatrol();
				}
				break;
		}		
	}

	void SetNextWaypoint ()
	{
		// Trace with three waypoints: 0, 1, 2, then 3 equals Length and becomes 1 in reverse, then
		// 0, then -1 turns forward again at 1, giving 0,1,2,1,0,1,2.
		if (!pingPongReverse)
		{
			curWaypoint++;
		}
		else
		{
			curWaypoint--;
		}

		if (curWaypoint==waypoints.Length)
		{
			switch (waypointMode)
			{
				case WaypointMode.LOOP:
					curWaypoint= 0;
					break;
				case WaypointMode.PINGPONG:
					// With one waypoint this gives -1 and the reverse check then goes back to index 0.
					curWaypoint = waypoints.Length-2;
					pingPongReverse = true;
					break;
			}
		}

		if (curWaypoint == -1 && pingPongReverse)
		{
			pingPongReverse = false;
			// Mathf.Min keeps a one-waypoint route at index 0 instead of stepping to 1.
			curWaypoint = Mathf.Min(1, waypoints.Length-1);
		}

		agent.SetDestination(waypoints[curWaypoint]);
	}

	public void PlayGrabSound ()
	{
		audio.PlayOneShot(grabbedSound);
	}

	IEnumerator CheckIfAtWaypoint ()
	{
		while (true)
		{
			// Polled every half second, and arrival means within 0.5 units. During a wait the
			// coroutine stays suspended, then calls SetNextWaypoint even if the state changed
			// meanwhile.
			if (state == State.PATROLLING && Vector3.Distance(transform.position, waypoints[curWaypoint]) < 0.5f)
			{
				if (waitAtWaypoints[curWaypoint]>0)
				{
					agent.Stop();
					anim.SetFloat("WalkSpeed", 0);
					yield return new WaitForSeconds(waitAtWaypoints[curWaypoint]);
				}

				SetNextWaypoint();
			}

			yield return new WaitForSeconds(0.5f);
		}
	}

	public void KillByDeathField ()
	{
		// 100 exceeds the default maxHP of 3, so this reaches Die in one call.
		LoseHP(100);
	}

	IEnumerator CheckIfGhostInRange ()
	{
		while (true)
		{
			if (state == State.PATROLLING && Vector3.Distance(transform.position,ghost.transform.position) <= alertRange)
			{
				Debug.DrawRay(transform.position, ghost.transform.position + Vector3.up*0.5f - transform.position);

				RaycastHit hit;

				// Cast from the ghost's body height toward the guard; the guard sees the ghost
				// only when the first collider hit carries a GhostHunter component.
				if (Physics.Linecast(ghost.transform.position + Vector3.up*0.5f, transform.position, out hit))
				{
					Debug.Log(hit.transform.name);

					if (hit.transform.GetComponent<GhostHunter>())
					{
						BeginAttackingGhost();
					}
				}
			}

			yield return new WaitForSeconds(0.25f);
		}
	}

	void BeginAttackingGhost ()
	{
		state = State.ATTACKGHOST;
		agent.Stop();
	}

	IEnumerator CheckIfCanAttackGhost ()
	{
		while (true)
		{
			if (state == State.ATTACKGHOST)
			{
				if (Vector3.Distance(transform.position, ghost.transform.position) <= alertRange)
				{
					Debug.Log("In shot range");
					agent.Stop();
					Vector3 targetDir = new Vector3(ghost.transform.position.x, transform.position.y, ghost.transform.position.z) - transform.position;
					// Both points share the guard's height, so the angle is measured flat; under
					// 90 degrees means the ghost is in front of the guard.
					float angle = Vector3.Angle(targetDir, transform.forward);

					if (angle < 90)
					{
						TryToShootGhost();
					}
				}
				else
				{
					anim.SetBool("Shooting", false);

					if (Vector3.Distance(transform.position,waypoints[curWaypoint]) <= returnToPatrolDistance)
					{
						// Chases at 1.5 times patrol speed toward the ghost's position, refreshed
						// at each 0.25-second poll.
						agent.speed = speed *1.5f;
						agent.SetDestination(ghost.transform.position);
						anim.SetFloat("WalkSpeed", agent.velocity.magnitude);
					}
					else
					{
						ReturnToPatrol();
					}
				}
			}

			yield return new WaitForSeconds(0.25f);
		}
	}

	void TurnToFaceGhost ()
	{
		Vector3 ghostPosition = new Vector3(ghost.transform.position.x, transform.position.y, ghost.transform.position.z);
		Quaternion rotation = Quaternion.LookRotation(ghostPosition - transform.position);
		transform.rotation = Quaternion.Lerp(transform.rotation, rotation, Time.deltaTime * 20);
	}

	void ReturnToPatrol ()
	{
		state = State.PATROLLING;
		// A fixed 1.5 here; on the next frame the PATROLLING branch of Update sets agent.speed
		// back to speed.
		agent.speed = 1.5f;
		agent.SetDestination(waypoints[curWaypoint]);	
	}

	void TryToShootGhost ()
	{
		if (stopShooting)
		{
			return;
		}

		if (shotTimer <= 0)
		{
			RaycastHit hit;

			// Uses the same line-of-sight test as detection; a hit also restarts the no-sight
			// timer.
			if (Physics.Linecast(ghost.transform.position + Vector3.up*0.5f, transform.position, out hit))
			{
				if (hit.transform.GetComponent<GhostHunter>())
				{
					ShootGhost();
					returnToPatrolAfterNoSightTimer = 0;
				}
			}			
		}
	}

	void ShootGhost ()
	{
		// Starts the animation once per burst and only while the ghost is alive; the damage comes
		// later, from the animation event that calls OnShoot.
		if (!anim.GetBool("Shooting")  && ghost.GetHP() > 0)
		{
			Debug.Log("Set shooting");
			anim.SetBool("Shooting", true);
			ghostJuice.Play();
		}

		shotTimer = shotDelay;
	}

	public void OnShoot ()
	{
		LineRenderer lineRenderer = GetComponent<LineRenderer>();
		lineRenderer.enabled = true;
		// The beam starts 0.7 units up and 0.1 to the guard's right and ends at the ghost's body
		// height; HideShot clears it after 0.2 seconds.
		lineRenderer.SetPosition(0, transform.position + Vector3.up*0.7f + transform.right*0.1f);
		lineRenderer.SetPosition(1, ghost.transform.position + Vector3.up*0.5f);
		Invoke("HideShot", 0.2f);

		if (muzzleFlash)
		{
			muzzleFlash.enabled = true;
		}

		Invoke("HideMuzzleFlash", 0.25f);

		PlayGunshotSound();

		// Checked before damage is applied: the shot that kills the ghost stops this guard
		// shooting for good.
		if (ghost.GetHP() <= 10)
		{
			anim.SetBool("Shooting", false);
			stopShooting = true;
			ReturnToPatrol();
		}

		ghost.LoseHP(10);
	}

	void HideShot ()
	{
		LineRenderer lineRenderer = GetComponent<LineRenderer>();
		lineRenderer.enabled = false;
		// Clearing Shooting here means each shot needs a fresh ShootGhost call to play the
		// animation again.
		anim.SetBool("Shooting", false);
		anim.SetFloat("WalkSpeed", 0);

	}

	public void LoseHP (int amount)
	{
		hp -= amount;

		if (hp <= 0)
		{
			Die();
		}
	}

	public void GetGrabbed ()
	{
		grabbed = true;
		agent.Stop();
	}

	public void Die ()
	{
		hp = 0;
		// Played at this spot, not through this object's audio, which is destroyed below.
		AudioSource.PlayClipAtPoint(deathSound, transform.position);

		// The gibs and blood pool remain in the scene; only the death effect is destroyed, after 2
		// seconds.
		Instantiate(guardGibs, transform.position, Quaternion.identity);

		Transform deathEffect = Instantiate(deathPrefab, transform.position + Vector3.up/2, Quaternion.identity) as Transform;
		Destroy(deathEffect.gameObject, 2);

		Instantiate(bloodPool, transform.position + new Vector3(0,0.05f,0), Quaternion.Euler(new Vector3(90,0,0)));
		Destroy(gameObject);
	}

	void PlayGunshotSound ()
	{
		audio.PlayOneShot(gunShotSounds[0]);
	}

	public void GetSpooked ()
	{
		// Resetting spookTimer makes the SPOOKED branch of Update wait the full spookTime before
		// returning to patrol.
		state = State.SPOOKED;
		agent.Stop();
		spookTimer = 0;

		if (!grabbed)
		{
			anim.SetBool("Spooked", true);
			anim.SetBool("Shooting", false);
		}
	}

	public void DoFootStepSound ()
	{
		// With int bounds the upper limit is excluded, so any index of footstepSounds can be
		// picked.
		int footStepRand = Random.Range(0, footstepSounds.Length);

		audio.PlayOneShot(footstepSounds[footStepRand]); 
	}

	void HideMuzzleFlash ()
	{
		ghostJuice.Stop();

		if (muzzleFlash)
		{
			Debug.Log("Hide muzzle flash", muzzleFlash);
			muzzleFlash.enabled = false;
		}
	}

	void OnDrawGizmos ()
	{
		for (int i = 0; i < waypoints.Length; ++i)
		{
			// The blue channel grows by 0.1 per index, for example 0.3 at index 3, so route order
			// shows in the editor; the red wire sphere marks alertRange.
			Gizmos.color = new Color(0.5f,0.5f, i/10f);
			Gizmos.DrawSphere(waypoints[i], 0.1f);
		}
		
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(transform.position, alertRange);
	}
}
