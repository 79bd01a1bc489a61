/*
 * Runs the guard, scientist and ghost hunter scripts in scenes built by Host.Play, with each enemy
 * added in Play's callback. The players are steered with Move or placed by their start positions,
 * and time is advanced in 0.02 s frames through Engine.Run and Engine.Step. The tests then assert
 * on animator states and flags, positions, played sounds, the level title and whether a player
 * object still exists. With Host's Way and Side axes, vertical 1 plus horizontal 1 moves a player
 * toward +x, and -1, -1 moves it toward -x.
 */
using UnityEngine;
using Xunit;

public class EnemyTests : Host
{
	[Fact]
	public void J15_Guard()
	{
		Guard guard = null;
		Play(() => guard = Level.Guard(new Vector3(4, 0, 0), new Vector3(4, 0, 0), new Vector3(4, 0, 2)));
		// The zombie starts at x 0 and walks toward +x, toward the guard's waypoints at x 4.
		Move("Zombie", 1, 1, 0.2f);
		Engine.Run(0.1f);
		Assert.True(guard.anim.GetCurrentAnimatorStateInfo(0).IsName("Alert"));
		// Steps frames until the zombie is destroyed, because the implicit bool of Object turns
		// false once the object is marked dead; the assertions below then see the frame of the
		// kill.
		while (zombie)
			Engine.Step(0.02f);
		Assert.True(guard.muzzleFlash.enabled && Heard(guard, "gunShot") && guard.anim.GetBool("Shooting"));
		Assert.True(guard.anim.GetCurrentAnimatorStateInfo(0).IsName("Shoot"));
		Assert.Equal("Dead", Title());
		// The muzzle flash must be off 0.12 s after the kill, so it is lit only briefly.
		Engine.Run(0.12f);
		Assert.False(guard.muzzleFlash.enabled);
	}

	[Theory]
	[InlineData(Guard.WaypointMode.LOOP, "0120120")]
	[InlineData(Guard.WaypointMode.PINGPONG, "0121012")]
	public void AGuardWalksItsWaypointsInOrderAndWaitsAtThem(Guard.WaypointMode mode, string order)
	{
		Guard guard = null;
		Vector3[] points = { new Vector3(10, 0, 0), new Vector3(12, 0, 0), new Vector3(12, 0, 2) };
		Play(() =>
		{
			guard = Level.Guard(points[0], points);
			guard.waypointMode = mode;
			guard.speed = 4;
			guard.waitAtWaypoints = new[] { 1.5f, 0, 0 };
		});
		// The guard starts on waypoint 0, so the visit string starts as "0" and grows by one digit
		// each time the guard reaches a different waypoint, until it is as long as the expected
		// order.
		string seen = "0";
		float stay = 0;
		float[] longest = new float[3];
		while (seen.Length < order.Length)
		{
			Engine.Step(0.02f);
			int at = System.Array.FindIndex(points, p => Vector3.Distance(p, guard.transform.position) < 0.01f);
			// The stay time grows by one frame only while the guard is on the same waypoint it
			// last reached; leaving, or the first frame on a new waypoint, resets it to 0.
			stay = at >= 0 && seen.EndsWith(at.ToString()) ? stay + 0.02f : 0;
			if (at >= 0)
			{
				seen += seen.EndsWith(at.ToString()) ? "" : at.ToString();
				// Clamp between the old longest and 99 keeps the larger of the two, so each slot
				// holds the longest stay seen at that waypoint.
				longest[at] = Mathf.Clamp(stay, longest[at], 99);
			}
		}
		Assert.Equal(order, seen);
		// Waypoint 0 has a 1.5 s wait, so its longest stay must be about that; waypoint 1 has
		// none, so the guard only passes through it.
		Assert.InRange(longest[0], 1.45f, 2);
		Assert.InRange(longest[1], 0, 0.5f);
	}

	[Fact]
	public void APingPongGuardWithOneWaypointStaysOnIt()
	{
		Vector3 point = new Vector3(10, 0, 0);
		// With one waypoint and PINGPONG there is nowhere to turn back to; after 2 s the guard
		// must still stand on it.
		Play(() => Level.Guard(point, point).waypointMode = Guard.WaypointMode.PINGPONG);
		Engine.Run(2);
		Near(point, Object.FindObjectOfType<Guard>().transform.position);
	}

	[Fact]
	public void AGuardSeesNoOneThroughAWallAndGivesUpAfterTwoSecondsWithoutAClearShot()
	{
		Guard guard = null;
		GameObject wall = null;
		Play(() =>
		{
			// The guard stands at x 2.5 and the zombie at x 0, so the wall at x 1.25 lies on the
			// line of sight between them.
			guard = Level.Guard(new Vector3(2.5f, 0, 0), new Vector3(2.5f, 0, 0), new Vector3(2.5f, 0, 0.4f));
			wall = Wall(new Vector3(1.25f, 0, 0));
		});
		zombie.SetInvincible(30);
		Engine.Run(1);
		Assert.False(guard.anim.GetCurrentAnimatorStateInfo(0).IsName("Alert"));
		wall.SetActive(false);
		Engine.Run(0.3f);
		Assert.True(guard.anim.GetCurrentAnimatorStateInfo(0).IsName("Alert"));
		// Rebuilding the wall after the guard turned alert leaves it with no clear shot; it must
		// stand still for the next 1.6 s and must have moved 1.6 s after that.
		wall.SetActive(true);
		Engine.Run(0.2f);
		Vector3 standing = guard.transform.position;
		Engine.Run(1.4f);
		Near(standing, guard.transform.position, 0);
		Engine.Run(1.6f);
		Assert.True(Vector3.Distance(standing, guard.transform.position) > 0.1f);
	}

	[Fact]
	public void AGuardChasesOnlyWithinReturnToPatrolDistanceOfItsWaypoint()
	{
		Guard guard = null;
		Play(() =>
		{
			guard = Level.Guard(new Vector3(2.5f, 0, 0), new Vector3(2.5f, 0, 0));
			guard.returnToPatrolDistance = 1.5f;
			guard.returnToPatrolAfterNoSightTime = 10;
		});
		zombie.SetInvincible(30);
		Engine.Run(1.1f);
		// The zombie walks toward -x, away from the guard, for the 250 frames (5 s) below.
		Engine.SetAxis("ZombieVertical", -1);
		Engine.SetAxis("ZombieHorizontal", -1);
		float farthest = 0;
		for (int i = 0; i < 250; i++)
		{
			Engine.Step(0.02f);
			farthest = Mathf.Clamp(Vector3.Distance(new Vector3(2.5f, 0, 0), guard.transform.position), farthest, 99);
		}
		// The guard may follow only a little past its 1.5 return distance before it turns back,
		// and must end on its waypoint, since the 10 s no-sight time has not run out.
		Assert.InRange(farthest, 1.5f, 1.9f);
		Near(new Vector3(2.5f, 0, 0), guard.transform.position);
	}

	[Fact]
	public void ASpookedGuardOrGhostHunterStandsForItsSpookTime()
	{
		Guard guard = null;
		GhostHunter hunter = null;
		Play(() =>
		{
			guard = Level.Guard(new Vector3(10, 0, 0), new Vector3(10, 0, 0), new Vector3(10, 0, 5));
			hunter = Hunter(new Vector3(20, 0, 0), new Vector3(20, 0, 0), new Vector3(20, 0, 5));
		});
		// 0.7 s lets both start walking between their waypoints before they are spooked.
		Engine.Run(0.7f);
		guard.GetSpooked();
		hunter.GetSpooked();
		Vector3 g = guard.transform.position, h = hunter.transform.position;
		// Both must still stand 1.46 s after the spook and move again by 1.76 s, which brackets
		// their spook time.
		Engine.Run(1.46f);
		Assert.True(guard.anim.GetBool("Spooked") && hunter.anim.GetBool("Spooked"));
		Assert.True(g == guard.transform.position && h == hunter.transform.position);
		Engine.Run(0.3f);
		Assert.False(guard.anim.GetBool("Spooked") || hunter.anim.GetBool("Spooked"));
		Assert.True(g != guard.transform.position && h != hunter.transform.position);
	}

	[Fact]
	public void J16_Scientist()
	{
		Scientist scientist = null;
		Play(() => scientist = Scientist(new Vector3(-7, 0, 0), new Vector3(-7, 0, 0), new Vector3(-7, 0, 2)));
		Engine.Run(0.7f);
		Assert.True(scientist.anim.GetBool("Walking"));
		// The ghost walks from x -3 toward -x, toward the scientist at x -7.
		Move("Ghost", -1, -1, 0.2f);
		Engine.Run(0.3f);
		Assert.True(scientist.anim.GetBool("ScaredByZombie"));
		Vector3 cowering = scientist.transform.position;
		Engine.Run(1);
		Near(cowering, scientist.transform.position, 0);
		// The cowering scientist must face the ghost, to within 0.05 in direction.
		Near((ghost.transform.position - cowering).normalized, scientist.transform.forward, 0.05f);
		// Walking the ghost back toward +x must end the scare at once, and walking must resume
		// within 0.5 s.
		Move("Ghost", 1, 1, 0.2f);
		Assert.False(scientist.anim.GetBool("ScaredByZombie"));
		Engine.Run(0.5f);
		Assert.True(scientist.anim.GetBool("Walking"));
	}

	[Fact]
	public void ASpookedScientistFacesTheGhostThenRunsTwoUnitsAway()
	{
		Scientist scientist = null;
		// The ghost starts at (-3, 0, 0), half a unit from the scientist.
		Play(() => (scientist = Scientist(new Vector3(-3, 0, 0.5f), new Vector3(-3, 0, 0.5f))).spookTime = 3);
		Engine.Run(0.7f);
		Assert.True(scientist.anim.GetBool("SpookedByGhost"));
		Near(new Vector3(-3, 0, 0.5f), scientist.transform.position, 0);
		Engine.Run(0.1f);
		Assert.True(scientist.anim.GetBool("Running"));
		Engine.Run(2.2f);
		// Running from the ghost along +z, the scientist must stop two units from where it stood.
		Near(new Vector3(-3, 0, 2.5f), scientist.transform.position);
	}

	[Fact]
	public void AScientistStaysAtItsConsoleWhichAnswersOnlyScientists()
	{
		Scientist scientist = null;
		ComputerConsole console = null;
		Door door = null, door2 = null;
		Play(() =>
		{
			console = Console(new Vector3(-3, 0, 3), true, (door = Level.Door(new Vector3(60, 0, 0))).gameObject);
			Console(new Vector3(20, 0, 0), true, (door2 = Level.Door(new Vector3(70, 0, 0))).gameObject);
			(scientist = Scientist(new Vector3(-8, 0, 3), new Vector3(-8, 0, 3), new Vector3(2, 0, 3))).speed = 4;
		}, ghostX: 20);
		Engine.Run(2);
		Vector3 there = scientist.transform.position;
		Engine.Run(1);
		Near(there, scientist.transform.position, 0);
		Assert.True(Heard(door, "doorOpen") && !Heard(door2, "doorOpen") && !ghost.anim.GetBool("usingConsole"));
		Assert.Equal(console.activatedTexture_scientist, Shown(console));
	}

	[Fact]
	public void J17_GhostHunter()
	{
		GhostHunter hunter = null;
		// The ghost starts at x 6.5 and then walks toward +x, toward the hunter's waypoints at x
		// 10.
		Play(() => hunter = Hunter(new Vector3(10, 0, 0), new Vector3(10, 0, 0), new Vector3(10, 0, 3)), ghostX: 6.5f);
		Engine.Run(0.7f);
		Assert.True(hunter.anim.GetFloat("WalkSpeed") > 0);
		Move("Ghost", 1, 1, 0.2f);
		while (ghost)
			Engine.Step(0.02f);
		LineRenderer line = hunter.GetComponent<LineRenderer>();
		Assert.True(line.enabled && hunter.muzzleFlash.enabled && Heard(hunter, "hunterShot"));
		Assert.True(hunter.GetComponentInChildren<ParticleSystem>().isPlaying);
		Assert.Equal("Dead", Title());
		// The beam must stay lit 0.18 s after the kill and be off by 0.22 s.
		Engine.Run(0.18f);
		Assert.True(line.enabled);
		Engine.Run(0.04f);
		Assert.False(line.enabled);
	}
}
