/*
 * Each FixedUpdate, keeps an orthographic camera framing both the zombie and the ghost and places
 * the audio listener at their midpoint. While half their distance is below maxZoom, the camera
 * eases toward the midpoint and zooms to that half distance. Once it reaches maxZoom, a second
 * camera is enabled and the screen splits, each camera following one character at splitCamZoom.
 * JoinCameras restores a single full-screen view when they come closer again.
 */
using UnityEngine;

public class ZoomCam : MonoBehaviour {

	public Transform zombie;
	public Transform ghost;
	public float damping = 5;
	public float minZoom = 1.5f;
	public float maxZoom = 10;
	public float splitCamZoom = 2.5f;
	public Camera secondCam;
	public Transform audioListener;

	Vector3 centre;

	bool ghostOnLeft = true;
	
	void FixedUpdate () {
		audioListener.position = Vector3.Lerp(zombie.position, ghost.position, 0.5f);
		float dist = Vector3.Distance(zombie.position, ghost.position);
		// With maxZoom 10, for example, the view splits at a distance of 20 or more.
		if (dist/2 >= maxZoom) {
			if (!secondCam.enabled) {
				Debug.Log("Do split");
				SplitCameras();
			} else {
				// Update main
				Vector3 left;
				if (ghostOnLeft) { centre = ghost.position; left = zombie.position;}
				else { centre = zombie.position; left = ghost.position; }
				// The -6 on x and z keeps the camera at a fixed diagonal offset from the point it
				// follows, at its own height.
				transform.position = Vector3.Lerp(transform.position, new Vector3(centre.x - 6, transform.position.y, centre.z - 6), Time.deltaTime*damping);
				camera.orthographicSize = Mathf.Lerp(camera.orthographicSize, splitCamZoom, Time.deltaTime*damping);

				// Update left
				secondCam.transform.position = Vector3.Lerp(secondCam.transform.position, new Vector3(left.x-6, secondCam.transform.position.y, left.z-6), Time.deltaTime*damping);
				secondCam.orthographicSize = Mathf.Lerp(secondCam.orthographicSize, splitCamZoom, Time.deltaTime*damping);
			}
		} else {
			if (secondCam.enabled) {
				JoinCameras();
			}
			// The zoom target is half the distance, clamped between minZoom and maxZoom.
			camera.orthographicSize = Mathf.Lerp(camera.orthographicSize, Mathf.Clamp(dist/2, minZoom, maxZoom), Time.deltaTime*damping);
			centre = Vector3.Lerp(zombie.position, ghost.position, 0.5f);
			transform.position = Vector3.Lerp(transform.position, new Vector3(centre.x - 6, transform.position.y, centre.z - 6), Time.deltaTime*damping);
		}
	}

	void SplitCameras() {
		Debug.Log ("SplitCamera");
		// Turn on camera 
		secondCam.enabled = true;
		// The viewport starts half a screen to the left, so the main camera covers only the left
		// half of the screen.
		camera.rect = new Rect(-0.5f, 0f, 1f, 1f);
		// Need to figure out which one is on the left
		if (ghost.position.x <= zombie.position.x) {
			// Which character each camera follows is decided once, at split time; a tie in x
			// counts as the ghost being on the left.
			ghostOnLeft = true;
		} else {
			ghostOnLeft = false;
		}

		// Set to main cam position: 
		secondCam.transform.position = transform.position;
	}

	void JoinCameras() {
		Debug.Log("JoinCamera");
		secondCam.enabled = false;
		camera.rect = new Rect(0f, 0f, 1f, 1f);
	}

}
