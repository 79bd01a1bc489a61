/*
 * Shows the idle sprite at index facing; negative values leave the sprite unchanged.
 */
using UnityEngine;

public class GhostAnimator : MonoBehaviour
{
	public SpriteRenderer sprite;
	public Sprite[] idleSprite;
	
	public void SetFacing( int facing )
	{	
		if ( facing >= 0 )
			sprite.sprite = idleSprite[ facing ];
	}
}
