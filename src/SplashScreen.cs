/*
 * Fades the logo in over about a second, holds it for a second, fades it out at the same rate and
 * then loads the Menu scene.
 */
using UnityEngine;
using System.Collections;

public class SplashScreen : MonoBehaviour {

	public SpriteRenderer logo;

	private float opacity = 0;
	
	// Use this for initialization
	void Start () {
		StartCoroutine(FadeIn());
	}

	IEnumerator FadeIn ()
	{
		while (opacity < 100)
		{
			// Opacity is kept on a 0–100 scale at 100 per second and divided by 100 for the alpha
			// channel.
			opacity += Time.deltaTime*100;
			logo.color = new Color(1,1,1, opacity/100);
		
			yield return 0;
		}

		yield return 0;

		StartCoroutine(FadeOut());
	}

	IEnumerator FadeOut ()
	{
		yield return new WaitForSeconds(1);

		while (opacity > 0)
		{
			opacity -= Time.deltaTime*100;
			logo.color = new Color(1,1,1, opacity/100);
			
			yield return 0;
		}

		yield return 0;

		Application.LoadLevel ("Menu");
	}
}
