/*
 * Checks the level machinery: the win zone, checkpoints, vending machine, consoles, ground
 * switches, doors, death fields, death gas and turrets. Each test builds its pieces in Play's
 * scene, moves a player or a crate on a ground switch, steps time, and asserts on saved
 * PlayerPrefs, title text, textures, animations, sounds and which objects still exist. Machine and
 * Bullet build the shared parts. The timings assume the 0.04 s that Play has already run.
 */
using UnityEngine;
using Xunit;

public class MachineryTests : Host
{
	/// <summary>
	/// Far from both players, so doors and targets placed here are out of their way; Away * 2 is
	/// (120, 0, 0).
	/// </summary>
	static readonly Vector3 Away = new Vector3(60, 0, 0);

	/// <summary>
	/// Builds an object named after T, with a box, an audio source and a child particle system, and
	/// adds T last.
	/// </summary>
	static T Machine<T>(Vector3 at, float size, bool trigger) where T : MonoBehaviour, new()
	{
		GameObject go = Level.Make(typeof(T).Name, at);
		Level.Box(go, size, trigger);
		go.AddComponent<AudioSource>();
		Level.Make("particles", at, parent: go.transform).AddComponent<ParticleSystem>();
		return go.AddComponent<T>();
	}

	static Transform Bullet()
	{
		Transform bullet = Level.Prefab("bullet");
		bullet.gameObject.AddComponent<Turret_Bullet>();
		bullet.gameObject.AddComponent<Rigidbody>();
		Level.Box(bullet.gameObject, 0.1f, false);
		return bullet;
	}

	[Fact]
	public void J4_WinningALevel()
	{
		// An empty builder for WinScene, so the load at the end of the win can succeed.
		Engine.scenes["WinScene"] = () => { };
		// The ghost at x 0.5 and the zombie at x 0 both start inside the zone at the origin.
		Play(() => Level.WinZone(Vector3.zero), ghostX: 0.5f);
		Engine.Run(0.5f);
		Assert.Equal(1, PlayerPrefs.GetInt("level0"));
		// 0.04 s from Play plus the 0.5 s run gives 0.54, which matches "0.5" and one more digit.
		Assert.Matches(@"^Level complete\n\nCompletion time: 0\.5\d$", Title());
		Assert.True(ghost.anim.GetCurrentAnimatorStateInfo(0).IsName("win") && zombie.anim.GetCurrentAnimatorStateInfo(0).IsName("win"));
		while (Shown(ghost.ghostFace) != ghost.ghostFace.winFace)
			Engine.Step(0.02f);
		Assert.InRange(Time.timeSinceLevelLoad, 1.16f, 1.2f);
		Animation elevator = GameObject.Find("elevatordoor").GetComponent<Animation>();
		// The elevator must start closing, with its noise, between 1.3 and 1.36 s after the win
		// face appeared.
		Engine.Run(1.3f);
		Assert.False(elevator.IsPlaying("elevatorClose") || Heard(game, "elevatorNoise"));
		Engine.Run(0.06f);
		Assert.True(elevator.IsPlaying("elevatorClose") && Heard(game, "elevatorNoise"));
		Engine.Run(0.9f);
		// Only one clip is played by the controller through the whole win.
		Assert.Single(game.audio.played);
		Assert.Equal("level0", Application.loadedLevelName);
		Engine.Run(0.06f);
		Assert.Equal("WinScene", Application.loadedLevelName);
	}

	[Fact]
	public void OnePlayerAloneInTheWinZoneWinsNothing()
	{
		// The ghost stands at its default x of -3, outside the zone, so only the zombie is in it.
		Play(() => Level.WinZone(Vector3.zero));
		Engine.Run(1.5f);
		Assert.False(PlayerPrefs.HasKey("level0"));
		Assert.Equal("Test", Title());
	}

	[Fact]
	public void J5_LosingAndCheckpoints()
	{
		Checkpoint cp = null;
		Play(() =>
		{
			// Lifting the zombie to y 0.25 shows that the saved Y comes from the player, not from
			// the checkpoint's points, whose y is 9.
			zombie.transform.position = new Vector3(0, 0.25f, 0);
			cp = Level.Checkpoint("CP", Way * 2, new Vector3(5, 9, 5), new Vector3(6, 9, 6));
		});
		// 0.6 s along Way brings the zombie onto the checkpoint at Way * 2.
		Move("Zombie", 1, 0, 0.6f);
		Assert.Equal(new[] { 5, 0.25f, 5, 6, 0, 6 }, System.Array.ConvertAll(new[] { "ZombieX", "ZombieY", "ZombieZ", "GhostX", "GhostY", "GhostZ" }, PlayerPrefs.GetFloat));
		Assert.Equal("level0", PlayerPrefs.GetString("LevelName"));
		Assert.Equal("CP", PlayerPrefs.GetString("CheckpointName"));
		Assert.Equal(cp.activatedTexture, Shown(cp));
		Engine.Run(0.4f);
		ghost.LoseHP(5);
		Assert.Equal("Dead", Title());
		// The title must still read Dead 1.96 s after the death, and the respawn must have
		// happened by 2.02 s.
		Engine.Run(1.96f);
		Assert.Equal("Dead", Title());
		Engine.Run(0.06f);
		Near(new Vector3(5, 0.25f, 5), zombie.transform.position);
		Near(new Vector3(6, 0, 6), ghost.transform.position);
		Assert.Equal(cp.activatedTexture, Shown(cp));
		Engine.Run(1);
		game.WinLevel();
		// 0.04 + 0.6 + 0.4 + 1.96 + 0.06 + 1 = 4.06 s, so the timer runs on through the respawn.
		Assert.Matches(@"Completion time: 4\.0\d$", Title());
	}

	[Fact]
	public void ACheckpointTouchedTwiceSavesOnce()
	{
		Play(() => Level.Checkpoint("CP", Way * 2, Vector3.zero, Vector3.zero));
		Move("Zombie", 1, 0, 0.6f);
		// Clearing the prefs means any key seen later could only come from a second save.
		PlayerPrefs.DeleteAll();
		Move("Zombie", -1, 0, 0.6f);
		Move("Zombie", 1, 0, 0.6f);
		Assert.False(PlayerPrefs.HasKey("LevelName"));
	}

	[Fact]
	public void J14_VendingMachine()
	{
		// The zombie starts at the origin inside the machine, so it drinks during Play's frames.
		Play(() => Machine<VendingMachine>(Vector3.zero, 1, true).invincibilityTime = 4);
		Renderer[] skins = { zombie.bodyRenderer, zombie.hairRenderer, zombie.clothingRenderer };
		System.Func<string> look = () => string.Join(",", System.Array.ConvertAll(skins, r => r.material.mainTexture.name));
		Assert.True(zombie.invincible && zombie.anim.GetCurrentAnimatorStateInfo(0).IsName("Drink"));
		Assert.Equal("invincibleBody,invincibleBody,invincibleClothing", look());
		// HP stays 3 while invincible; the same hit after the effect ends drops it to 2.
		zombie.LoseHP(1);
		Assert.Equal(3, zombie.GetHP());
		Engine.Run(1.1f);
		// Walking out of the machine and back in must not restart the effect.
		Move("Zombie", -1, 0, 0.3f);
		Move("Zombie", 1, 0, 0.3f);
		// At about 2.14 s the zombie still shows the invincible skins. They blink back to normal
		// by 2.34 s and to invincible again by 2.54 s, and by 4.36 s the 4 s effect is over.
		Engine.Run(0.4f);
		Assert.Equal("invincibleBody,invincibleBody,invincibleClothing", look());
		Engine.Run(0.2f);
		Assert.Equal("zombieBody,zombieBody,zombieClothing", look());
		Engine.Run(0.2f);
		Assert.Equal("invincibleBody,invincibleBody,invincibleClothing", look());
		Engine.Run(1.82f);
		Assert.False(zombie.invincible);
		Assert.Equal("zombieBody,zombieBody,zombieClothing", look());
		zombie.LoseHP(1);
		Assert.Equal(2, zombie.GetHP());
	}

	[Fact]
	public void J18_ComputerConsole()
	{
		ComputerConsole console = null;
		Door door = null;
		// The console stands at the ghost's default x of -3, so the ghost starts on it.
		Play(() => console = Console(new Vector3(-3, 0, 0), false, (door = Level.Door(Away)).gameObject));
		Animation doorAnimation = door.GetComponent<Animation>();
		Assert.True(ghost.anim.GetBool("usingConsole"));
		// During the 0.5 s activation delay the texture flips between on and off. The door opens,
		// and the on texture stays, only after the delay.
		Engine.Run(0.16f);
		Assert.Equal(console.activatedTexture, Shown(console));
		Engine.Run(0.16f);
		Assert.Equal(console.deactivatedTexture, Shown(console));
		Assert.False(doorAnimation.IsPlaying("doorOpen"));
		Engine.Run(0.2f);
		Assert.True(doorAnimation.IsPlaying("doorOpen") && Heard(console, "consoleOn"));
		Assert.Equal(console.activatedTexture, Shown(console));
		// Walking the ghost away turns the console off at once; the door must be closing within
		// the next second.
		Move("Ghost", -1, 0, 0.4f);
		Assert.False(ghost.anim.GetBool("usingConsole"));
		Assert.Equal(console.deactivatedTexture, Shown(console));
		Assert.True(Heard(console, "consoleOff"));
		Engine.Run(1);
		Assert.True(doorAnimation.IsPlaying("doorClose"));
	}

	[Fact]
	public void LeavingAConsoleBeforeItsDelayCancels()
	{
		Door door = null;
		Play(() => Console(new Vector3(-3, 0, 0), false, (door = Level.Door(Away)).gameObject));
		// The ghost leaves within 0.4 s, before the 0.5 s delay runs out.
		Move("Ghost", -1, 0, 0.4f);
		Engine.Run(1);
		Assert.False(door.GetComponent<Animation>().IsPlaying("doorOpen"));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void LinkedActivatorsHoldTheTargetsUntilAllAreActive(bool linkedPressed)
	{
		Door door = null;
		Play(() =>
		{
			ComputerConsole console = Console(new Vector3(-3, 0, 0), false, (door = Level.Door(Away)).gameObject);
			// The linked switch sits under the zombie at the origin, or at x 9 where nothing
			// presses it.
			console.linkedActivators = new[] { Level.Switch(new Vector3(linkedPressed ? 0 : 9, 0, 0), 0, Level.Door(Away * 2).gameObject).transform };
		});
		Engine.Run(0.6f);
		Assert.Equal(linkedPressed, door.GetComponent<Animation>().IsPlaying("doorOpen"));
	}

	[Fact]
	public void OneTimeActivatorsStayOn()
	{
		Door door = null, door2 = null;
		ComputerConsole console = null;
		Transform crate = null;
		Play(() =>
		{
			console = Console(new Vector3(-3, 0, 0), false, (door = Level.Door(Away)).gameObject);
			console.oneTimeActivation = true;
			crate = Crate((door2 = Level.Door(Away * 2)).gameObject);
			// The crate's switch is the only ground switch in the scene.
			Object.FindObjectOfType<GroundSwitch>().oneTimeActivation = true;
		});
		Engine.Run(0.6f);
		Move("Ghost", -1, 0, 0.4f);
		// Both activators are released here, yet neither door may close and the console keeps its
		// on texture.
		crate.position = Away;
		Engine.Run(1);
		Assert.False(Heard(door, "doorClose") || Heard(door2, "doorClose"));
		Assert.Equal(console.activatedTexture, Shown(console));
	}

	[Fact]
	public void AOneTimeSwitchPressedTooEarlyFiresOnceItsLinkedSwitchWithNoTargetsIsOn()
	{
		GroundSwitch plate = null, linked = null;
		Door door = null;
		Transform crate = null;
		Play(() =>
		{
			crate = Crate((door = Level.Door(Away)).gameObject);
			plate = Object.FindObjectOfType<GroundSwitch>();
			plate.oneTimeActivation = true;
			plate.linkedActivators = new[] { (linked = Level.Switch(Way * 1.5f, 0)).transform };
		});
		// The crate is moved off first, so the one-time plate is not pressed while its linked
		// switch is still off.
		crate.position = Away * 2;
		Move("Zombie", 1, 0, 0.3f);
		Assert.True(linked.GetActivated());
		// Putting the crate back once the linked switch is on must open the door within 0.1 s.
		crate.position = plate.transform.position;
		Engine.Run(0.1f);
		Assert.True(door.GetComponent<Animation>().IsPlaying("doorOpen"));
	}

	[Fact]
	public void J19_GroundSwitch()
	{
		GroundSwitch plate = null;
		Door door = null;
		// The plate has a 0.5 s delay and lies at Way * 1.5, on the zombie's path.
		Play(() => plate = Level.Switch(Way * 1.5f, 0.5f, (door = Level.Door(Away)).gameObject));
		Animation plateAnimation = plate.GetComponent<Animation>();
		Move("Zombie", 1, 0, 0.3f);
		Assert.True(plateAnimation.IsPlaying("floorSwitchDown"));
		Assert.False(door.GetComponent<Animation>().IsPlaying("doorOpen"));
		Engine.Run(0.5f);
		Assert.True(door.GetComponent<Animation>().IsPlaying("doorOpen"));
		Assert.Equal(plate.activatedTexture, Shown(plate));
		Move("Zombie", -1, 0, 0.4f);
		// Leaving the plate raises it and closes the door without waiting for the delay.
		Assert.True(plateAnimation.IsPlaying("floorSwitchUp") && Heard(door, "doorClose"));
		Assert.Equal(plate.unactivatedTexture, Shown(plate));
	}

	[Fact]
	public void NeitherTheGhostNorGibsPressASwitch()
	{
		GroundSwitch plate = null;
		Play(() =>
		{
			plate = Level.Switch(new Vector3(-3, 0, 0), 0, Level.Door(Away).gameObject);
			// Gibs are dropped onto the switch at (-3, 0, 0), where the ghost also stands.
			Object.Instantiate(Level.Gibs(), new Vector3(-3, 0, 0), Quaternion.identity);
		});
		Engine.Run(0.5f);
		Assert.False(plate.GetActivated() || plate.GetComponent<Animation>().IsPlaying("floorSwitchDown"));
	}

	[Fact]
	public void J20_Doors()
	{
		Door door = null;
		Guard guard = null;
		Play(() =>
		{
			// The zombie starts on the switch, so both doors open at once. The zombie then walks
			// into the doorway at Way * 2, while the guard stands in the doorway at Away.
			Level.Switch(Vector3.zero, 0, (door = Level.Door(Way * 2)).gameObject, Level.Door(Away).gameObject);
			guard = Level.Guard(Away, Away);
		});
		Animation doorAnimation = door.GetComponent<Animation>();
		Assert.True(doorAnimation.IsPlaying("doorOpen") && Heard(door, "doorOpen"));
		Assert.Equal(door.unlockedTexture, Shown(door));
		Move("Zombie", 1, 0, 0.4f);
		Assert.Equal(door.lockedTexture, Shown(door));
		Assert.True(Heard(door, "doorClose") && doorAnimation.IsPlaying("doorOpen"));
		Engine.Run(0.8f);
		// Both must survive until the door has begun closing, and be gone 0.1 s later.
		Assert.True(doorAnimation.IsPlaying("doorClose") && zombie && guard);
		Engine.Run(0.1f);
		Assert.False(zombie || guard);
		Assert.Equal("Dead", Title());
	}

	[Fact]
	public void ADoorThatStartsOpenTakesTheSignalsReversed()
	{
		Door door = null;
		Transform crate = null;
		Play(() =>
		{
			door = Level.Door(Away * 2);
			// The crate presses the switch from the start. The door first opens and then, taking
			// the signal reversed, closes and locks.
			door.startsOpened = true;
			crate = Crate(door.gameObject);
		});
		Assert.True(Heard(door, "doorOpen") && Heard(door, "doorClose"));
		Assert.Equal(door.lockedTexture, Shown(door));
		crate.position = Away;
		Engine.Run(0.04f);
		Assert.Equal(door.unlockedTexture, Shown(door));
	}

	[Fact]
	public void J21_DeathField()
	{
		DeathField field = null;
		Guard guard = null;
		Play(() =>
		{
			field = Machine<DeathField>(Way * 2, 1.5f, true);
			Level.Skin(field.gameObject, "field");
			field.zapSound = new AudioClip("zap");
			// The ghost stands in the first field and must survive it; the zombie then walks into
			// the same field.
			ghost.transform.position = Way * 2;
			Machine<DeathField>(Away, 1.5f, true);
			guard = Level.Guard(Away + new Vector3(0, 0, 1.3f), Away);
		});
		Engine.Run(0.2f);
		Assert.False(Heard(field, "zap"));
		Move("Zombie", 1, 0, 0.4f);
		Assert.True(Heard(field, "zap"));
		Assert.False(zombie || guard);
		Assert.True(ghost);
		Assert.Equal("Dead", Title());
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void DeathFieldSwitchingAndItsDelays(bool startsOn)
	{
		DeathField field = null;
		Transform crate = null;
		Play(() =>
		{
			field = Machine<DeathField>(Away * 2, 1, true);
			Level.Skin(field.gameObject, "field");
			field.startsActivated = startsOn;
			crate = Crate(field.gameObject);
		});
		// With the crate holding the switch down from the start, the field is on exactly when it
		// does not start on.
		Assert.Equal(!startsOn, field.collider.enabled && field.renderer.enabled);
		// The release lasts 0.5 s, the press 0.1 s, then comes the final release. After 0.9 s the
		// field must still be in its old state, and by 1.1 s it must have switched, so the brief
		// press does not hold.
		crate.position = Away;
		Engine.Run(0.5f);
		crate.position = new Vector3(50, 0, 0);
		Engine.Run(0.1f);
		crate.position = Away;
		Engine.Run(0.9f);
		Assert.Equal(!startsOn, field.collider.enabled);
		Engine.Run(0.2f);
		Assert.Equal(startsOn, field.collider.enabled && field.renderer.enabled);
	}

	[Fact]
	public void J22_DeathGas()
	{
		DeathGas gas = null;
		Guard guard = null;
		Play(() =>
		{
			// The zombie stands in the gas at the origin and the guard in the gas at Away. The
			// crate's switch turns both on from the start, so one more frame kills both.
			Crate((gas = Machine<DeathGas>(Vector3.zero, 2, true)).gameObject, Machine<DeathGas>(Away, 2, true).gameObject);
			guard = Level.Guard(Away, Away);
		});
		Engine.Step(0.02f);
		Assert.True(gas.GetComponentInChildren<ParticleSystem>().isPlaying);
		Assert.False(zombie || guard);
		Assert.Equal("Dead", Title());
	}

	[Theory]
	[InlineData(1.5f, false, true)]
	[InlineData(2.5f, false, false)]
	[InlineData(2.5f, true, true)]
	public void DeathGasLingersTwoSeconds(float walkInAt, bool switchBackOn, bool dies)
	{
		DeathGas gas = null;
		Transform crate = null;
		// The gas lies at Way * 3, in the zombie's path. Moving the crate off at once switches it
		// off.
		Play(() => crate = Crate((gas = Machine<DeathGas>(Way * 3, 2, true)).gameObject));
		crate.position = Away;
		Engine.Run(0.04f);
		Assert.False(gas.GetComponentInChildren<ParticleSystem>().isPlaying);
		Engine.Run(1);
		if (switchBackOn)
			crate.position = new Vector3(50, 0, 0);
		// The zombie walks in at walkInAt seconds after the release. At 1.5 s the gas still
		// lingers and kills, and at 2.5 s it is gone. If the crate is put back at 1 s, the gas is
		// on again and kills.
		Engine.Run(walkInAt - 1);
		Move("Zombie", 1, 0, 0.4f);
		Assert.Equal(dies, !zombie);
	}

	[Fact]
	public void J23_Turrets()
	{
		Turret_Static turret = null;
		Transform crate = null;
		Play(() =>
		{
			turret = Machine<Turret_Static>(new Vector3(0, 0, -4), 0.1f, false);
			turret.bulletPrefab = Bullet();
			turret.bulletSpeed = 10;
			turret.bulletDelayPattern = new[] { 0.3f, 0.6f };
			turret.fireSound = new AudioClip("fire");
			crate = Crate(turret.gameObject);
		});
		// The crate keeps the turret off for 1.5 s, so nothing may be fired.
		Engine.Run(1.5f);
		Assert.Empty(turret.audio.played);
		crate.position = Away;
		Engine.Run(0.35f);
		// 0.35 s after release one shot is fired and one bullet flies. By 0.65 s there have been
		// two shots, the zombie is dead, and again one bullet is alive.
		Assert.Single(turret.audio.played);
		Assert.Single(Object.FindObjectsOfType<Turret_Bullet>());
		Assert.True(zombie);
		Engine.Run(0.3f);
		Assert.Equal(2, turret.audio.played.Count);
		Assert.False(zombie);
		Assert.Single(Object.FindObjectsOfType<Turret_Bullet>());
	}

	[Theory]
	[InlineData("Scientist", true)]
	[InlineData("Guard", true)]
	[InlineData("Untagged", false)]
	public void ABulletKillsOnlyZombiesGuardsAndScientists(string tag, bool killed)
	{
		Scientist target = null;
		Play(() =>
		{
			Turret_Static turret = Machine<Turret_Static>(new Vector3(10, 0, -4), 0.1f, false);
			turret.bulletPrefab = Bullet();
			turret.bulletSpeed = 10;
			// The long second delay leaves a single shot in the 0.7 s window. Whether or not it
			// kills, the bullet must be gone by then.
			turret.bulletDelayPattern = new[] { 0.3f, 5 };
			target = Scientist(new Vector3(10, 0, 0), new Vector3(10, 0, 0));
			target.tag = tag;
		});
		Engine.Run(0.7f);
		Assert.Equal(killed, !target);
		Assert.Empty(Object.FindObjectsOfType<Turret_Bullet>());
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void ATrackingTurretFiresAndTurnsOnlyWithAClearLine(bool wall)
	{
		Turret_Tracking turret = null;
		Play(() =>
		{
			turret = Machine<Turret_Tracking>(new Vector3(0, 0, -5), 0.1f, false);
			Level.Make("turretHead", turret.transform.position, parent: turret.transform);
			turret.bulletPrefab = Bullet();
			turret.bulletDelayPattern = new[] { 0.3f };
			// The wall stands between the turret at (0, 0, -5) and the zombie, which is moved to
			// (2, 0, 0).
			if (wall)
				Wall(new Vector3(0.4f, 0.5f, -2.5f));
			zombie.transform.position = new Vector3(2, 0, 0);
		});
		Engine.Run(1.5f);
		Assert.Equal(!wall, turret.audio.played.Count > 0);
		// A head turned more than 5 degrees from +z shows the turret turned toward the zombie.
		Assert.Equal(!wall, Vector3.Angle(turret.transform.FindChild("turretHead").forward, Vector3.forward) > 5);
	}
}
