/*
 * Returns to the Menu scene two seconds after this scene starts.
 */
using UnityEngine;

public class LoseScreen : MonoBehaviour {

	void Start () {
		Invoke("GotoMenu", 2);
	}
	
	void GotoMenu ()
	{
		Application.LoadLevel ("Menu");
	}
}
