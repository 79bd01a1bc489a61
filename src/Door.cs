/*
 * Opens or closes a door on SwitchOn and SwitchOff, playing a queued animation, swapping between
 * the locked and unlocked textures and playing a sound. With startsOpened the meaning inverts, so
 * SwitchOn closes the door and SwitchOff reopens it.
 */
using UnityEngine;

public class Door : MonoBehaviour
{
	bool open;
	public bool startsOpened;

	Animation anim;
	public AudioClip openSound, closeSound;
	public Texture2D lockedTexture, unlockedTexture;
	private Renderer rend;

	void Start()
	{
		anim = GetComponentInChildren< Animation >();
		rend = GetComponentInChildren< Renderer >();

		if ( startsOpened )
			OpenDoor();
	}
	
	public void SwitchOn()
	{
		if ( !open && !startsOpened )
			OpenDoor();
		else if ( open && startsOpened )
			CloseDoor();
	}
	
	public void SwitchOff()
	{
		if ( open && !startsOpened )
			CloseDoor();
		else if ( !open && startsOpened )
			OpenDoor();
	}
	
	void OpenDoor()
	{
		open = true;
		// PlayQueued waits for any running door animation to finish before this one starts.
		anim.PlayQueued( "doorOpen");
		rend.material.mainTexture = unlockedTexture;
		audio.PlayOneShot( openSound );
	}
	
	void CloseDoor()
	{
		open = false;
		anim.PlayQueued( "doorClose" );
		rend.material.mainTexture = lockedTexture;
		audio.PlayOneShot( closeSound );
	}
	
	void SetOpen()
	{
		open = true;
	}
	
	void SetClosed()
	{
		open = false;
	}
}
