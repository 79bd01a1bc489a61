/*
 * Switches the material's main texture among the normal, spook and win face textures on request.
 */
using UnityEngine;

public class GhostFace : MonoBehaviour
{
	public Texture2D normalFace, spookFace, winFace;

	public void ShowNormalFace()
	{
		renderer.material.mainTexture = normalFace;
	}
	
	public void ShowSpookFace()
	{
		renderer.material.mainTexture = spookFace;
	}
	
	public void ShowWinFace()
	{
		renderer.material.mainTexture = winFace;
	}
}
