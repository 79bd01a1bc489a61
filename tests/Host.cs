using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Does the host's part for each test: the engine stand-in starts empty, scenes are built in code
/// (mostly with the example's builders) and loaded, and frames are stepped.
/// </summary>
public abstract class Host
{
	// The camera's flattened forward and right: where the vertical and horizontal axes move players.
	protected static readonly Vector3 Way = new Vector3(0.7071f, 0, 0.7071f), Side = new Vector3(0.7071f, 0, -0.7071f);
	/// <summary>
	/// Set by Play's scene builder, so they stay null until Play has run.
	/// </summary>
	protected GhostMovement ghost;
	protected ZombieMovement zombie;
	protected GameController game;

	protected Host()
	{
		// xUnit makes a new instance for each test, so each test starts from a reset engine.
		Engine.Reset();
	}

	protected static void Load(string name, System.Action build)
	{
		// Registers the builder under the scene name, replacing any earlier one, so that LoadLevel
		// can find it.
		Engine.scenes[name] = build;
		Application.LoadLevel(name);
		Engine.Step(0.02f);
	}

	/// <summary>
	/// Loads "level0" with the two players, the controller and the cameras, and runs its first frame.
	/// </summary>
	protected void Play(System.Action extras = null, float zombieX = 0, float ghostX = -3)
	{
		Load("level0", () =>
		{
			ghost = Level.Ghost(new Vector3(ghostX, 0, 0));
			zombie = Level.Zombie(new Vector3(zombieX, 0, 0));
			game = Level.Controller("Test", "WinScene", ghost, zombie);
			Level.Cameras(ghost, zombie);
			if (extras != null)
				extras();
		});
		// Together with the frame run in Load, two 0.02 s frames (0.04 s) have passed when Play
		// returns; the tests' timings count from there.
		Engine.Step(0.02f);
	}

	protected static string Title()
	{
		return GameObject.Find("LevelText").GetComponent<Text>().text;
	}

	protected static Texture Shown(Component c)
	{
		// The first renderer on the component's object or an active child below it.
		return c.GetComponentInChildren<Renderer>().material.mainTexture;
	}

	protected static bool Heard(Component c, string clip)
	{
		// The test on a skips entries that are null or destroyed. Names are matched by prefix, so
		// any clip whose name starts with the given text counts.
		return c.audio.played.Exists(a => a && a.name.StartsWith(clip));
	}

	protected static void Near(Vector3 expected, Vector3 actual, float within = 0.01f)
	{
		// The default tolerance is 0.01, and a within of 0 demands the exact position.
		Assert.True(Vector3.Distance(expected, actual) <= within, "expected " + expected + ", got " + actual + ", off by " + Vector3.Distance(expected, actual));
	}

	/// <summary>
	/// The axis names are the player name plus Vertical or Horizontal. Both axes go back to 0
	/// afterward, so the player stands still in later frames.
	/// </summary>
	protected static void Move(string player, float vertical, float horizontal, float seconds)
	{
		Engine.SetAxis(player + "Vertical", vertical);
		Engine.SetAxis(player + "Horizontal", horizontal);
		Engine.Run(seconds);
		Engine.SetAxis(player + "Vertical", 0);
		Engine.SetAxis(player + "Horizontal", 0);
	}

	/// <summary>
	/// A crate standing on a ground switch wired to the targets; moving the crate off releases it.
	/// </summary>
	protected static Transform Crate(params GameObject[] targets)
	{
		// The switch and the crate share (50, 0, 0), so the crate holds the switch down from the
		// first frame. Moving the crate's transform elsewhere releases the switch, and moving it
		// back presses it again.
		Level.Switch(new Vector3(50, 0, 0), 0, targets);
		GameObject crate = Level.Make("Crate", new Vector3(50, 0, 0));
		crate.AddComponent<Rigidbody>();
		Level.Box(crate, 0.5f, false);
		return crate.transform;
	}

	protected static GameObject Wall(Vector3 at, string tag = "Untagged", bool trigger = false)
	{
		GameObject wall = Level.Make("Wall", at, tag);
		Level.Box(wall, 1, trigger);
		return wall;
	}

	protected static Scientist Scientist(Vector3 at, params Vector3[] waypoints)
	{
		GameObject go = Level.Make("Scientist", at, "Scientist");
		go.AddComponent<Rigidbody>();
		Level.Box(go, 0.8f, false);
		go.AddComponent<NavMeshAgent>();
		go.AddComponent<AudioSource>();
		Scientist s = go.AddComponent<Scientist>();
		s.anim = go.AddComponent<Animator>();
		s.waypoints = waypoints;
		// One zero wait per waypoint, so the scientist never pauses.
		s.waitAtWaypoints = new float[waypoints.Length];
		s.guardGibs = Level.Gibs();
		s.deathPrefab = Level.Prefab("blood");
		s.bloodPool = Level.Prefab("bloodPool");
		s.footstepSounds = Level.Clips("scientistStep");
		s.boneShakeSound = new AudioClip("boneShake");
		return s;
	}

	/// <summary>
	/// A ghost hunter; its model's Shooting clip sends OnShoot 0.3 s in.
	/// </summary>
	protected static GhostHunter Hunter(Vector3 at, params Vector3[] waypoints)
	{
		GameObject go = Level.Make("GhostHunter", at);
		Level.Box(go, 0.8f, false);
		go.AddComponent<NavMeshAgent>();
		go.AddComponent<AudioSource>();
		go.AddComponent<LineRenderer>().enabled = false;
		GhostHunter h = go.AddComponent<GhostHunter>();
		h.waypoints = waypoints;
		h.waitAtWaypoints = new float[waypoints.Length];
		GameObject model = Level.Make("hunterModel", at, parent: go.transform);
		h.anim = model.AddComponent<Animator>();
		h.anim.AddEvent("Shooting", 0.3f, "OnShoot");
		model.AddComponent<GhostHunterAnimationEvents>().ghostHunter = h;
		Level.Make("ghostJuice", at, parent: go.transform).AddComponent<ParticleSystem>();
		h.muzzleFlash = Level.Skin(Level.Make("muzzleFlash", at, parent: go.transform), "flash");
		h.gunShotSounds = Level.Clips("hunterShot");
		h.footstepSounds = Level.Clips("hunterStep");
		h.guardGibs = Level.Gibs();
		h.deathPrefab = Level.Prefab("blood");
		h.bloodPool = Level.Prefab("bloodPool");
		return h;
	}

	protected static ComputerConsole Console(Vector3 at, bool forScientist, params GameObject[] targets)
	{
		GameObject go = Level.Make("Console", at);
		Level.Box(go, 1.5f, true);
		go.AddComponent<AudioSource>();
		ComputerConsole c = go.AddComponent<ComputerConsole>();
		// The off texture is the one Skin puts on the console's own material, so the console first
		// shows it.
		c.deactivatedTexture = (Texture2D)Level.Skin(go, "consoleOff").material.mainTexture;
		c.activatedTexture = new Texture2D("consoleOn");
		c.deactivatedTexture_scientist = new Texture2D("scientistConsoleOff");
		c.activatedTexture_scientist = new Texture2D("scientistConsoleOn");
		c.onSound = new AudioClip("consoleOn");
		c.offSound = new AudioClip("consoleOff");
		c.activationDelay = 0.5f;
		c.forScientistUse = forScientist;
		c.targets = targets;
		// Empty, so no other activator holds the targets back.
		c.linkedActivators = new Transform[0];
		return c;
	}
}
