/*
 * Acts as a pressure plate that counts the colliders resting on it, ignoring the ghost and guard
 * gibs. The first occupant plays the down animation and schedules Activate after activationDelay,
 * flashing textures while it waits. Activate sends SwitchOn to targets only when every linked
 * GroundSwitch or ComputerConsole reports active. When the count falls to zero the targets get
 * SwitchOff, unless a one-time switch has latched.
 */
using UnityEngine;

public class GroundSwitch : MonoBehaviour {

	public GameObject[] targets;
	int objectsOnSwitch;

	Animation anim;

	Renderer[] rend;

	public bool oneTimeActivation;
	bool oneTimeActivated;

	public Texture2D activatedTexture;
	public Texture2D unactivatedTexture;

	public float activationDelay;

	bool activated;

	public Transform[] linkedActivators;

	void Start () 
	{
		anim = GetComponentInChildren<Animation>();
		rend = GetComponentsInChildren<Renderer>();
	}
	
	void OnTriggerEnter (Collider other)
	{
		if (other.tag != "Ghost" && !other.GetComponentInParent<GuardGibs>())
		{
			objectsOnSwitch++;

			// Each entry schedules another Activate; the first one to run cancels the rest with
			// CancelInvoke, which also stops the flashing.
			if (objectsOnSwitch > 0 && !oneTimeActivated)
			{
				Invoke("Activate", activationDelay);

				if (activationDelay > 0)
				{
					InvokeRepeating("FlashTimer", 0.15f, 0.15f);
				}

				anim.Play("floorSwitchDown");
			}
		}
	}

	void OnTriggerExit (Collider other)
	{
		if (other.tag != "Ghost" && !other.GetComponentInParent<GuardGibs>())
		{
			objectsOnSwitch--;

			if (objectsOnSwitch <= 0 && !oneTimeActivated)
			{
				activated = false;
				objectsOnSwitch = 0;

				foreach (GameObject target in targets)
				{
					target.SendMessage("SwitchOff");
				}

				foreach (Renderer r in rend)
				{
					r.material.mainTexture = unactivatedTexture;
				}

				// Cancels a pending Activate and the flashing, so leaving before the delay ends
				// activates nothing.
				CancelInvoke();

				anim.Play("floorSwitchUp");
			}
		}
	}

	void Activate ()
	{
		CancelInvoke();

		foreach (GameObject target in targets)
		{
			if (CheckIfAllLinkedAreActive())
			{
				target.SendMessage("SwitchOn");
			}
		}
		activated = true;

		// Latches only once the targets have been switched on.
		if (oneTimeActivation && CheckIfAllLinkedAreActive())
		{
			oneTimeActivated = true;
		}

		foreach (Renderer r in rend)
		{
			r.material.mainTexture = activatedTexture;
		}
	}

	void FlashTimer ()
	{
		foreach (Renderer r in rend)
		{
			if (r.material.mainTexture == activatedTexture)
			{
				r.material.mainTexture = unactivatedTexture;
			}
			else
			{
				r.material.mainTexture = activatedTexture;
			}
		}
	}

	public bool GetActivated ()
	{
		return activated;
	}

	bool CheckIfAllLinkedAreActive ()
	{
		// An empty list counts as satisfied; otherwise each linked transform adds one per active
		// switch or console, so two active out of three returns false.
		int count = linkedActivators.Length;
		int numActive = 0;
		
		if (count > 0)
		{
			foreach (Transform trans in linkedActivators)
			{
				if (trans.GetComponent<GroundSwitch>() != null)
				{
					if (trans.GetComponent<GroundSwitch>().GetActivated())
					{
						numActive++;
					}
				}
				
				if (trans.GetComponent<ComputerConsole>() != null)
				{
					if (trans.GetComponent<ComputerConsole>().GetActivated())
					{
						numActive++;
					}
				}
			}
			
			if (numActive>=count)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		else
		return true;
	}

}
