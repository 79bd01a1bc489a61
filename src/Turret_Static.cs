/*
 * Fires bullets straight ahead on a repeating delay schedule from the time the scene starts. The
 * coroutine waits for the current entry's delay, calls FireBullet and moves to the next entry,
 * wrapping to the start. While the turret is inactive the schedule keeps running and shots are
 * skipped.
 */
using UnityEngine;
using System.Collections;

public class Turret_Static : MonoBehaviour {
	public Transform bulletPrefab;

	public float bulletSpeed = 2;

	/// <summary>
	/// Seconds to wait before each shot, in order; e.g. {1, 0.2} fires after 1 s, then 0.2 s later,
	/// then 1 s later, and so on. The array must not be empty.
	/// </summary>
	public float [] bulletDelayPattern;

	private int curBullet = 0;
	private bool activated = true;

	public AudioClip fireSound;

	// Use this for initialization
	void Start () {
		StartCoroutine(ShootBulletPattern());
	}

	IEnumerator ShootBulletPattern ()
	{
		while (true)
		{
			yield return new WaitForSeconds(bulletDelayPattern[curBullet]);
			
			FireBullet();
			
			curBullet ++;
			
			if (curBullet >= bulletDelayPattern.Length)
			{
				curBullet = 0;
			}
		}
	}

	void FireBullet ()
	{
		if(activated){
			Vector3 bulletSpawnPos = transform.position + transform.forward* 0.5927744f + transform.up * 0.2643727f;
			Transform bullet = Instantiate(bulletPrefab, bulletSpawnPos, transform.rotation) as Transform;
			// The velocity is local forward, and the bullet spawns with the turret's rotation, so
			// it flies along the turret's facing.
			bullet.GetComponent<Turret_Bullet>().b_velocity = Vector3.forward * bulletSpeed;
			audio.PlayOneShot(fireSound);
		}
	}

	public void SwitchOn ()
	{
		activated = false;
	}
	
	public void SwitchOff ()
	{
		activated = true;
	}
}
