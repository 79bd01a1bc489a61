/*
 * Drives a navmesh guard that patrols waypoints, attacks the zombie on sight and breaks into gibs
 * and blood when killed. Three coroutines started in Start poll every 0.25–0.5 s and branch on the
 * shared state: one advances waypoints, one spots the zombie, and one aims, chases or gives up.
 * Update runs the per-frame timers for each state. Damage to the zombie happens only in OnShoot,
 * which an animation event triggers after ShootZombie starts the shooting animation.
 */
using UnityEngine;
using System.Collections;

public class Guard : MonoBehaviour {

	enum State
	{
		PATROLLING, SPOOKED, ATTACKZOMBIE
	}

	/// <summary>
	/// Current mode; the coroutines and Update each branch on it, and changing it is how one hands
	/// control to another.
	/// </summary>
	private State state;

	private NavMeshAgent agent;

	public Vector3[] waypoints;
	/// <summary>
	/// Indexed by curWaypoint together with waypoints, so it needs at least as many entries; a
	/// value of zero or less moves on without stopping.
	/// </summary>
	public float[] waitAtWaypoints;
	public WaypointMode waypointMode;

	public enum WaypointMode
	{
		LOOP, PINGPONG
	}
	
	/// <summary>
	/// Index of the current patrol target; ReturnToPatrol resumes from it after an attack or a
	/// spook.
	/// </summary>
	private int curWaypoint = 0;
	private bool pingPongReverse = false;

	private ZombieMovement zombie;

	public float alertRange = 3;
	/// <summary>
	/// Counts up while attacking and is reset by every shot that sees the zombie and by every
	/// patrolling frame; reaching returnToPatrolAfterNoSightTime ends the attack.
	/// </summary>
	private float returnToPatrolAfterNoSightTimer = 0;
	public float returnToPatrolDistance = 5;
	public float returnToPatrolAfterNoSightTime = 2;

	/// <summary>
	/// Cooldown counted down in Update; TryToShootZombie fires only at zero and ShootZombie resets
	/// it, so shots come at least shotDelay apart.
	/// </summary>
	private float shotTimer = 0;
	public float shotDelay = 1;

	public AudioClip [] gunShotSounds;

	public int maxHP = 3;
	private int hp;
	public float speed = 1;

	private float spookTimer;
	public float spookTime = 1.5f;

	public Transform deathPrefab;
	public Transform guardGibs;

	public Transform bloodPool;

	public Animator anim;

	/// <summary>
	/// Once set by GetGrabbed, it stops GetSpooked from playing the spooked animation.
	/// </summary>
	private bool grabbed;

	/// <summary>
	/// Set in OnShoot when the zombie is at 1 HP; while it is set, TryToShootZombie returns at
	/// once.
	/// </summary>
	private bool stopShooting;

	public AudioClip deathSound;
	public AudioClip grabbedSound;
	public AudioClip[] footstepSounds;

	public Light muzzleFlash;
	
	// Use this for initialization
	void Start () {
		agent = GetComponent<NavMeshAgent>();
		zombie = FindObjectOfType<ZombieMovement>();
		state = State.PATROLLING;

		// Requires at least one waypoint.
		agent.SetDestination(waypoints[0]);

		StartCoroutine(CheckIfAtWaypoint());
		StartCoroutine(CheckIfZombieInRange());
		StartCoroutine(CheckIfCanAttackZombie());

		hp = maxHP;
		
		HideMuzzleFlash();
	}
	
	// Update is called once per frame
	void Update () {
	
		switch (state)
		{
		case State.PATROLLING :
		
			returnToPatrolAfterNoSightTimer = 0f;
		
			agent.speed = speed;

			anim.SetFloat("WalkSpeed", agent.velocity.magnitude);
			break;

		case State.ATTACKZOMBIE :
			TurnToFaceZombie();
			
			shotTimer -= Time.deltaTime;
			if (shotTimer < 0)
			{
				shotTimer = 0;
			}
			
			// With the default time of 2 and a shotDelay of 1, steady sighted shots keep the guard
			// engaged, and two seconds without a sighted shot send it back to patrol.
			returnToPatrolAfterNoSightTimer += Time.deltaTime;
			if (returnToPatrolAfterNoSightTimer >= returnToPatrolAfterNoSightTime)
			{
				ReturnToPatrol();
			}
			break;
			
		case State.SPOOKED :
			spookTimer += Time.deltaTime;
			// Reached spookTime seconds after GetSpooked stopped the agent, 1.5 s by default.
			if (spookTimer >= spookTime)
			{
				spookTimer = 0;
				anim.SetBool ("Spooked", false);
				ReturnToPatrol();
			}
			break;
		}



	}

	void SetNextWaypoint ()
	{
		if (!pingPongReverse)
		{
			curWaypoint ++;
		}
		else
		{
			curWaypoint --;
		}
		
		// PINGPONG turns back at the end; e.g. with 4 waypoints it goes 0,1,2,3,2,1,0,1. With a
		// single waypoint, PINGPONG sets the index to -1 and then back to 0.
		if (curWaypoint == waypoints.Length)
		{
			switch (waypointMode)
			{
			case WaypointMode.LOOP :
				curWaypoint = 0;
				break;
			case WaypointMode.PINGPONG :
				curWaypoint = waypoints.Length-2;
				pingPongReverse = true;
				break;
			}
		}
		
		if (curWaypoint == -1 && pingPongReverse)
		{
			pingPongReverse = false;
			curWaypoint = Mathf.Min(1, waypoints.Length-1);
		}
		
		agent.SetDestination(waypoints[curWaypoint]);
	}

	public void PlayGrabSound()
	{
		audio.PlayOneShot(grabbedSound);
	}

	IEnumerator CheckIfAtWaypoint ()
	{
		while (true)
		{
			// Arrival means within 0.5 units, checked every half second.
			if (state == State.PATROLLING && Vector3.Distance (transform.position, waypoints[curWaypoint]) < 0.5f)
			{
				if (waitAtWaypoints[curWaypoint] > 0)
				{
					agent.Stop();

					anim.SetFloat("WalkSpeed", 0f);
					anim.SetTrigger("LookAround");

					// The state may change during this wait; the waypoint still advances
					// afterwards.
					yield return new WaitForSeconds(waitAtWaypoints[curWaypoint]);

				}

				SetNextWaypoint();
			}
		
			yield return new WaitForSeconds(0.5f);
		}
	}

	public void KillByDeathField()
	{
		// 100 is far above the default maxHP of 3, so this kills outright.
		LoseHP (100);
	}

	IEnumerator CheckIfZombieInRange ()
	{
		while (true)
		{
			RaycastHit hit;

			// The linecast runs between points half a unit above each body, and the first collider
			// it hits must carry ZombieMovement, so walls block sight.
			if (state == State.PATROLLING && Vector3.Distance(transform.position, zombie.transform.position) <= alertRange && Physics.Linecast (transform.position + Vector3.up*0.5f, zombie.transform.position + Vector3.up*0.5f, out hit) && hit.transform.GetComponent<ZombieMovement>())
			{
				BeginAttackingZombie();
			}
		
			yield return new WaitForSeconds(0.25f);
		}
	}

	void BeginAttackingZombie ()
	{
		state = State.ATTACKZOMBIE;
		
		agent.Stop();

		anim.SetTrigger("Alert");
	}

	IEnumerator CheckIfCanAttackZombie ()
	{
		while (true)
		{
			if (state == State.ATTACKZOMBIE)
			{
				if (Vector3.Distance(transform.position, zombie.transform.position) <= alertRange)
				{
					agent.Stop ();
					
					// The zombie's height is flattened to the guard's so that only the horizontal
					// angle counts.
					Vector3 targetDir = new Vector3(zombie.transform.position.x, transform.position.y, zombie.transform.position.z) - transform.position;
					float angle = Vector3.Angle(targetDir, transform.forward);
					// The guard fires only when the zombie lies within 90° of its facing;
					// TurnToFaceZombie in Update closes that angle.
					if (angle < 90)
					{
						TryToShootZombie();
					}
					
					
				}
				else
				{

					anim.SetBool("Shooting", false);

					// The guard chases only while it stays within returnToPatrolDistance of its
					// current waypoint, then gives up.
					if (Vector3.Distance(transform.position, waypoints[curWaypoint]) <= returnToPatrolDistance)
					{
						agent.speed = speed*1.5f;
						agent.SetDestination(zombie.transform.position);
						
						anim.SetFloat("RunSpeed", agent.velocity.magnitude);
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

	void TurnToFaceZombie ()
	{
		Vector3 zombiePos = new Vector3(zombie.transform.position.x, transform.position.y, zombie.transform.position.z);
		Quaternion rot = Quaternion.LookRotation (zombiePos - transform.position);
		// A factor of deltaTime*20 is about 0.33 per frame at 60 fps, so the turn is quick.
		transform.rotation = Quaternion.Lerp (transform.rotation, rot, Time.deltaTime*20);
	}

	void ReturnToPatrol ()
	{
		state = State.PATROLLING;
		
		// A fixed 1.5 applies only until the next patrolling Update sets agent.speed back to
		// speed.
		agent.speed = 1.5f;
		
		agent.SetDestination (waypoints[curWaypoint]);
		
		anim.SetFloat("RunSpeed", 0);
	}

	void TryToShootZombie ()
	{
		if (stopShooting)
		{
			return;
		}

		if (shotTimer <= 0)
		{
			RaycastHit hit;
			
			if (Physics.Linecast (transform.position + Vector3.up*0.5f, zombie.transform.position + Vector3.up*0.5f, out hit))
			{
				if (hit.transform.GetComponent<ZombieMovement>())
				{
					ShootZombie();
					returnToPatrolAfterNoSightTimer = 0;
				}

			}
		}
	}

	void ShootZombie ()
	{
		// The Shooting bool stops the trigger from firing again while the animation runs.
		if (!anim.GetBool("Shooting") && zombie.GetHP() > 0)
		{
			Debug.Log ("Set shooting");
			anim.SetTrigger("Shoot");

			anim.SetBool("Shooting", true);
		}
		shotTimer = shotDelay;
		

	}

	public void OnShoot ()
	{
		if (muzzleFlash)
		{
			muzzleFlash.enabled = true;
		}

		// The flash is turned off by name after 0.1 s.
		Invoke("HideMuzzleFlash", 0.1f);

		PlayGunshotSound();
		
		// The check runs before LoseHP(10), so it looks at the zombie's HP as it was before this
		// shot.
		if (zombie.GetHP() == 1)
		{
			anim.SetBool("Shooting", false);
			stopShooting = true;
			ReturnToPatrol();
		}
		
		zombie.LoseHP(10);
	}

	public void LoseHP (int amount)
	{
		hp -= amount;
		if (hp <= 0)
		{
			Die ();
		}
	}

	public void GetGrabbed ()
	{
		grabbed = true;
		anim.SetBool("Spooked", false);
		anim.SetTrigger("Grabbed");
	}

	public void Die ()
	{
		hp = 0;

		Instantiate(guardGibs, transform.position, Quaternion.identity);

		// The death effect spawns half a unit up and is destroyed after 2 s.
		Transform blood = Instantiate (deathPrefab, transform.position+Vector3.up/2, Quaternion.identity) as Transform;

		Destroy (blood.gameObject, 2);

		// The pool is raised 0.05 units and turned 90° about X.
		Instantiate(bloodPool, transform.position + new Vector3(0,0.05f,0), Quaternion.Euler(new Vector3(90,0,0)));

		Destroy (gameObject);
		
	}

	void PlayGunshotSound ()
	{
		// Only the first clip is ever played.
		audio.PlayOneShot(gunShotSounds[0]);
	}

	public void GetSpooked ()
	{
		state = State.SPOOKED;
		agent.Stop ();
		spookTimer = 0;

		if (!grabbed)
		{
			anim.SetBool("Spooked", true);
			anim.SetBool("Shooting", false);
		}

	}

	public void DoFootStepSound ()
	{
		// The int overload of Random.Range excludes its upper bound, so every index is in range.
		int rand = Random.Range(0, footstepSounds.Length);

		audio.PlayOneShot(footstepSounds[rand]);
	}

	void HideMuzzleFlash ()
	{
		if (muzzleFlash)
		{
			Debug.Log ("Hide muzzle flash", muzzleFlash);
			muzzleFlash.enabled = false;
		}
	}
	
	void OnDrawGizmos ()
	{
		for (int i=0; i< waypoints.Length; i++)
		{
			// The blue channel grows by 0.1 per index, so waypoints shade by order up to index 10.
			Gizmos.color = new Color(0.5f, 0.5f, i/10f);
			Gizmos.DrawSphere (waypoints[i], 0.1f);
			
		}
		
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere (transform.position, alertRange);
	}
}
