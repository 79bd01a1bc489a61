using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the parts of a level in code, as the host: Unity would load them from a scene file.
/// Textures, clips and sprites are blank placeholders with a name.
/// </summary>
public static class Level
{
	public static GameObject Make(string name, Vector3 position, string tag = "Untagged", Transform parent = null)
	{
		GameObject go = new GameObject(name);
		go.tag = tag;
		go.transform.position = position;
		go.transform.parent = parent;
		return go;
	}

	public static BoxCollider Box(GameObject go, float size, bool trigger)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(size, size, size);
		// Standing on the ground: the object's position is at its feet.
		box.center = new Vector3(0, size / 2, 0);
		box.isTrigger = trigger;
		return box;
	}

	/// <summary>
	/// An original to copy, out of the scene.
	/// </summary>
	public static Transform Prefab(string name)
	{
		GameObject go = new GameObject(name);
		Engine.Prefab(go);
		return go.transform;
	}

	public static Renderer Skin(GameObject go, string texture)
	{
		Renderer r = go.AddComponent<Renderer>();
		r.material.mainTexture = new Texture2D(texture);
		return r;
	}

	public static AudioClip[] Clips(string name)
	{
		return new[] { new AudioClip(name + "1"), new AudioClip(name + "2") };
	}

	public static GameController Controller(string levelName, string nextLevel, GhostMovement ghost, ZombieMovement zombie)
	{
		GameController game = Make("GameController", Vector3.zero).AddComponent<GameController>();
		game.gameObject.AddComponent<AudioSource>();
		game.levelName = levelName;
		game.nextLevel = nextLevel;
		game.ghost = ghost;
		game.zombie = zombie;
		game.elevatorNoise = new AudioClip("elevatorNoise");
		Make("elevatordoor", new Vector3(0, 0, -3)).AddComponent<Animation>().clip = "elevatorClose";
		Make("LevelText", Vector3.zero).AddComponent<Text>();
		Make("PausePanel", Vector3.zero);
		return game;
	}

	/// <summary>
	/// The main camera, looking down at the level diagonally, with its second camera for the split
	/// screen and the audio listener.
	/// </summary>
	public static ZoomCam Cameras(GhostMovement ghost, ZombieMovement zombie)
	{
		GameObject main = Make("Main Camera", new Vector3(-6, 10, -6), "MainCamera");
		main.transform.rotation = Quaternion.Euler(new Vector3(30, 45, 0));
		main.AddComponent<Camera>();
		ZoomCam zoom = main.AddComponent<ZoomCam>();
		zoom.ghost = ghost.transform;
		zoom.zombie = zombie.transform;
		zoom.secondCam = Make("Second Camera", main.transform.position).AddComponent<Camera>();
		zoom.secondCam.enabled = false;
		zoom.audioListener = Make("Audio Listener", Vector3.zero).transform;
		return zoom;
	}

	public static GhostMovement Ghost(Vector3 position)
	{
		GameObject go = Make("Ghost", position, "Ghost");
		go.AddComponent<Rigidbody>();
		Box(go, 0.8f, true);
		go.AddComponent<AudioSource>().clip = new AudioClip("spook");
		GhostMovement ghost = go.AddComponent<GhostMovement>();
		ghost.anim = Make("ghostModel", position, parent: go.transform).AddComponent<Animator>();
		GameObject face = Make("ghostFace", position, parent: go.transform);
		Skin(face, "normalFace");
		ghost.ghostFace = face.AddComponent<GhostFace>();
		ghost.ghostFace.normalFace = (Texture2D)face.GetComponent<Renderer>().material.mainTexture;
		ghost.ghostFace.spookFace = new Texture2D("spookFace");
		ghost.ghostFace.winFace = new Texture2D("winFace");
		ghost.deathPrefab = Prefab("ghostDeath");
		return ghost;
	}

	/// <summary>
	/// The zombie; its model's Attack clip sends AttackHitFrame 0.3 s in and PostAttackSound 0.9 s in.
	/// </summary>
	public static ZombieMovement Zombie(Vector3 position)
	{
		GameObject go = Make("Zombie", position, "Zombie");
		go.AddComponent<Rigidbody>();
		Box(go, 0.8f, false);
		go.AddComponent<AudioSource>();
		ZombieMovement zombie = go.AddComponent<ZombieMovement>();
		GameObject model = Make("zombieModel", position, parent: go.transform);
		zombie.anim = model.AddComponent<Animator>();
		zombie.anim.AddEvent("Attack", 0.3f, "AttackHitFrame");
		zombie.anim.AddEvent("Attack", 0.9f, "PostAttackSound");
		model.AddComponent<ZombieAnimator>();
		zombie.bodyRenderer = Skin(Make("body", position, parent: model.transform), "zombieBody");
		zombie.clothingRenderer = Skin(Make("clothing", position, parent: model.transform), "zombieClothing");
		zombie.hairRenderer = Skin(Make("hair", position, parent: model.transform), "zombieBody");
		zombie.invincibleBody = new Texture2D("invincibleBody");
		zombie.invincibleClothing = new Texture2D("invincibleClothing");
		zombie.deathPrefab = Prefab("splatter");
		zombie.bloodPool = Prefab("bloodPool");
		zombie.bodyParts = Prefab("bodyParts");
		zombie.deathZombieMoan = new AudioClip("deathMoan");
		zombie.postAttackZombieMoan = new AudioClip("postAttackMoan");
		zombie.seeTargetZombieMoan = new AudioClip("seeTargetMoan");
		zombie.footstepSounds = Clips("zombieStep");
		return zombie;
	}

	/// <summary>
	/// A guard walking its waypoints; its model's Shoot clip sends OnShoot 0.3 s in.
	/// </summary>
	public static Guard Guard(Vector3 position, params Vector3[] waypoints)
	{
		GameObject go = Make("Guard", position, "Guard");
		go.AddComponent<Rigidbody>();
		Box(go, 0.8f, false);
		go.AddComponent<NavMeshAgent>();
		go.AddComponent<AudioSource>();
		Guard guard = go.AddComponent<Guard>();
		guard.waypoints = waypoints;
		guard.waitAtWaypoints = new float[waypoints.Length];
		GameObject model = Make("guardModel", position, parent: go.transform);
		guard.anim = model.AddComponent<Animator>();
		guard.anim.AddEvent("Shoot", 0.3f, "OnShoot");
		model.AddComponent<GuardAnimationEvents>().guard = guard;
		guard.muzzleFlash = Make("muzzleFlash", position, parent: go.transform).AddComponent<Light>();
		guard.gunShotSounds = Clips("gunShot");
		guard.footstepSounds = Clips("guardStep");
		guard.grabbedSound = new AudioClip("guardGrabbed");
		guard.deathPrefab = Prefab("blood");
		guard.bloodPool = Prefab("bloodPool");
		guard.guardGibs = Gibs();
		return guard;
	}

	/// <summary>
	/// Body pieces that burst apart.
	/// </summary>
	public static Transform Gibs()
	{
		Transform gibs = Make("guardGibs", Vector3.zero).transform;
		gibs.gameObject.AddComponent<GuardGibs>();
		foreach (Vector3 offset in new[] { new Vector3(0.3f, 0.5f, 0), new Vector3(-0.3f, 0.5f, 0) })
		{
			GameObject piece = Make("gib", offset, "Gib", gibs);
			piece.AddComponent<Rigidbody>();
			Box(piece, 0.2f, false);
		}
		Engine.Prefab(gibs.gameObject);
		return gibs;
	}

	public static GroundSwitch Switch(Vector3 position, float activationDelay, params GameObject[] targets)
	{
		GameObject go = Make("GroundSwitch", position);
		Box(go, 1, true);
		go.AddComponent<Animation>();
		Skin(go, "switchUp");
		GroundSwitch plate = go.AddComponent<GroundSwitch>();
		plate.targets = targets;
		plate.activationDelay = activationDelay;
		plate.linkedActivators = new Transform[0];
		plate.activatedTexture = new Texture2D("switchDown");
		plate.unactivatedTexture = (Texture2D)go.GetComponent<Renderer>().material.mainTexture;
		return plate;
	}

	/// <summary>
	/// A door with its kill trigger in the doorway.
	/// </summary>
	public static Door Door(Vector3 position)
	{
		GameObject go = Make("Door", position);
		Box(go, 1, false);
		go.AddComponent<Animation>();
		go.AddComponent<AudioSource>();
		Door door = go.AddComponent<Door>();
		door.lockedTexture = (Texture2D)Skin(go, "locked").material.mainTexture;
		door.unlockedTexture = new Texture2D("unlocked");
		door.openSound = new AudioClip("doorOpen");
		door.closeSound = new AudioClip("doorClose");
		GameObject doorway = Make("KillTrigger", position, parent: go.transform);
		Box(doorway, 1.2f, true);
		doorway.AddComponent<KillerDoor>();
		return door;
	}

	public static Checkpoint Checkpoint(string name, Vector3 position, Vector3 zombieStart, Vector3 ghostStart)
	{
		GameObject go = Make(name, position);
		Box(go, 1.5f, true);
		Skin(go, "checkpointOff");
		Checkpoint checkpoint = go.AddComponent<Checkpoint>();
		checkpoint.activatedTexture = new Texture2D("checkpointOn");
		checkpoint.zombieStartPosition = zombieStart;
		checkpoint.ghostStartPosition = ghostStart;
		return checkpoint;
	}

	public static WinZone WinZone(Vector3 position)
	{
		GameObject go = Make("WinZone", position);
		Box(go, 4, true);
		return go.AddComponent<WinZone>();
	}
}
