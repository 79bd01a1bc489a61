using UnityEngine;

public class CameraFacingBillboard : MonoBehaviour
{
	//the camera 
	private Camera m_Camera;
	
	//at start the gameobject gets the Camera, so you dont have to define it in the inspector
	void Start () 
	{
		m_Camera = Camera.main;
	}
	
	
	//every update call the gameobject gets turned towards to the camera.
	//transform.LookAt() is there the funcion does the turning towards.
	void Update () 
	{
		// Aligns with the camera's rotation instead of aiming at its position, so all sprites face
		// the same way.
		transform.LookAt(transform.position - m_Camera.transform.rotation * Vector3.back, m_Camera.transform.rotation * Vector3.up);
	}
}
