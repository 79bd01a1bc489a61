/*
 * Covers the screens and level flow around play: splash fade, level menu, pause, checkpoints,
 * restart, quit, and the win and lose screens. Tests register empty setup actions in Engine.scenes
 * for each scene they expect to load. They build screen objects in a Load callback or use Play,
 * then read Application.loadedLevelName, Time.timeScale, PlayerPrefs and the title text after
 * advancing time. BuildMenu is shared setup that fills menu and buttons for the menu tests.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScreenTests : Host
{
	Button[] buttons;
	Menu menu;

	void BuildMenu()
	{
		menu = Level.Make("Menu", Vector3.zero).AddComponent<Menu>();
		buttons = new Button[3];
		for (int i = 0; i < 3; i++)
			buttons[i] = Level.Make("Button" + i, Vector3.zero).AddComponent<Button>();
		// Exactly three buttons, so the interactable arrays below always have three entries.
		menu.levelButtons = buttons;
	}

	[Fact]
	public void J1_Splash()
	{
		SpriteRenderer logo = null;
		Engine.scenes["Menu"] = () => { };
		Load("Splash", () =>
		{
			logo = Level.Make("Logo", Vector3.zero).AddComponent<SpriteRenderer>();
			Level.Make("Splash", Vector3.zero).AddComponent<SplashScreen>().logo = logo;
		});
		// The logo's alpha is about 0.5 at 0.5 s, 1 at 1.5 s and about 0.5 at 2.5 s. Menu loads
		// between 2.95 s and 3.15 s.
		Engine.Run(0.5f);
		Assert.InRange(logo.color.a, 0.45f, 0.55f);
		Engine.Run(1);
		Assert.InRange(logo.color.a, 0.99f, 1.01f);
		Engine.Run(1);
		Assert.InRange(logo.color.a, 0.4f, 0.6f);
		Engine.Run(0.45f);
		Assert.Equal("Splash", Application.loadedLevelName);
		Engine.Run(0.2f);
		Assert.Equal("Menu", Application.loadedLevelName);
	}

	[Fact]
	public void J2_Menu()
	{
		Engine.scenes["level0"] = () => { };
		PlayerPrefs.SetInt("level1", 1);
		PlayerPrefs.SetInt("level2", 2);
		Load("Menu", BuildMenu);
		// Opening the menu sets level0 to 1; with level1 = 1 and level2 = 2 saved, only the first
		// two buttons are interactable.
		Engine.Step(0.02f);
		Assert.Equal(1, PlayerPrefs.GetInt("level0"));
		Assert.Equal(new[] { true, true, false }, System.Array.ConvertAll(buttons, b => b.interactable));
		menu.PlayGame();
		Engine.Step(0.02f);
		Assert.Equal("level0", Application.loadedLevelName);
	}

	[Fact]
	public void MenuKeysUnlockAndWipeLevelsAndTheButtonsLoadAndQuit()
	{
		Engine.scenes["level2"] = () => { };
		Load("Menu", BuildMenu);
		// F2 unlocks every button and writes level10; F1 then deletes level10 and leaves only the
		// first button interactable.
		Engine.PressKey(KeyCode.F2);
		Engine.Run(0.04f);
		Assert.All(buttons, b => Assert.True(b.interactable));
		Assert.Equal(1, PlayerPrefs.GetInt("level10"));
		Engine.PressKey(KeyCode.F1);
		Engine.Run(0.04f);
		Assert.Equal(new[] { true, false, false }, System.Array.ConvertAll(buttons, b => b.interactable));
		Assert.False(PlayerPrefs.HasKey("level10"));
		menu.QuitGame();
		Assert.True(Engine.quit);
		menu.LoadLevel(2);
		Engine.Step(0.02f);
		Assert.Equal("level2", Application.loadedLevelName);
	}

	[Fact]
	public void J3_LevelStartAndPause()
	{
		Play();
		GameObject panel = GameObject.Find("PausePanel");
		Assert.Null(panel);
		Assert.Equal("Test", Title());
		Engine.Run(3);
		// The start title clears after 3 s; Escape pauses with timeScale 0, a second Escape hides
		// PausePanel and resumes, and F5 deletes the saved LevelName.
		Assert.Equal("", Title());
		Engine.PressKey(KeyCode.Escape);
		Engine.Step(0.02f);
		panel = GameObject.Find("PausePanel");
		Assert.Equal(0, Time.timeScale);
		Engine.PressKey(KeyCode.Escape);
		Engine.Step(0.02f);
		Assert.False(panel.activeSelf);
		Assert.Equal(1, Time.timeScale);
		PlayerPrefs.SetString("LevelName", "level0");
		Engine.PressKey(KeyCode.F5);
		Engine.Step(0.02f);
		Assert.False(PlayerPrefs.HasKey("LevelName"));
	}

	[Fact]
	public void PauseFreezesTheTimers()
	{
		Play();
		Engine.Run(1);
		Engine.PressKey(KeyCode.Escape);
		// Paused time does not count: 1 s plus 1.9 s is still Test, and the title clears only
		// after 3.1 s of unpaused time, despite the 5 s pause.
		Engine.Run(5);
		Assert.Equal("Test", Title());
		Engine.PressKey(KeyCode.Escape);
		Engine.Run(1.9f);
		Assert.Equal("Test", Title());
		Engine.Run(0.2f);
		Assert.Equal("", Title());
	}

	[Fact]
	public void ACheckpointSavedForAnotherLevelIsDropped()
	{
		PlayerPrefs.SetString("LevelName", "level9");
		PlayerPrefs.SetFloat("Time", 40);
		PlayerPrefs.SetFloat("ZombieX", 7);
		Play();
		// The checkpoint names level9, not the level being played, so it is deleted. The zombie
		// stays at the origin rather than ZombieX 7, and the win time is 0.02 s with no saved 40
		// added.
		Assert.False(PlayerPrefs.HasKey("LevelName"));
		Near(Vector3.zero, zombie.transform.position);
		game.WinLevel();
		Assert.Equal("Level complete\n\nCompletion time: 0.02", Title());
	}

	[Fact]
	public void J6_PauseMenuActions()
	{
		Engine.scenes["Menu"] = () => { };
		Play();
		Engine.Run(1);
		PlayerPrefs.SetString("LevelName", "level0");
		Engine.PressKey(KeyCode.Escape);
		Engine.Step(0.02f);
		GameController before = game;
		// RestartLevel replaces the GameController instance, unpauses, clears the checkpoint and
		// resets the timers. Application.Quit and QuitToMenu each clear LevelName as well.
		game.RestartLevel();
		Engine.Run(0.04f);
		Assert.NotSame(before, GameController.instance);
		Assert.Equal(1, Time.timeScale);
		Assert.False(PlayerPrefs.HasKey("LevelName"));
		Assert.Equal(0, PlayerPrefs.GetFloat("Time"));
		Assert.Equal(0.02f, Time.timeSinceLevelLoad, 3);
		PlayerPrefs.SetString("LevelName", "level0");
		Application.Quit();
		Assert.False(PlayerPrefs.HasKey("LevelName"));
		PlayerPrefs.SetString("LevelName", "level0");
		game.QuitToMenu();
		Engine.Step(0.02f);
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.False(PlayerPrefs.HasKey("LevelName"));
	}

	[Fact]
	public void J7_LoseAndWinScreens()
	{
		Engine.scenes["Menu"] = () => { };
		Load("WinScene", () => Level.Make("Win", Vector3.zero).AddComponent<WinScene>());
		// Both end screens return to Menu between 1.9 s and 2.1 s after loading.
		Engine.Run(1.9f);
		Assert.Equal("WinScene", Application.loadedLevelName);
		Engine.Run(0.2f);
		Assert.Equal("Menu", Application.loadedLevelName);
		Load("LoseScreen", () => Level.Make("Lose", Vector3.zero).AddComponent<LoseScreen>());
		Engine.Run(1.9f);
		Assert.Equal("LoseScreen", Application.loadedLevelName);
		Engine.Run(0.2f);
		Assert.Equal("Menu", Application.loadedLevelName);
	}
}
