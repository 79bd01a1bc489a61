/*
 * Exercises the ghost, the zombie and the zoom camera through the shared Host helpers. Each test
 * builds a level with Play, optionally placing walls, guards, scientists or hunters in its setup
 * callback. It then feeds input with Move or Engine.SetAxis and advances time with Engine.Run or
 * Engine.Step. Finally it checks positions, facing, animator parameters, heard sounds, spawned
 * effect objects and the title text. Ghost positions are measured from GhostStart along Way and
 * Side.
 */
using UnityEngine;
using Xunit;

public class PlayerTests : Host
{
	/// <summary>
	/// Expected ghost position right after Play; every ghost position check adds multiples of Way
	/// and Side to it.
	/// </summary>
	static readonly Vector3 GhostStart = new Vector3(-3, 0, 0);

	[Fact]
	public void J8_GhostMovement()
	{
		Play();
		Move("Ghost", 1, 0, 1);
		// One second of forward input carries the ghost five units along Way and turns it to face
		// Way.
		Near(GhostStart + Way * 5, ghost.transform.position);
		Near(Way, ghost.transform.forward, 0.05f);
		Move("Ghost", 0, -1, 0.4f);
		// A further 0.4 s of sideways input adds two units along -Side, the same five units per
		// second, and the ghost turns to face -Side.
		Near(GhostStart + Way * 5 - Side * 2, ghost.transform.position);
		Near(Side * -1, ghost.transform.forward, 0.05f);
	}

	[Fact]
	public void PhasingThroughAnInnerWallIgnoresInputAndGoesOneUnit()
	{
		Play(() => Wall(GhostStart + Way * 1.4f, "InternalWall", true));
		Engine.SetAxis("GhostVertical", 1);
		Engine.Run(0.1f);
		Move("Ghost", 0, 1, 0.3f);
		Engine.Run(0.3f);
		// With input still held after the wall is reached, the ghost stops at exactly 1.2 along
		// Way, 0.2 short of the wall. The 0.001 tolerance checks that the held axis adds nothing.
		Near(GhostStart + Way * 1.2f, ghost.transform.position, 0.001f);
	}

	[Fact]
	public void AnOuterWallPushesTheGhostBack()
	{
		Play(() => Wall(GhostStart + Way * 2, "ExternalWall", true));
		Move("Ghost", 1, 0, 1);
		// Free movement covers five units in one second, but with an external wall at two units
		// the ghost ends only 0.6 to 0.85 from its start.
		Assert.InRange(Vector3.Distance(GhostStart, ghost.transform.position), 0.6f, 0.85f);
	}

	[Fact]
	public void J9_GhostSpooking()
	{
		Guard guard = null;
		Play(() => guard = Level.Guard(GhostStart + Way * 2, GhostStart + Way * 2), zombieX: 10);
		Move("Ghost", 1, 0, 0.3f);
		// Both sides of the spook are checked: the guard's Spooked flag and the ghost's spooking
		// flag, followed by the face sprite and the sound.
		Assert.True(guard.anim.GetBool("Spooked") && ghost.anim.GetBool("spooking"));
		Assert.Equal(ghost.ghostFace.spookFace, Shown(ghost.ghostFace));
		Assert.True(Heard(ghost, "spook"));
	}

	[Fact]
	public void ASpookedScientistHoldsTheGhostStillAndTheFaceComesBackAfterHalfASecond()
	{
		Scientist scientist = null;
		Play(() => scientist = Scientist(GhostStart + Way * 1.2f, GhostStart + Way * 1.2f), zombieX: 10);
		Engine.SetAxis("GhostVertical", 1);
		Engine.Run(0.1f);
		// Captured 0.1 s in, once the scientist is spooked; the later movement checks are measured
		// from here.
		Vector3 held = ghost.transform.position;
		Assert.True(scientist.anim.GetBool("SpookedByGhost"));
		Engine.Run(0.4f);
		Assert.Equal(ghost.ghostFace.spookFace, Shown(ghost.ghostFace));
		Engine.Run(0.2f);
		Assert.Equal(ghost.ghostFace.normalFace, Shown(ghost.ghostFace));
		// At 0.7 s the ghost has not moved at all (tolerance zero) even with the axis held, yet by
		// 0.9 s it is more than 0.05 away, so the hold ends in between.
		Near(held, ghost.transform.position, 0);
		Engine.Run(0.2f);
		Assert.True(Vector3.Distance(held, ghost.transform.position) > 0.05f);
	}

	[Fact]
	public void J10_GhostDeath()
	{
		Play();
		Engine.scenes.Clear();
		ghost.LoseHP(4);
		Engine.Step(0.02f);
		// Four points of damage leave the ghost alive and the title unchanged; the fifth sets the
		// title to Dead at once, and the object is gone one step later.
		Assert.True(ghost && Title() == "Test");
		ghost.LoseHP(1);
		Assert.Equal("Dead", Title());
		Engine.Step(0.02f);
		Assert.False(ghost);
		// The ghostDeath effect lasts about two seconds: it is present 1.9 s after death and gone
		// by 2.0 s.
		Engine.Run(1.9f);
		Assert.NotNull(GameObject.Find("ghostDeath(Clone)"));
		Engine.Run(0.1f);
		Assert.Null(GameObject.Find("ghostDeath(Clone)"));
	}

	[Fact]
	public void J11_ZombieMovement()
	{
		Play();
		Move("Zombie", 1, 1, 0.5f);
		// Input (1, 1) is diagonal, yet the zombie ends on the x axis at 3.5355 facing +x, and
		// MovementSpeed reads 1.4142, the length of the (1, 1) input.
		Near(new Vector3(3.5355f, 0, 0), zombie.transform.position);
		Near(new Vector3(1, 0, 0), zombie.transform.forward, 0.05f);
		Assert.Equal(1.4142f, zombie.anim.GetFloat("MovementSpeed"), 3);
	}

	[Fact]
	public void J12_ZombieAttack()
	{
		Guard guard = null, other = null;
		// Both guards use alertRange 1 and sit 1.5 units on either side of the origin; only the
		// one at +x is grabbed, and other must survive.
		Play(() =>
		{
			(guard = Level.Guard(new Vector3(1.5f, 0, 0), new Vector3(1.5f, 0, 0))).alertRange = 1;
			(other = Level.Guard(new Vector3(-1.5f, 0, 0), new Vector3(-1.5f, 0, 0))).alertRange = 1;
		});
		Assert.True(Heard(guard, "guardGrabbed") && Heard(zombie, "seeTargetMoan"));
		Assert.True(zombie.anim.GetCurrentAnimatorStateInfo(0).IsName("Attack"));
		Move("Zombie", 0, -1, 0.26f);
		Assert.True(zombie.transform.position.x > 0);
		Assert.False(guard.anim.GetCurrentAnimatorStateInfo(0).IsName("Grabbed"));
		// Timeline after the pull-back: Grabbed shows by 0.32 s, the guard is still alive at 0.80
		// s and destroyed by 0.86 s, leaving guardGibs.
		Engine.Run(0.06f);
		Assert.True(guard.anim.GetCurrentAnimatorStateInfo(0).IsName("Grabbed"));
		Engine.Run(0.48f);
		Assert.True(guard);
		Engine.Run(0.06f);
		// postAttackMoan is not heard at the kill, only once the zombie moves again, and that move
		// covers one Way unit in 0.2 s.
		Assert.True(!guard && other && !Heard(zombie, "postAttackMoan"));
		Assert.NotNull(GameObject.Find("guardGibs(Clone)"));
		Vector3 before = zombie.transform.position;
		Move("Zombie", 1, 0, 0.2f);
		Near(before + Way, zombie.transform.position);
		Assert.True(Heard(zombie, "postAttackMoan"));
	}

	[Fact]
	public void GuardsAreGrabbedFirstThenScientistsThenGhostHunters()
	{
		Guard guard = null;
		Scientist scientist = null;
		GhostHunter hunter = null;
		Play(() =>
		{
			(guard = Level.Guard(new Vector3(1, 0, 0), new Vector3(1, 0, 0))).alertRange = 0.5f;
			scientist = Scientist(new Vector3(1, 0, 1), new Vector3(1, 0, 1));
			hunter = Hunter(new Vector3(1, 0, -0.8f), new Vector3(1, 0, -0.8f));
		});
		// With all three in reach, one target falls per second in a fixed order: guard by 1 s,
		// scientist by 2 s, hunter by 3 s.
		Engine.Run(1);
		// Each component converts to bool through UnityEngine.Object's implicit operator, which is
		// false once the object is destroyed.
		Assert.Equal(new[] { false, true, true }, new bool[] { guard, scientist, hunter });
		Engine.Run(1);
		Assert.Equal(new[] { false, false, true }, new bool[] { guard, scientist, hunter });
		Engine.Run(1);
		Assert.False(hunter);
		Assert.NotNull(GameObject.Find("bloodPool(Clone)"));
	}

	[Fact]
	public void NothingIsGrabbedBehindAWallOrWhileInvincible()
	{
		Guard guard = null;
		GameObject wall = null;
		Play(() =>
		{
			(guard = Level.Guard(new Vector3(1.5f, 0, 0), new Vector3(1.5f, 0, 0))).alertRange = 1;
			// The wall at x = 0.75 sits between the origin and the guard at 1.5, so no attack
			// starts in the first second.
			wall = Wall(new Vector3(0.75f, 0, 0));
		});
		Engine.Run(1);
		Assert.False(zombie.anim.GetCurrentAnimatorStateInfo(0).IsName("Attack"));
		// Invincibility of 2.5 s outlasts the wall's removal: the guard survives the next 1.5 s
		// and is taken within the following 2 s.
		zombie.SetInvincible(2.5f);
		Object.Destroy(wall);
		Engine.Run(1.5f);
		Assert.True(guard);
		Engine.Run(2);
		Assert.False(guard);
	}

	[Fact]
	public void J13_ZombieDeath()
	{
		Play();
		// Three points kill the zombie: two leave the title as Test, and the third sets Dead.
		zombie.LoseHP(2);
		Assert.Equal("Test", Title());
		zombie.LoseHP(1);
		Assert.Equal("Dead", Title());
		Assert.True(Heard(ghost, "deathMoan"));
		Engine.Step(0.02f);
		Assert.False(zombie);
		foreach (string left in new[] { "bodyParts(Clone)", "splatter(Clone)", "bloodPool(Clone)" })
			Assert.NotNull(GameObject.Find(left));
	}

	[Fact]
	public void AnInvincibleZombieTakesNoDamageAndDoesNotDie()
	{
		Play();
		zombie.SetInvincible(3);
		// Neither the death field nor a direct Die call takes effect while invincible; HP stays at
		// 3 and the title is unchanged.
		zombie.KillByDeathField();
		zombie.Die();
		Engine.Step(0.02f);
		Assert.True(zombie && zombie.GetHP() == 3 && Title() == "Test");
	}

	[Fact]
	public void J24_Camera()
	{
		Play(() => Level.Make("Billboard", Vector3.zero).AddComponent<CameraFacingBillboard>(), ghostX: -4);
		ZoomCam zoom = Object.FindObjectOfType<ZoomCam>();
		Engine.Run(3);
		// After 3 s the listener sits at (-2, 0, 0), halfway between the ghost at x = -4 and the
		// zombie at the origin. The camera sits at that point plus (-6, 10, -6), which gives (-8,
		// 10, -6).
		Near(new Vector3(-2, 0, 0), zoom.audioListener.position);
		Near(new Vector3(-8, 10, -6), zoom.transform.position);
		Assert.Equal(2, zoom.camera.orthographicSize, 2);
		Near(zoom.transform.forward, Object.FindObjectOfType<CameraFacingBillboard>().transform.forward);
		Move("Ghost", 0, -1, 3.5f);
		Engine.Run(3);
		// Once split, the main viewport shifts to x = -0.5 and follows the ghost at offset (-6,
		// 10, -6), while the second camera holds (-6, 10, -6). Moving back rejoins the view.
		Assert.True(zoom.secondCam.enabled);
		Assert.Equal(-0.5f, zoom.camera.rect.x);
		Near(ghost.transform.position + new Vector3(-6, 10, -6), zoom.transform.position, 0.05f);
		Near(new Vector3(-6, 10, -6), zoom.secondCam.transform.position, 0.05f);
		Assert.Equal(2.5f, zoom.secondCam.orthographicSize, 2);
		Move("Ghost", 0, 1, 3.5f);
		Assert.False(zoom.secondCam.enabled);
		Assert.Equal(0, zoom.camera.rect.x);
	}

	[Fact]
	public void TheScreenSplitsAtHalfTheDistanceReachingMaxZoomAndJoinsBelow()
	{
		Play();
		ZoomCam zoom = Object.FindObjectOfType<ZoomCam>();
		// x = -20 is the split point: -19.9 stays joined, -20 splits, and returning to -19.9
		// rejoins on the very next step.
		foreach (float x in new[] { -19.9f, -20, -19.9f })
		{
			ghost.transform.position = new Vector3(x, 0, 0);
			Engine.Step(0.02f);
			Assert.Equal(x == -20, zoom.secondCam.enabled);
			Assert.Equal(x == -20 ? -0.5f : 0, zoom.camera.rect.x);
		}
	}

	[Fact]
	public void J25_SmallParts()
	{
		GhostAnimator facing = null;
		Guard guard = null;
		GhostHunter hunter = null;
		Scientist scientist = null;
		Vector3 far = new Vector3(30, 0, 30);
		Play(() =>
		{
			facing = Level.Make("GhostSprite", Vector3.zero).AddComponent<GhostAnimator>();
			facing.sprite = facing.gameObject.AddComponent<SpriteRenderer>();
			facing.idleSprite = new[] { new Sprite("front"), new Sprite("side") };
			guard = Level.Guard(far, far);
			hunter = Hunter(far * 2, far * 2);
			scientist = Scientist(far * 3, far * 3);
		});
		// Facing -1 after 1 must leave the side idle sprite, the second entry of idleSprite.
		facing.SetFacing(1);
		facing.SetFacing(-1);
		Assert.Equal("side", facing.sprite.sprite.name);
		// Footstep messages go to the animators of the zombie, guard and hunter, but the
		// scientist's messages go to the scientist itself.
		zombie.anim.SendMessage("Footstep");
		guard.anim.SendMessage("Footstep");
		hunter.anim.SendMessage("Footstep");
		scientist.SendMessage("DoFootStepSound");
		scientist.SendMessage("DoBoneShake");
		zombie.anim.SendMessage("PostAttackSound");
		Assert.True(Heard(zombie, "zombieStep") && Heard(guard, "guardStep") && Heard(hunter, "hunterStep") && Heard(scientist, "scientistStep"));
		Assert.True(Heard(scientist, "boneShake") && Heard(zombie, "postAttackMoan"));
	}
}
