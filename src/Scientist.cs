/*
 * Drives a navmesh scientist that patrols waypoints like the guard but reacts to the ghost instead
 * of attacking. The SPOOKED state makes it stare at the ghost for 0.75 s and then flee 2 units
 * away for spookTime seconds. A sighting while patrolling puts it in SCARED_BY_ZOMBIE, where it
 * faces the ghost until the ghost moves out of alertRange. Touching a console meant for scientists
 * puts it in AT_CONSOLE, where the agent is held still.
 */
using UnityEngine;
using System.Collections;

public class Scientist : MonoBehaviour {

	enum State
	{
		PATROLLING, SPOOKED, SPOOKED_RUN_AWAY, SCARED_BY_ZOMBIE, TURN_ON_MACHINE, AT_CONSOLE
	}

	private State state;

	private NavMeshAgent agent;
	
	public Vector3[] waypoints;
	public float[] waitAtWaypoints;
	public WaypointMode waypointMode;

	public enum WaypointMode
	{
		LOOP, PINGPONG
	}
	
	private int curWaypoint = 0;
	private bool pingPongReverse = false;

	public int maxHP = 3;
	private int hp;
	public float alertRange = 3;

	public float speed = 1;

	public float returnToPatrolAfterNoSightTime = 2;

	public float spookTime = 1.5f;

	public Transform deathPrefab;

	public Transform bloodPool;

	public Animator anim;

	private ZombieMovement zombie;
	private GhostMovement ghost;

	private float returnToPatrolAfterNoSightTimer = 0;
	private float spookTimer;

	private bool grabbed;

	public AudioClip deathSound;
	public Transform guardGibs;
	public AudioClip[] footstepSounds;
	public AudioClip boneShakeSound;
	
	// Use this for initialization
	void Start () {
		agent = GetComponent<NavMeshAgent>();
		zombie = FindObjectOfType<ZombieMovement>();
		ghost = FindObjectOfType<GhostMovement>();
		state = State.PATROLLING;
		
		agent.SetDestination(waypoints[0]);
		
		StartCoroutine(CheckIfAtWaypoint());
		StartCoroutine(CheckIfGhostInRange());

		hp = maxHP;
	}
	
	// Update is called once per frame
	void Update () {
	
		switch (state)
		{
		case State.PATROLLING :
			
			returnToPatrolAfterNoSightTimer = 0f;
			
			agent.speed = speed;
			
			// Below 0.2 units per second counts as standing for the walk animation.
			if (agent.velocity.magnitude > 0.2f)
			{
				anim.SetBool("Walking", true);
			}
			else
			{
				anim.SetBool("Walking", false);
			}
			break;

		case State.SPOOKED :
			
			spookTimer += Time.deltaTime;
			TurnToFaceGhost();
			
			// A fixed 0.75 s stare comes before fleeing, independent of spookTime.
			if (spookTimer >= 0.75f)
			{
				spookTimer = 0;
				RunFromGhost();
			}

		
			break;
			
		case State.SPOOKED_RUN_AWAY :
			spookTimer += Time.deltaTime;
			
			if (spookTimer >= spookTime)
			{
				spookTimer = 0;
				anim.SetBool ("Running", false);
				ReturnToPatrol();
			}
			break;

		case State.SCARED_BY_ZOMBIE :
			anim.SetBool("ScaredByZombie", true);
			TurnToFaceGhost();
			
			// Distance alone ends the fright; line of sight is not checked again here.
			if (Vector3.Distance(transform.position, ghost.transform.position) > alertRange)
			{
				ReturnToPatrol();
			}
			
			break;

		case State.AT_CONSOLE :
			
			// Die disables the agent, so Stop is called only while it is enabled.
			if (agent.enabled)
			{
				agent.Stop();
			}
			
			anim.SetBool("Walking", false);
			anim.SetBool("ScaredByZombie", false);
			anim.SetBool("Running", false);
			
			break;

		}
	}

	void OnTriggerEnter (Collider other)
	{
		// Only consoles whose forScientistUse flag is set count.
		if (other.GetComponent<ComputerConsole>() && other.GetComponent<ComputerConsole>().forScientistUse)
		{
			state = State.AT_CONSOLE;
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
			// With a single waypoint this gives 0 rather than 1.
			curWaypoint = Mathf.Min(1, waypoints.Length-1);
		}
		
		agent.SetDestination(waypoints[curWaypoint]);
	}

	
	IEnumerator CheckIfAtWaypoint ()
	{
		while (true)
		{
			if (state == State.PATROLLING && Vector3.Distance (transform.position, waypoints[curWaypoint]) < 0.5f)
			{
				if (waitAtWaypoints[curWaypoint] > 0)
				{
					agent.Stop();
					
					anim.SetBool("Walking", false);
					
					yield return new WaitForSeconds(waitAtWaypoints[curWaypoint]);
					
				}
				
				SetNextWaypoint();
			}
			
			yield return new WaitForSeconds(0.5f);
		}
	}

	public void KillByDeathField()
	{
		LoseHP (100);
	}

	IEnumerator CheckIfGhostInRange ()
	{
		while (true)
		{
			RaycastHit hit;
		
			// The linecast runs from the ghost to the scientist, and the first collider hit must
			// be tagged Scientist, so anything in between hides it.
			if (state == State.PATROLLING && Vector3.Distance (transform.position, ghost.transform.position) <= alertRange && Physics.Linecast(ghost.transform.position + Vector3.up*0.5f, transform.position + Vector3.up*0.5f, out hit) && hit.transform.tag == "Scientist")
			{
				BecomeScaredByZombie();
			}

			yield return new WaitForSeconds(0.25f);
		}
	}

	void TurnToFaceZombie ()
	{
		Vector3 zombiePos = new Vector3(zombie.transform.position.x, transform.position.y, zombie.transform.position.z);
		Quaternion rot = Quaternion.LookRotation (zombiePos - transform.position);
		transform.rotation = Quaternion.Lerp (transform.rotation, rot, Time.deltaTime*5);
	}
	
	void TurnToFaceGhost ()
	{
		Vector3 ghostPos = new Vector3(ghost.transform.position.x, transform.position.y, ghost.transform.position.z);
		Quaternion rot = Quaternion.LookRotation (ghostPos - transform.position);
		transform.rotation = Quaternion.Lerp (transform.rotation, rot, Time.deltaTime*5);
	}

	void BecomeScaredByZombie ()
	{
		agent.Stop();
		state = State.SCARED_BY_ZOMBIE;
	}

	void ReturnToPatrol ()
	{
		state = State.PATROLLING;
		
		// Speed is left unchanged here; the patrolling case in Update restores speed.
		agent.SetDestination (waypoints[curWaypoint]);
		
		anim.SetBool("Running", false);
		anim.SetBool("ScaredByZombie", false);
	}

	public void GetGrabbed ()
	{
		grabbed = true;
	}

	public void LoseHP (int amount)
	{
		hp -= amount;
		if (hp <= 0)
		{
			Die ();
		}
	}

	public void Die ()
	{
		hp = 0;

		audio.PlayOneShot(deathSound);

		Instantiate(guardGibs, transform.position, Quaternion.identity);
		
		Transform blood = Instantiate (deathPrefab, transform.position+Vector3.up/2, Quaternion.identity) as Transform;
		
		Destroy (blood.gameObject, 2);
		
		Instantiate(bloodPool, transform.position + new Vector3(0,0.05f,0), Quaternion.Euler(new Vector3(90,0,0)));

		// The agent is disabled before the move so that it no longer drives the transform.
		agent.enabled = false;

		// The body is moved far out of play and its collider made a trigger, and the object is
		// destroyed 0.1 s later.
		transform.Translate(Vector3.up * 10000);

		collider.isTrigger = true;

		Destroy (gameObject, 0.1f);
		
	}

	public void GetSpooked ()
	{
		// While already fleeing, further spooks are ignored, so the run timer is not restarted.
		if (state != State.SPOOKED_RUN_AWAY)
		{
			state = State.SPOOKED;
			agent.Stop ();
			spookTimer = 0;

			// When grabbed, the state still changes but the spook animations are not set.
			if (!grabbed)
			{
				anim.SetBool("SpookedByGhost", true);
				anim.SetBool("ScaredByZombie", false);
			}
		}
	}

	void RunFromGhost ()
	{
		anim.SetBool("SpookedByGhost", false);
		
		anim.SetBool("Running", true);
		state = State.SPOOKED_RUN_AWAY;
		
		// Aims 2 units directly away from the ghost, on the scientist's level.
		Vector3 fleeDir = transform.position - ghost.transform.position;
		fleeDir.y = 0;
		fleeDir.Normalize();
		fleeDir *= 2;
		fleeDir.y = 0;
		
		Debug.Log (transform.position + " " + fleeDir);
		
		// E.g. at (0,0,0) with the ghost at (3,5,4): the flattened direction (-3,0,-4) normalises
		// to (-0.6,0,-0.8), giving destination (-1.2,0,-1.6).
		agent.SetDestination(fleeDir + transform.position);
	}

	public void DoFootStepSound ()
	{
		int rand = Random.Range(0, footstepSounds.Length);
		
		audio.PlayOneShot(footstepSounds[rand]);
	}

	public void DoBoneShake ()
	{
		audio.PlayOneShot(boneShakeSound);
	}
	
	void OnDrawGizmos ()
	{
		for (int i=0; i< waypoints.Length; i++)
		{
			Gizmos.color = new Color(0.5f, 0.5f, i/10f);
			Gizmos.DrawSphere (waypoints[i], 0.1f);
			
		}
		
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere (transform.position, alertRange);
	}
}
