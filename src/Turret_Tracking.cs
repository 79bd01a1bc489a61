/*
 * Fires on a repeating delay schedule like the fixed turret, but its turretHead child turns about
 * the vertical axis toward the object tagged Zombie. Sight is checked only when a shot is due: a
 * linecast from above the head decides targetVisible, and Update turns the head only while that
 * flag is set. Bullets spawn with the head's rotation, so they fly where the head points.
 */
using UnityEngine;
using System.Collections;

public class Turret_Tracking : MonoBehaviour {
	public Transform bulletPrefab;
	
	public float bulletSpeed = 2;
	
	public float [] bulletDelayPattern;
	
	private int curBullet = 0;
	private Transform turret;
	private Transform target;
	private bool targetVisible =false;
	private bool activated = true;

	public float trackingSpeed = 20f;

	public AudioClip fireSound;
	
	// Use this for initialization
	void Start () {
		// The first shot comes only after the first delay, by which time turret and target below
		// have been set.
		StartCoroutine(ShootBulletPattern());
		turret = transform.FindChild("turretHead");
		// The target is looked up once by tag, so an object tagged Zombie must exist at start.
		target = GameObject.FindGameObjectWithTag("Zombie").transform;
	}

	void Update(){

		if (targetVisible) {
			Vector3 targetDir = target.transform.position - transform.position;
			// Level aim: the head turns only about the vertical axis.
			targetDir.y = 0;
			var targetRot = Quaternion.LookRotation (targetDir, Vector3.up);
			// RotateTowards turns at most trackingSpeed degrees per second; at the default 20 a
			// 90° turn takes 4.5 s.
			turret.rotation = Quaternion.RotateTowards(turret.transform.rotation, targetRot, trackingSpeed * Time.deltaTime);

		}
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
		if (activated) {
			RaycastHit hit;
			// The line runs from 1 unit above the head to the target's pivot; if the first hit is
			// not tagged Zombie, the flag is cleared and no shot is fired.
			if (Physics.Linecast (turret.transform.position + turret.transform.up * 1f, target.transform.position, out hit)) {
				if (hit.transform.tag == "Zombie") {
					targetVisible = true;
					// The offset uses the head's forward but the base's up.
					Vector3 bulletSpawnPos = transform.position + turret.transform.forward * 0.5927744f + transform.up * 0.3143727f;
					Transform bullet = Instantiate (bulletPrefab, bulletSpawnPos, turret.transform.rotation) as Transform;
					bullet.GetComponent<Turret_Bullet> ().b_velocity = Vector3.forward * bulletSpeed;
					audio.PlayOneShot (fireSound);
				} else{
					targetVisible = false;
				}
			} else {
				targetVisible = false;
			}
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
