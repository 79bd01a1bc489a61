/*
 * Runs a level: it shows the title, toggles the pause menu with Escape, tracks completion time,
 * and handles winning, losing and restarts. Checkpoint progress lives in PlayerPrefs. When the
 * saved LevelName matches the loaded scene, Start restores the accumulated time, the ghost and
 * zombie positions and the named checkpoint. Restarting from a checkpoint reloads the scene after
 * adding the elapsed time, so time carries across deaths, while a full restart, quitting to the
 * menu or quitting the application clears it.
 */
using UnityEngine;

public class GameController : MonoBehaviour
{
	public GhostMovement ghost;
	public ZombieMovement zombie;
	GameObject pauseMenu;

	public string levelName;
	public string nextLevel;
	UnityEngine.UI.Text levelText;
	
	Animation elevator;
	public AudioClip elevatorNoise;
	
	float completionTime;
	bool wonLevel;

    /// <summary>
    /// Assigned in Awake; each scene load replaces it with that scene's controller.
    /// </summary>
    public static GameController instance { get; private set; }

    void Awake()
    {
        instance = this;
    }

	// Update is called once per frame
	void Update ()
	{
		if ( Input.GetKeyDown( KeyCode.F5 ) )
		{
			// Deleting the key makes the next scene load skip the checkpoint restore.
			PlayerPrefs.DeleteKey( "LevelName" );
		}	
		else if ( Input.GetKeyDown( KeyCode.Escape ) )
		{
			if ( pauseMenu.activeSelf == true )
			{
				pauseMenu.SetActive( false );
				Time.timeScale = 1;
			}
			else
			{
				pauseMenu.SetActive( true );
				Time.timeScale = 0;
			}
		}
	}

	void Start()
	{
		// GameObject.Find only returns active objects, so PausePanel must be active in the scene
		// until it is hidden further down.
		pauseMenu = GameObject.Find( "PausePanel" );
		levelText = GameObject.Find( "LevelText" ).GetComponent< UnityEngine.UI.Text >();
		if ( GameObject.Find( "elevatordoor" ))
			elevator = GameObject.Find( "elevatordoor" ).GetComponentInParent< Animation >();
		levelText.text = levelName;
		Invoke( "HideLevelTitle", 3.0f );
		pauseMenu.SetActive( false );


		// Matches only after a checkpoint restart in this same scene; a fresh entry or another
		// scene clears the key and starts at zero.
		if ( PlayerPrefs.GetString( "LevelName" ) == Application.loadedLevelName )
		{
			completionTime = PlayerPrefs.GetFloat( "Time" );
			Vector3 ghostPosition;
			ghostPosition.x = PlayerPrefs.GetFloat( "GhostX" );
			ghostPosition.y = PlayerPrefs.GetFloat( "GhostY" );
			ghostPosition.z = PlayerPrefs.GetFloat( "GhostZ" );
			Vector3 zombiePosition;
			zombiePosition.x = PlayerPrefs.GetFloat( "ZombieX" );
			zombiePosition.y = PlayerPrefs.GetFloat( "ZombieY" );
			zombiePosition.z = PlayerPrefs.GetFloat( "ZombieZ" );
			ghost.transform.position = ghostPosition;
			zombie.transform.position = zombiePosition;
			GameObject.Find ( PlayerPrefs.GetString( "CheckpointName" )).GetComponent< Checkpoint >().SetActivated();
		}
		else
		{
			completionTime = 0.0f;
			PlayerPrefs.DeleteKey( "LevelName" );
		}
	}
	
	void HideLevelTitle()
	{
		levelText.text = string.Empty;
	}
	
	public void LoseLevel()
	{
		Debug.Log ( "You lose!" );
		Invoke ( "ShowLoseScreen", 2.0f );
		levelText.text = "Dead";
	}
	
	public void WinLevel()
	{
		if ( !wonLevel )
		{
			// Restores the normal time scale, since the Invoke calls below use scaled time and
			// would stall while paused.
			Time.timeScale = 1;
			wonLevel = true;
			
			//unlock the level
			PlayerPrefs.SetInt( Application.loadedLevelName, 1 );
			PlayerPrefs.Save();
			
			// Adds this life's time to what earlier lives saved: dying at 40 s stores 40, and
			// winning 25 s after the reload shows 65.00.
			completionTime += Time.timeSinceLevelLoad;
			
			Debug.Log ( "You win!" );
			levelText.text = "Level complete\n\nCompletion time: " + completionTime.ToString ( "F2" );
			Invoke ( "CloseElevator", 2.0f );
			Invoke ( "ShowWinScreen", 3.0f );
			ghost.DoWinAnimation();
			zombie.DoWinAnimation();
		}
	}
	
	void CloseElevator()
	{
		if ( elevator != null )
			elevator.Play();
		// Skips the noise if the audio source is already playing, so sounds do not overlap.
		if ( !audio.isPlaying )
			audio.PlayOneShot( elevatorNoise );
	}
	
	void ShowLoseScreen()
	{
		RestartFromCheckPoint();
	}
	
	void ShowWinScreen()
	{
		Application.LoadLevel( nextLevel );
	}
	
	public void RestartLevel()
	{
		Time.timeScale = 1;
		completionTime = 0;
		PlayerPrefs.SetFloat( "Time", completionTime );
		// Removing LevelName makes Start in the reloaded scene take the fresh path with zero time.
		PlayerPrefs.DeleteKey( "LevelName" );
		PlayerPrefs.Save();
		Application.LoadLevel( Application.loadedLevelName );
	}
	
	public void RestartFromCheckPoint()
	{
		Time.timeScale = 1;
		
		completionTime += Time.timeSinceLevelLoad;
		PlayerPrefs.SetFloat( "Time", completionTime );
		PlayerPrefs.Save();
		
		Application.LoadLevel( Application.loadedLevelName );
	}
	
	public void QuitToMenu()
	{
		Time.timeScale = 1;
		
		completionTime = 0;
		
		PlayerPrefs.SetFloat( "Time", completionTime );
		PlayerPrefs.DeleteKey( "LevelName" );
		PlayerPrefs.Save();
		Application.LoadLevel( "Menu" );
	}
	
	void OnApplicationQuit()
	{
		completionTime = 0;
		PlayerPrefs.SetFloat( "Time", completionTime );
		PlayerPrefs.DeleteKey( "LevelName" );
		PlayerPrefs.Save();
	}
}
