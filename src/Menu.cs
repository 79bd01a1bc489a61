/*
 * Runs the main menu. Each level button i is unlocked only when the PlayerPrefs key "level"+i
 * holds 1, and LoadLevel opens the scene named "level" plus the number. F1 wipes saved progress
 * and F2 unlocks keys level0 to level10; both reload the menu so the buttons are read again.
 */
using UnityEngine;
using UnityEngine.UI;

public class Menu : MonoBehaviour {

	private int selectedOption = 0;

	public Button [] levelButtons;

	void Start () {
		// Level 0 is always unlocked, so the first button works even with no saved data.
		PlayerPrefs.SetInt("level0", 1);


		GetLoadedLevels();
	}

	void GetLoadedLevels ()
	{
		for (int i=0; i<levelButtons.Length; i++)
		{
			// A missing key or any value other than 1 leaves the button disabled.
			if (PlayerPrefs.HasKey("level" + i) && PlayerPrefs.GetInt("level" + i) == 1)
			{
				levelButtons[i].interactable = true;
			}
			else
			{
				levelButtons[i].interactable = false;
			}
		}
	}

	void Update () {

		if (Input.GetKeyDown(KeyCode.F1))
		{
			PlayerPrefs.DeleteAll();
			Application.LoadLevel (Application.loadedLevelName);
		}
		else if (Input.GetKeyDown (KeyCode.F2))
		{
			PlayerPrefs.SetInt("level0", 1);
			PlayerPrefs.SetInt("level1", 1);
			PlayerPrefs.SetInt("level2", 1);
			PlayerPrefs.SetInt("level3", 1);
			PlayerPrefs.SetInt("level4", 1);
			PlayerPrefs.SetInt("level5", 1);
			PlayerPrefs.SetInt("level6", 1);
			PlayerPrefs.SetInt("level7", 1);
			PlayerPrefs.SetInt("level8", 1);
			PlayerPrefs.SetInt("level9", 1);
			PlayerPrefs.SetInt("level10", 1);
			PlayerPrefs.Save();

			Application.LoadLevel (Application.loadedLevelName);
		}
	}

	public void PlayGame ()
	{
		LoadLevel(0);
	}

	public void LoadLevel (int level)
	{
		Application.LoadLevel ("level" + level);
	}

	void NewGame ()
	{
		Application.LoadLevel ("testscene");
	}

	void Continue ()
	{
		Application.LoadLevel("testscene");
	}



	public void QuitGame ()
	{
		Application.Quit();
	}

}
