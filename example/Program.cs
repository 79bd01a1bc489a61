// The host's part, which Unity would do: it registers the scenes, loads the splash screen and steps
// frames, pressing the menu's first level button and moving the two players through level0 until
// the game is back on the menu after the win. It prints what the game logs and each change of the
// level title.
using UnityEngine;
using UnityEngine.UI;

// The way along which level0 is laid out: the camera's flattened forward.
Vector3 way = new Vector3(0.7071f, 0, 0.7071f);
Vector3 side = new Vector3(0.7071f, 0, -0.7071f);

Engine.scenes["Splash"] = () =>
{
	SplashScreen splash = Level.Make("Splash", Vector3.zero).AddComponent<SplashScreen>();
	splash.logo = Level.Make("Logo", Vector3.zero).AddComponent<SpriteRenderer>();
};
Engine.scenes["Menu"] = () =>
{
	Menu menu = Level.Make("Menu", Vector3.zero).AddComponent<Menu>();
	menu.levelButtons = new Button[3];
	for (int i = 0; i < 3; i++)
		menu.levelButtons[i] = Level.Make("Level" + i + "Button", Vector3.zero).AddComponent<Button>();
};
Engine.scenes["WinScene"] = () => Level.Make("WinScene", Vector3.zero).AddComponent<WinScene>();
Engine.scenes["level0"] = () =>
{
	GhostMovement ghost = Level.Ghost(side * 1.5f);
	ZombieMovement zombie = Level.Zombie(Vector3.zero);
	Level.Controller("The Lab", "WinScene", ghost, zombie);
	Level.Cameras(ghost, zombie);
	Level.Guard(way * 6 + side * 8, way * 4 + side * 8, way * 8 + side * 8);
	Door door = Level.Door(way * 8);
	Level.Switch(way * 3, 0.5f, door.gameObject).oneTimeActivation = true;
	Level.Checkpoint("Checkpoint1", way * 6, way * 6, way * 6 + side * 1.5f);
	Level.WinZone(way * 11);
};

Application.LoadLevel("Splash");
string title = "", level = null;
bool won = false;
for (int frame = 0; frame < 3000 && !(won && Application.loadedLevelName == "Menu"); frame++)
{
	Engine.Step(0.02f);
	if (Application.loadedLevelName != level)
	{
		level = Application.loadedLevelName;
		System.Console.WriteLine("[scene] " + level);
		if (level == "Menu" && !won)
			Object.FindObjectOfType<Menu>().LoadLevel(0);
	}
	GameObject levelText = GameObject.Find("LevelText");
	if (levelText && levelText.GetComponent<Text>().text != title)
	{
		title = levelText.GetComponent<Text>().text;
		System.Console.WriteLine("[title] " + title.Replace("\n\n", " / "));
		won |= title.StartsWith("Level complete");
	}
	// In level0: the zombie walks onto the switch and waits there for the door, then both players
	// walk through the checkpoint and the door into the win zone.
	float t = Time.timeSinceLevelLoad;
	bool inLevel = level == "level0";
	Engine.SetAxis("ZombieVertical", inLevel && (t < 0.6f || t > 1.6f && t < 3.2f) ? 1 : 0);
	Engine.SetAxis("GhostVertical", inLevel && t > 1.6f && t < 3.8f ? 1 : 0);
}
System.Console.WriteLine(won && Application.loadedLevelName == "Menu" ? "Back on the menu after the win." : "Did not get back to the menu after a win.");
return won && Application.loadedLevelName == "Menu" ? 0 : 1;
