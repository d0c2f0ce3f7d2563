/*
 * Keeps one persistent game controller alive across scene loads and routes the game between menu,
 * adventure, battle and tournament modes. Awake loads saved settings and progress and infers the
 * starting mode from the scene name. Scene changes always pass through StartLoadScene,
 * LoadSceneCoroutine and LoadScene, guarded by levelEndDecided. Players and creatures are kept in
 * arrays that spawning, death handling, AI culling and hostility lookups all read. A ten-faction
 * relation table, rebuilt on each mode change, decides who is hostile to whom. In the editor it
 * also offers a keyboard tool that places markers and builds closed-room triggers from them.
 */
using UnityEngine;
using System.Collections;

public class GameHandler : MonoBehaviour
{
	/// <summary>
	/// Backing field for the Instance property; set by the first GameHandler to wake, and any later
	/// copy destroys itself.
	/// </summary>
	private static GameHandler instance;
	public GameObject playerPrefab;
	/// <summary>
	/// Candidate spawn points handed in by SpawnPlayers; indexed directly by player number there
	/// and picked at random by GetStartPos.
	/// </summary>
	[HideInInspector] public Vector2[] startPositions;
	public float deathTimeOut; // Time until the death screen is displayed
	
	// Sound stuff
	public bool muteSounds;
	public bool muteMusic;

	//quality settings
	public bool forceLowFps;

	//seed stuff
	public bool useSeed;
	public int seed;
	
	public bool hideMouse;

	// Variables regarding the levels player can play
	// 0 = HUB, [1...] = LVL'N'Stage
	private CreatureScript[] creatures;
	/// <summary>
	/// Level number of the current adventure run; the hub counts as 0, and level 6 follows its own
	/// scene order in LoadNext.
	/// </summary>
	public int atLevel;
	public bool demoGameProgress;
	/// <summary>
	/// Where the player is inside a level run; LoadNext walks STAGE0, STAGE1, STAGE2, FIGHT and
	/// back to HUB, and LoadScene uses it to decide whether lives are refilled.
	/// </summary>
	public enum LevelProgressState{HUB = 0, STAGE0 = 1, STAGE1 = 2, STAGE2 = 3, FIGHT = 4}
	public LevelProgressState levelProgress;
	/// <summary>
	/// Ten-by-ten relation table built by InitFactions; it is null until the first SetGameState
	/// that rebuilds it, so faction lookups before that fail.
	/// </summary>
	private FactionSettings[] factions;	
	public GameState gameState;
	
	// Level & scene handling
	[HideInInspector] public CameraController cam;
	public GameObject loadingScreen;
	public GameObject MBPcrest;

	// Part description
	public TextAsset partDescriptionDataFile;
	[HideInInspector] public DescriptionDataScript partDescriptionData;
	
	//AI Spawning management:
	private bool forceLowFpsOn;
	/// <summary>
	/// Highest level unlocked; -1 is treated by LoadNext as a first start and turned into 0.
	/// </summary>
	private int gameProgress;
	private int totalBits;
	/// <summary>
	/// Round-robin cursor into creatures for DeactivateDistantAI; only one creature is checked per
	/// frame.
	/// </summary>
	private int AIcheck;
	
	// Misc stuff
	[HideInInspector] public bool levelEndDecided;
	[HideInInspector] public bool fightWinnerDetermined;
	
	//1.2 DialogStuff
	public TextAsset dialogDataFile;
	[HideInInspector] public DialogDataScript2 dialogData;
	
	/// <summary>
	/// Starts empty and is grown and shrunk through ArrayUtilities with ref, so the array object is
	/// replaced on each add or remove and cached references go stale.
	/// </summary>
	private GameObject[] players = new GameObject[0];
	public string[] playerMats = new string[4];
	public GameObject[] playerIndicatorEffects = new GameObject[4];
	
	public bool createBGInEditor;
	public bool useInspectorBuild; //uses the inspector's playbuild for testing purposes
	public GameObject sceneFader;
	
	[HideInInspector] public int tournamentProgress;
	/// <summary>
	/// Finish place per player number in a battle match, filled in by PlayerDied; the last survivor
	/// keeps the 0 the array starts with.
	/// </summary>
	[HideInInspector] public int[] playerBattleWinPlaces;
	[HideInInspector] public int playerBattleDroppedOutCount;
	public GameObject matchFinishedEffectPrefab;
	
	public string updateVersion;
	[HideInInspector] public string latestUpdateVersion; //since static loading after an update wont load actual values, this fixes it since those values are backed up by Git
	public string emailFilter;
	
	public bool collectionOpen;
	[HideInInspector] public float versusTimeLimit;
	/// <summary>
	/// Seconds left in a battle match; counted down in Update only while versusTimerGo is true and
	/// versusTimeLimit is above zero.
	/// </summary>
	[HideInInspector] public float versusTimer;
	
	//Designer Tools
	private int maxFactions = 10;
	
	//End cam transform
	public Vector3 winCamPos = new Vector3(1.86f,-0.2f,-3.6f);
	public Vector3 winCamRot = new Vector3(348.0f,336.5f,358.0f);
	
	//Versus fight settings
	[HideInInspector] public int versusLives = 4;
	/// <summary>
	/// Cleared by LockPlayers(true) and set by LockPlayers(false), so the match clock only runs
	/// while players can move.
	/// </summary>
	bool versusTimerGo = false;
	
	//Custom Levels
	Texture2D[] customLevels = new Texture2D[CUSTOM_LEVELS];
	public Color32[] allowedCustomLevelBlocks;
	
	void Awake()
	{
		// A second GameHandler arriving with a new scene marks its Controls as already set up and
		// removes itself, leaving the persistent instance in charge.
		if (instance != null)
		{
			GetComponent<Controls>().init = true; //do not init controls again
			Destroy (gameObject);
		}
		else
		{
			QualitySettings.SetQualityLevel(3, true); //3 is the set high profile, WHICH in the editor might be default 5: Fantastic, and therefore default to a very high profile
			latestUpdateVersion = updateVersion;
			
			partDescriptionData = new DescriptionDataScript(partDescriptionDataFile.text);
			dialogData = new DialogDataScript2(dialogDataFile.text);
			
			instance = this;
			// Progress and settings are read before the game state is chosen so that SetGameState
			// and later scene loads work with saved values.
			gameProgress = SaveScript.LoadGameProgress();
			totalBits = SaveScript.LoadTotalBits();
			LoadGraphicsSettings();
			SetMusicVolume(SaveScript.LoadMusicVolume());
			SetSoundVolume(SaveScript.LoadSoundVolume());
			LoadCustomLevels();
			versusLives = SaveScript.LoadVersusLives();
			versusTimeLimit = SaveScript.LoadVersusTimeLimit();
			
			// Demo builds cap progress at 1 regardless of what the save holds, for example a saved
			// 4 becomes 1.
			if (demoGameProgress)
			{
				if (gameProgress > 1)
				{
					gameProgress = 1;
				}
			}
			
			DontDestroyOnLoad(gameObject);
			
			if(useSeed)
			{
				Random.seed = seed;
			}
			
			forceLowFpsOn = forceLowFps;
			if(forceLowFps)
			{
				QualitySettings.vSyncCount = 2;
			}
			
			if (hideMouse)
			{
				Screen.showCursor = false;
			}
			
			// The starting mode comes from the scene name: any name containing "Hub" or "Lvl" is
			// adventure, exact names pick lobbies and ceremonies, and anything unmatched falls
			// back to the menu.
			if (Application.loadedLevelName.Contains("Hub") || Application.loadedLevelName.Contains("Lvl"))
			{
				SetGameState(GameState.ADVENTURE);
			}
			else if (Application.loadedLevelName == "BattleLobby")
			{
				SetGameState(GameState.BATTLE_LOBBY);
			}
			else if (Application.loadedLevelName.Contains("BattleArena"))
			{
				SetGameState(GameState.BATTLE_MATCH);
			}
			else if (Application.loadedLevelName == "TournamentLobby")
			{
				SetGameState(GameState.TOURNAMENT_LOBBY);
			}
			else if (Application.loadedLevelName.Contains("TournamentArena"))
			{
				SetGameState(GameState.TOURNAMENT_MATCH);
			}
			else if (Application.loadedLevelName == "TournamentCeremony")
			{
				SetGameState(GameState.TOURNAMENT_CEREMONY);
			}
			else
			{
				SetGameState(GameState.MENU);
			}
			
			// The address list is only printed when the inspector field holds text.
			if (emailFilter != string.Empty)
			{
				EmailFilter();
			}
		}
	}
	
	void Start()
	{
		// Resolution is applied again in Start with the saved values, after LoadGraphicsSettings
		// already did so in Awake.
		SetRes(SaveScript.LoadResWidth(), SaveScript.LoadResHeight());
	}
	
	const int CUSTOM_LEVELS = 3;
	
	void LoadCustomLevels()
	{
		for (int i = 0; i < customLevels.Length; i++)
		{
			StartCoroutine(LoadCustomLevel(i));
		}
	}
	
	/// <summary>
	/// Checks a loaded custom level image and, when it passes, replaces every pixel outside the
	/// allowed palette with transparent white. The image must be 10 to 100 pixels per side in steps
	/// of ten, so 30x20 passes and 35x20 fails. It also needs at least four pure (255,255,0) pixels
	/// and at least one pure (255,0,255) pixel. The cleaned pixels are written back only when all
	/// checks pass, so a rejected image stays untouched. Alpha is ignored when matching the
	/// palette. An index outside 0..2 throws.
	/// </summary>
	public bool CustomLevelPlayable(int num)
	{
		if (customLevels[num] == null)
		{
			return false;
		}
		
		if (customLevels[num].width < 10 || customLevels[num].height < 10 || customLevels[num].width > 100 || customLevels[num].height > 100)
		{
			return false;
		}
		
		if (customLevels[num].width % 10 != 0 || customLevels[num].height % 10 != 0)
		{
			return false;
		}
		// GetPixels32 hands back a separate array, so edits below do not reach the texture until
		// SetPixels32 and Apply.
		Color32[] colors = customLevels[num].GetPixels32();
		bool p2Spawn = false;
		int p1SpawnCount = 0;
		
		for (int i = 0; i < colors.Length; i++)
		{
			if (colors[i].r == 255 && colors[i].g == 255 && colors[i].b == 0)
			{
				p1SpawnCount++;
			}
			else if (colors[i].r == 255 && colors[i].g == 0 && colors[i].b == 255)
			{
				p2Spawn = true;
			}
			else
			{
				bool allow = false;
				for (int a = 0; a < allowedCustomLevelBlocks.Length; a++)
				{
					if (colors[i].r == allowedCustomLevelBlocks[a].r && colors[i].g == allowedCustomLevelBlocks[a].g && colors[i].b == allowedCustomLevelBlocks[a].b)
					{
						allow = true;
						break;
					}
				}
				
				if (!allow)
				{
					colors[i] = new Color32(255,255,255,0);
				}
			}
		}
		
		// Fewer than four spawn pixels of the first kind, or none of the second kind, rejects the
		// level.
		if (p1SpawnCount < 4 || !p2Spawn)
		{
			return false;
		}
		
		customLevels[num].SetPixels32(colors);
		customLevels[num].Apply();
		return true;
	}
	
	/// <summary>
	/// Reads CustomLevel1.png to CustomLevel3.png from the data folder's Resources/Level directory
	/// into slots 0 to 2; the slot stays empty until the request finishes.
	/// </summary>
	IEnumerator LoadCustomLevel(int num)
	{
		WWW www = new WWW("file://"+Application.dataPath+"/Resources/Level/CustomLevel"+(num+1)+".png");
		yield return www;
		customLevels[num] = www.texture;
	}
	
	public Texture2D GetCustomLevel(int num)
	{
		return customLevels[num];
	}

	/// <summary>
	/// Splits emailFilter on tabs and spaces, keeps only tokens containing "@", and prints them
	/// joined with ", " (with a trailing separator). For "a@x  b c@y" it prints "a@x, c@y, ".
	/// </summary>
	void EmailFilter()
	{
		System.Collections.ArrayList emails = new System.Collections.ArrayList();
		string currentEmail = string.Empty;
		for (int i = 0; i < emailFilter.Length; i++)
		{
			if (emailFilter[i].ToString() == "\t" || emailFilter[i].ToString() == " ")
			{
				if (currentEmail.Contains("@"))
				{
					emails.Add(currentEmail);
				}
				currentEmail = string.Empty;
			}
			else
			{
				currentEmail += emailFilter[i];
			}
		}
		if (currentEmail.Contains("@"))
		{
			emails.Add(currentEmail);
		}

		currentEmail = string.Empty;
		
		foreach(string email in emails)
		{
			currentEmail += email+", ";
		}
		
		print(currentEmail);
	}

	/// <summary>
	/// Per frame: applies vSync toggles, runs the locking or countdown for the current scene end or
	/// battle match, culls distant AI in adventure outside fights, and runs editor-only tools.
	/// </summary>
	void Update()
	{
		if(forceLowFps != forceLowFpsOn)
		{
			if(forceLowFps)
			{
				QualitySettings.vSyncCount = 2;
			}
			else
			{
				QualitySettings.vSyncCount = 1;
			}
			forceLowFpsOn = forceLowFps;
		}
		
		// While a scene change is pending, players are locked every frame, which also halts the
		// battle clock through versusTimerGo.
		if (levelEndDecided)
		{
			LockPlayers(true);
		}
		else if (gameState == GameState.BATTLE_MATCH && versusTimerGo)
		{
			// A time limit of zero or less disables the countdown entirely; reaching zero clamps
			// the timer and forces a result.
			if (versusTimer > 0 && versusTimeLimit > 0)
			{
				versusTimer -= Time.deltaTime;
				if (versusTimer <= 0)
				{
					versusTimer = 0;
					TimeOutFinishMatch();
				}
			}
		}
		
		if(gameState == GameState.ADVENTURE && levelProgress != LevelProgressState.FIGHT) //if not in fight, AKA no enemies, turn off far away AI
		{
			DeactivateDistantAI();
		}
		
		if (Application.isEditor)
		{
			TriggerTool();
		
			// Editor shortcut that kills every non-human player; when the trigger tool is active
			// the same key also places a marker.
			if (Input.GetKeyDown(KeyCode.K))
			{
				for(int i = 0; i < players.Length; i++)
				{
					if(players[i] != null)
					{
						if(players[i].GetComponent<DynamicObject>().human == false)
						{
							players[i].GetComponent<DynamicObject>().Die();
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Takes the player out of the array before destroying it, so camera status and the array no
	/// longer refer to it.
	/// </summary>
	public void DestroyAllPlayers()
	{
		for (int i = 0; i < players.Length; i++)
		{
			if (players[i])
			{
				GameObject p = players[i];
				RemovePlayer(players[i]);
				Destroy(p);
			}
		}
	}

	public void DestroyAllCreatures()
	{
		if(creatures == null)
		{
			return;
		}
		// Each living creature dies through its DynamicObject, then the list is emptied whatever
		// the deaths did to it.
		foreach(CreatureScript c in creatures)
		{
			if(c != null)
			{
				c.dynamic.Die();
			}
		}
		ResetCreatures();
	}
	

	public void DestroyAllCreaturesHostileToPlayers()
	{
		if(creatures == null)
		{
			return;
		}
		foreach(CreatureScript c in creatures)
		{
			// Only creatures whose faction is hostile to faction 0, the adventure player faction,
			// are killed; the list itself is kept.
			if(c != null && GetFactionRelation(c.dynamic.GetFaction(),0) == FactionRelation.hostile)
			{
				c.dynamic.Die();
			}
		}
	}
	

	//Close room trigger creation tools!
	Transform close1;
	Transform close1End;
	Transform close2;
	Transform close2End;
	
	Transform checkpoint;
	Transform teleport;
	
	public GameObject triggerPrefab;
	public GameObject spawnMarkerPrefab;
	public GameObject checkPointMarkerPrefab;
	public GameObject close1MarkerPrefab;
	public GameObject close2MarkerPrefab;
	
	/// <summary>
	/// Up to five spawn markers, chosen with number keys 1 to 5.
	/// </summary>
	Transform[] spawns = new Transform[5];
	
	bool trigToolActive;
	/// <summary>
	/// Editor tool driven by single key presses; Q switches it on, and once on, Q builds the
	/// trigger and Backspace discards all markers. Markers are placed at the first player's
	/// position, so players[0] must exist.
	/// </summary>
	void TriggerTool()
	{
		if (trigToolActive)
		{
			if (Input.GetKeyDown(KeyCode.K)) // BLUE OUTER
			{
				CreateClose(1, false);
			}
			if (Input.GetKeyDown(KeyCode.I))
			{
				CreateClose(1, true);
			}
			
			
			
			if (Input.GetKeyDown(KeyCode.L)) //RED OUTER
			{
				CreateClose(2, false);
			}
			if (Input.GetKeyDown(KeyCode.O))
			{
				CreateClose(2, true);
			}
			
			
			
			if (Input.GetKeyDown(KeyCode.C))
			{
				if (!checkpoint)
				{
					checkpoint = ((GameObject)Instantiate(checkPointMarkerPrefab)).transform;
				}
				// Coordinates are rounded to whole units by adding 0.5 and truncating, then lifted
				// one unit; x 3.6 becomes 4, y 2.2 becomes 3. Truncation goes toward zero, so -0.7
				// becomes 0.
				checkpoint.position = new Vector2((int)(players[0].transform.position.x+0.5f), (int)(players[0].transform.position.y+0.5f) + 1);
			}
			if (Input.GetKeyDown(KeyCode.T)) //GREEN
			{
				if (!teleport)
				{
					teleport = ((GameObject)Instantiate(checkPointMarkerPrefab)).transform;
				}
				teleport.position = new Vector2((int)(players[0].transform.position.x+0.5f), (int)(players[0].transform.position.y+0.5f) + 1);
			}
			else //TEAL
			{
				if (Input.GetKeyDown(KeyCode.Alpha1))
				{
					CreateSpawnMarker(0);
				}
				else if (Input.GetKeyDown(KeyCode.Alpha2))
				{
					CreateSpawnMarker(1);
				}
				else if (Input.GetKeyDown(KeyCode.Alpha3))
				{
					CreateSpawnMarker(2);
				}
				else if (Input.GetKeyDown(KeyCode.Alpha4))
				{
					CreateSpawnMarker(3);
				}
				else if (Input.GetKeyDown(KeyCode.Alpha5))
				{
					CreateSpawnMarker(4);
				}
			}
			if (Input.GetKeyDown(KeyCode.Q))
			{
				CreateTrigger();
			}
			else if (Input.GetKeyDown(KeyCode.Backspace))
			{
				CancelTriggerTool();
			}
		}
		else if (Input.GetKeyDown(KeyCode.Q))
		{
			Debug.Log("TRIGGER CREATE TOOL ACTIVATED :D");
			trigToolActive = true;
		}
	}
	
	//default OR positioned by building
	void CreateClose( int num, bool end)
	{

		Vector2 posi = new Vector2(players[0].transform.position.x, players[0].transform.position.y);
		posi = new Vector2((int)(posi.x+0.5f), (int)(posi.y+0.5f));
		if (num == 1)
		{
			if (end)
			{
				if (!close1End)
				{
					close1End = ((GameObject)Instantiate(close1MarkerPrefab)).transform;
				}
				close1End.position = posi;//auto 'round'
			}
			else
			{
				if (!close1)
				{
					close1 = ((GameObject)Instantiate(close1MarkerPrefab)).transform;
				}
				close1.position = posi;//auto 'round'
			}
		}
		else
		{
			if (end)
			{
				if (!close2End)
				{
					close2End = ((GameObject)Instantiate(close2MarkerPrefab)).transform;
				}
				close2End.position = posi;//auto 'round'
			}
			else
			{
				if (!close2)
				{
					close2 = ((GameObject)Instantiate(close2MarkerPrefab)).transform;
				}
				close2.position = posi;//auto 'round'
			}
		}
	}
	
	void CancelTriggerTool()
	{
		for (int i = 0; i < spawns.Length; i++)
		{
			if (spawns[i])
			{
				Destroy(spawns[i].gameObject);
			}
		}
		if (checkpoint)
		{
			Destroy(checkpoint.gameObject);
		}
		if (teleport)
		{
			Destroy(teleport.gameObject);
		}
		if (close1)
		{
			Destroy(close1.gameObject);
		}
		if (close1End)
		{
			Destroy(close1End.gameObject);
		}
		if (close2)
		{
			Destroy(close2.gameObject);
		}
		if (close2End)
		{
			Destroy(close2End.gameObject);
		}
		
		trigToolActive = false;
		Debug.Log("TRIGGER CREATE TOOL DEACTIVATED");
	}
	
	void CreateSpawnMarker(int num)
	{
		Vector2 posi = new Vector2(players[0].transform.position.x, players[0].transform.position.y);
		if (!spawns[num])
		{
			spawns[num] = ((GameObject)Instantiate(spawnMarkerPrefab)).transform;
		}
		spawns[num].position = new Vector2((int)(posi.x+0.5f), (int)(posi.y+0.5f) + 1);
	}
	
	/// <summary>
	/// Needs both ends of both walls; otherwise it logs and returns without creating anything. The
	/// trigger is spawned inactive at the first player's position and filled with copies of the
	/// marker positions. Its families array gets one empty slot per spawn point. The markers are
	/// destroyed afterwards, which is safe since only their positions were copied.
	/// </summary>
	void CreateTrigger()
	{
		if (!close1 || !close1End || !close2 || !close2End)
		{
			Debug.Log("FAILURE -> NOT ALL WALLS PLACED");
			return;
		}
		
		ClosedRoomTriggerScript trigger = ((GameObject)Instantiate(triggerPrefab)).GetComponent<ClosedRoomTriggerScript>();
		trigger.gameObject.SetActive(false); // To NOT start right away
		trigger.name = "A_newTrigger";
		trigger.transform.position = players[0].transform.position;
		
		System.Collections.ArrayList spawnLocs = new System.Collections.ArrayList();
		for (int i = 0; i < spawns.Length; i++)
		{
			if (spawns[i])
			{
				spawnLocs.Add(spawns[i]);
			}
		}
		
		trigger.spawnLocations = new Vector2[spawnLocs.Count];
		for (int i = 0; i < spawnLocs.Count; i++)
		{
			trigger.spawnLocations[i] = new Vector2(((Transform)spawnLocs[i]).position.x, ((Transform)spawnLocs[i]).position.y);
		}
		
		if (checkpoint)
		{
			trigger.checkPointPos = checkpoint.position;
		}
		
		if (teleport)
		{
			trigger.teleblockPos = teleport.position;
		}
		
		trigger.creatureFamilies = new FamilyScript[spawnLocs.Count];
		
		trigger.closeBlocksFrom1 = close1.position;
		// Wall sizes span both end markers inclusively: start (3,5) and end (7,5) give a size of
		// (5,1,1). An end placed before its start gives a negative or zero size.
		trigger.closeBlocksSize1 = close1End.position - close1.position + Vector3.one;
		trigger.closeBlocksFrom2 = close2.position;
		trigger.closeBlocksSize2 = close2End.position - close2.position + Vector3.one;
		
		Debug.Log("TRIGGER CREATED");
		
		CancelTriggerTool();
	}

	//saver
	public void RefreshDescriptions()
	{
		partDescriptionData = new DescriptionDataScript(partDescriptionDataFile.text);
	}
	
	public void RefreshDialog()
	{
		dialogData = new DialogDataScript2(dialogDataFile.text);
	}
	
	private void LoadGraphicsSettings()
	{
		// Each setter also writes the value back to the save, so loading re-saves the same values.
		SetAntiAliasLevel(SaveScript.LoadAA());
		SetFullScr(SaveScript.LoadFullScr() == 1);
		SetRes(SaveScript.LoadResWidth(), SaveScript.LoadResHeight());
		SetVSync(SaveScript.LoadVSync() == 1);
	}
	
	public void SetRes(int width, int height)
	{
		Screen.SetResolution(width,height, Screen.fullScreen);
		SaveScript.SaveRes(width,height);
	}
	
	public void SetAntiAliasLevel(int lvl)
	{
		QualitySettings.antiAliasing = lvl;
		SaveScript.SaveAA(lvl);
	}
	
	public void SetFullScr(bool set)
	{
		Screen.fullScreen = set;
		SaveScript.SaveFullScr(set ? 1 : 0);
	}
	
	public void SetVSync(bool set)
	{
		QualitySettings.vSyncCount = set ? 1 : 0;
		// The saved value is read back from QualitySettings, so it is 1 or 0 as just set.
		SaveScript.SaveVSync(QualitySettings.vSyncCount);
	}
	
	public void MuteSounds(bool set)
	{
		muteSounds = set;
	}
	
	public void MuteMusic(bool set)
	{
		muteMusic = set;
		// The music handler is only told to mute in adventure mode; other modes just keep the
		// flag.
		if (gameState == GameState.ADVENTURE)
		{
			MusicHandlerScript.Instance.MuteMusic(set);
		}
	}
	
	public void SetMusicVolume(float vol)
	{
		musicVolume = vol;
		MusicHandlerScript.Instance.SetVolume(vol);
		SaveScript.SaveMusicVolume(vol);
	}
	
	public void SetSoundVolume(float vol)
	{
		soundVolume = vol;
		SaveScript.SaveSoundVolume(vol);
	}
	
	public float soundVolume = 0.5f;
	public float musicVolume = 1.0f;
	
	/// <summary>
	/// RANDOMHIT plays one of the first three child audio sources at random; every other clip maps
	/// to child number (int)clip minus 2. With pitchShift the pitch is randomised between 0.95 and
	/// 1.05, otherwise reset to 1 so an earlier shift does not linger on that source.
	/// </summary>
	public void PlayClip(Clip clip, bool pitchShift)
	{
		if(muteSounds || clip == Clip.NOTHING)
		{
			return;
		}
		AudioSource source;
		if (clip == Clip.RANDOMHIT)
		{
			source = transform.GetChild(Random.Range(0,3)).audio;
		}
		else
		{
			source = transform.GetChild((int)clip-2).audio;
		}
		source.volume = soundVolume;
		
		if(pitchShift)
		{
			source.pitch = Random.Range(0.95f, 1.05f);
		}
		else
		{
			source.pitch = 1.0f;
		}
		
		source.Play();
	}
	
	/// <summary>
	/// Same source choice as the overload above, but the pitch is left as the source last had it.
	/// </summary>
	public void PlayClip(Clip clip)
	{
		if(muteSounds || clip == Clip.NOTHING)
		{
			return;
		}
		AudioSource source;
		if (clip == Clip.RANDOMHIT)
		{
			source = transform.GetChild(Random.Range(0,3)).audio;
		}
		else
		{
			source = transform.GetChild((int)clip-2).audio;
		}
		source.volume = soundVolume;
		source.Play();
	}
	
	/// <summary>
	/// Stores the parts of each human player's inventory and then empties it; non-human players
	/// keep theirs.
	/// </summary>
	public void PutPlayerPartsInCollection()
	{
		for(int i = 0; i < players.Length; i++)
		{
			if(players[i])
			{
				CreatureScript cS = players[i].GetComponent<CreatureScript>();
				if (cS.dynamic.human == true)
				{
					cS.inventory.SaveParts();
					cS.EmptyInventory();
				}
			}
		}
	}

	public static GameHandler Instance
	{
		get
		{
			// Logs an error when accessed before Awake has run but still returns null.
			if (instance == null)
			{
				Debug.LogError("Attempt to access instance of GameHandler singleton earlier than Start or without it being attached to a GameObject.");
			}
			return instance;
		}
	}
	
	public void SetGameProgress(int progress)
	{
		gameProgress = progress;
		SaveScript.SaveGameProgress(progress);
	}
	
	public int GetGameProgress()
	{
		return gameProgress;
	}
	
	public int GetTotalBits()
	{
		return totalBits;
	}
	
	/// <summary>
	/// Adventure and menu refill: full lives, zero damage and a full shield for every human player.
	/// </summary>
	void RefillLives()
	{
		for(int i = 0; i < players.Length; i++)
		{
			if(players[i])
			{
				DynamicObject d = players[i].GetComponent<DynamicObject>();
				if(d.human)
				{
					d.FillLives();
					d.SetDamage(0);
					d.FillShield();
				}
			}
		}
	}
	
	/// <summary>
	/// Battle refill sets lives to the saved versus lives count instead of the default maximum.
	/// </summary>
	void RefillLivesBattle()
	{
		for(int i = 0; i < players.Length; i++)
		{
			if(players[i])
			{
				DynamicObject d = players[i].GetComponent<DynamicObject>();
				if(d.human)
				{
					d.SetLives(instance.versusLives);
					d.SetDamage(0);
					d.FillShield();
				}
			}
		}
	}
	
	void ResetDamage()
	{
		for(int i = 0; i < players.Length; i++)
		{
			if(players[i])
			{
				DynamicObject d = players[i].GetComponent<DynamicObject>();
				if(d.human)
				{
					d.SetDamage(0);
					d.FillShield();
				}
			}
		}
	}
	
	/// <summary>
	/// After removing the dead creature, returns as soon as any remaining creature is hostile to
	/// faction 0; only when none is left is the level told that all hostile creatures died. An
	/// empty list triggers that call directly.
	/// </summary>
	public void CreatureDied(CreatureScript creature)
	{
		Instance.RemoveCreature(creature);
		foreach(CreatureScript c in creatures)
		{
			if(GetFactionRelation(0, c.dynamic.GetFaction()) == FactionRelation.hostile)
			{
				return;
			}
		}
		LevelScript.Instance.AllHostileCreaturesDied();
	}
	
	public void AddCreature(CreatureScript creature)
	{
		ArrayUtilities.AddToCreatureArray(creature, ref creatures);
	}
	
	public void ResetCreatures()
	{
		creatures = new CreatureScript[0];
	}
	
	public void RemoveCreature(CreatureScript creature)
	{
		ArrayUtilities.RemoveFromCreatureArray(creature, ref creatures);
	}
	
	/// <summary>
	/// True only when pos is at least distance away from every camera; with no cameras it returns
	/// true.
	/// </summary>
	public bool IsPositionDistanceAwayFromAnyCamera(Vector2 pos, float distance)
	{
		for(int i = 0; i < cam.GetAmountCams(); i++)
		{
			if ((pos - (Vector2)cam.GetCamTf(i).position).magnitude < distance)
			{
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Checks one creature per frame, cycling through the list. An inactive creature near any
	/// camera is woken and its AI reset. An active creature is switched off only when it is on the
	/// ground, its input is open and it is far from every camera, after its abilities and diseases
	/// are stopped. The cursor wraps to 0 when the list has shrunk below it.
	/// </summary>
	void DeactivateDistantAI()
	{
		if(creatures == null || creatures.Length == 0)
		{
			return;
		}
		if(AIcheck >= creatures.Length)
		{
			AIcheck = 0;
		}
		
		if(!creatures[AIcheck].gameObject.activeInHierarchy)
		{
			if(!IsPositionDistanceAwayFromAnyCamera((Vector2)creatures[AIcheck].tf.position, cam.deactivateAIAtDist))
			{
				creatures[AIcheck].motion.anim.ReturnToMotionBasedAnim();
				creatures[AIcheck].gameObject.SetActive(true);
				creatures[AIcheck].GetComponent<AIBrainCapScript>().ResetAI();	
			}
		}
		else if(creatures[AIcheck].motion.onGround && !creatures[AIcheck].ctrl.IsInputClosed() && IsPositionDistanceAwayFromAnyCamera((Vector2)creatures[AIcheck].tf.position, cam.deactivateAIAtDist))
		{
			creatures[AIcheck].StopAllAbilities();
			creatures[AIcheck].RemoveAllDiseases();
			creatures[AIcheck].gameObject.SetActive(false);
		}
		AIcheck++;
	}
	
	/// <summary>
	/// Rebuilds the relation table in four passes, later passes overwriting earlier ones. First
	/// each faction's relation to itself gets the given default. Then factions 4 to 9 become
	/// hostile to every other faction both ways and cuddly to themselves. Then the fixed table for
	/// factions 0 to 3 is applied. Last, faction 8 is made cuddly to all. Faction 0 to itself is
	/// left at the default, so it is hostile in matches and cuddly elsewhere.
	/// </summary>
	private void InitFactions(FactionRelation defaultOwnFactionRelation)
	{
		factions = new FactionSettings[maxFactions];
		for(int i = 0; i < maxFactions; i++)
		{
			factions[i] = new FactionSettings();
			factions[i].factionRelation = new FactionRelation[maxFactions];
			factions[i].factionRelation[i] = defaultOwnFactionRelation;
		}
		// Writing both directions here also makes factions 0 to 3 hostile towards 4 to 9; battle
		// players sit on 4 to 7, so they fight each other and everything else.
		for(int i = 4; i < maxFactions; i++)
		{
			for(int j = 0; j < maxFactions; j++)
			{
				if (i == j)
				{
					factions[i].factionRelation[j] = FactionRelation.cuddly;
				}
				else
				{
					factions[i].factionRelation[j] = FactionRelation.hostile;
					factions[j].factionRelation[i] = FactionRelation.hostile;
				}
			}
		}
		for(int i = 0; i < maxFactions; i++)
		{
			if(i == 0)
			{
				SetFactionRelation(i,2,FactionRelation.hostile);
				SetFactionRelation(i,1,FactionRelation.cuddly);
			}
			else if(i == 2)
			{
				SetFactionRelation(i,2,FactionRelation.cuddly);
				SetFactionRelation(i,0,FactionRelation.hostile);
				SetFactionRelation(i,1,FactionRelation.friendly);
				SetFactionRelation(i,3,FactionRelation.hostile);
			}
			else if(i == 1)
			{
				SetFactionRelation(i,1,FactionRelation.cuddly);
				SetFactionRelation(i,0,FactionRelation.cuddly);
				SetFactionRelation(i,2,FactionRelation.friendly);
				SetFactionRelation(i,3,FactionRelation.cuddly);
			}
			else if(i == 3)
			{
				SetFactionRelation(i,2,FactionRelation.hostile);
				SetFactionRelation(i,1,FactionRelation.cuddly);
				SetFactionRelation(i,0,FactionRelation.cuddly);
				SetFactionRelation(i,3,FactionRelation.cuddly);
			}
		}
		
		for(int i = 0; i < maxFactions; i++) //Player 1 will never be hostile to observers
		{
			factions[8].factionRelation[i] = FactionRelation.cuddly;
			factions[i].factionRelation[8] = FactionRelation.cuddly;
		}
	}
	
	public FactionRelation GetFactionRelation(int f1, int f2)
	{
		return factions[f1].factionRelation[f2];
	}
	
	/// <summary>
	/// Writes both directions so the table stays symmetric, but only f1 is flagged as set.
	/// </summary>
	public void SetFactionRelation(int f1, int f2, FactionRelation fRelation)
	{
		factions[f1].isSet = true;
		factions[f1].factionRelation[f2] = fRelation;
		factions[f2].factionRelation[f1] = fRelation;
	}

	public bool GetFactionIsSet(int faction)
	{
		return factions[faction].isSet;
	}
	
	public int playersToSpawn = 1;
	
	public void SetPlayersToSpawn(int num)
	{
		playersToSpawn = num;
	}
	
	public int GetPlayersToSpawn()
	{
		return playersToSpawn;
	}
	
	public int GetPlayersInGame()
	{
		int count = 0;
		for(int i = 0; i < players.Length; i++)
		{
			if(players[i] != null && players[i].GetComponent<DynamicObject>().GetIsInGame())
			{
				count++;
			}
		}
		return count;
	}
	
	public GameState GetGameState()
	{
		return gameState;
	}

	public Vector2 GetStartPos()
	{
		// Random.Range with int bounds excludes the upper bound, so every entry can be chosen and
		// an empty array throws.
		return(startPositions[Random.Range(0, startPositions.Length)]);
	}
	
	/// <summary>
	/// Locking also stops the battle clock and makes players unhittable; unlocking reverses both.
	/// </summary>
	public void LockPlayers(bool setLock)
	{
		versusTimerGo = !setLock;
		if (setLock == true)
		{
			foreach(GameObject player in players)
			{
				if(player != null)
				{
					player.GetComponent<ControlScript>().CloseInput();
					player.GetComponent<DynamicObject>().unHittable = true;
				}
			}
		}
		else
		{
			foreach(GameObject player in players)
			{
				if(player != null)
				{
					player.GetComponent<ControlScript>().OpenInput();
					player.GetComponent<DynamicObject>().unHittable = false;
				}
			}
		}
	}

	/// <summary>
	/// Spawns or reuses up to playersToSpawn players at the given positions; sPos needs at least
	/// that many entries. In the main hub a valid saved location replaces all four positions.
	/// Existing players with lives left are unburied, revived and re-registered with the camera and
	/// status display. In a tournament lobby they also take the damage of the last match. Faction
	/// and control name are set for every slot, including reused players with no lives.
	/// </summary>
	public void SpawnPlayers(Vector2[] sPos)
	{	
		startPositions = sPos;
		if(InMainHub())
		{
			Vector2 loaded = SaveScript.LoadInHubLocation();
			if(LevelScript.Instance.IsValidHubStartLocation(loaded))
			{
				startPositions = new Vector2[]{loaded, loaded, loaded, loaded};
			}
		}
		
		for(int i = 0; i < playersToSpawn; i++)
		{
			GameObject current;
			Vector2 spawnPos = startPositions[i];
			if(players.Length <= i || !players[i])
			{
				current = CreatePlayer(playerPrefab, spawnPos, i);
			}
			else
			{
				current = players[i];
				DynamicObject d = players[i].GetComponent<DynamicObject>();
				if(d.GetLives() > 0)
				{
					d.UnBury((Vector3)spawnPos);
					if(d.GetIsDead())
					{
						d.Live();
					}
					if(gameState == GameState.TOURNAMENT_LOBBY)
					{
						d.SetDamage(TournamentHandlerScript.Instance.lastMatchDamage);
					}
					MotionScript m = players[i].GetComponent<MotionScript>();
					m.lvl = LevelScript.Instance;
					m.SetVelocity(Vector2.zero);
					CameraController.Instance.AddTarget(m.tf);
					Camera.main.GetComponent<StatusScript>().AddShowStatusCreature(d);
				}
			}
			// In matches each player gets its own faction 4 plus its index, so player 0 is faction
			// 4 and player 3 is faction 7, making them hostile to each other; elsewhere all share
			// faction 0.
			if(gameState == GameState.BATTLE_MATCH || gameState == GameState.TOURNAMENT_MATCH)
			{
				current.GetComponent<DynamicObject>().SetFaction(4+i);
			}
			else
			{
				current.GetComponent<DynamicObject>().SetFaction(0);
			}
			current.GetComponent<ControlScript>().controlType = "HUMAN" + (i + 1);
		}
	}

	public GameObject GetAnyLivingHumanPlayer()
	{
		for(int i = 0; i < players.Length; i++)
		{
			if(players[i] != null && !players[i].GetComponent<DynamicObject>().GetIsDead() && players[i].GetComponent<DynamicObject>().human)
			{
				return players[i];
			}		
		}
		return null;
	}
	
	public GameObject GetAnyInGameHumanPlayer()
	{
		for(int i = 0; i < players.Length; i++)
		{
			if(players[i] != null && players[i].GetComponent<DynamicObject>().GetIsInGame() && players[i].GetComponent<DynamicObject>().human)
			{
				return players[i];
			}		
		}
		return null;
	}
	
	public bool AllHumanPlayersDefeated()
	{
		for(int i = 0; i < players.Length; i++)
		{
			if(players[i] != null)
			{
				DynamicObject d = players[i].GetComponent<DynamicObject>();
				if (d.human && d.GetIsInGame())
				{
					return false;
				}
			}
		}
		return true;
	}
	
	public bool AllNonHumanPlayersDefeated()
	{
		for(int i = 0; i < players.Length; i++)
		{
			if(players[i] != null)
			{
				DynamicObject d = players[i].GetComponent<DynamicObject>();
				if (!d.human && d.GetIsInGame())
				{
					return false;
				}
			}
		}
		return true;
	}

	public bool IsPlayer(GameObject thisGuy)
	{
		for (int i = 0; i < players.Length; i++)
		{
			if (players[i] == thisGuy)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Nearest player or creature hostile to the given faction, searching only within 1000 units;
	/// returns null if none qualifies. Players are checked first and creatures must then be
	/// strictly closer to replace them.
	/// </summary>
	public Transform GetClosestHostile(Vector3 from, int faction)
	{
		float closestDistance = 1000;
		Transform closest = null;
		
		for (int i = 0; i < players.Length; i++)
		{
			if (players[i] != null)
			{
				float thisDistance = (from - players[i].transform.position).magnitude;
				if (thisDistance < closestDistance && GetFactionRelation(faction, players[i].GetComponent<DynamicObject>().GetFaction()) == FactionRelation.hostile)
				{
					closestDistance = thisDistance;
					closest = players[i].transform;
				}
			}
		}
		for (int i = 0; i < creatures.Length; i++)
		{
			float thisDistance = (from - creatures[i].tf.position).magnitude;
			if (thisDistance < closestDistance && GetFactionRelation(faction, creatures[i].dynamic.GetFaction()) == FactionRelation.hostile)
			{
				closestDistance = thisDistance;
				closest = creatures[i].tf;
			}
		}
		return closest;
	}
	
	public Transform GetClosestHostilePlayer(Vector3 from, int faction)
	{
		float closestDistance = 1000;
		Transform closest = null;
		
		for (int i = 0; i < players.Length; i++)
		{
			if (players[i] != null)
			{
				float thisDistance = (from - players[i].transform.position).magnitude;
				if (thisDistance < closestDistance && GetFactionRelation(faction, players[i].GetComponent<DynamicObject>().GetFaction()) == FactionRelation.hostile)
				{
					closestDistance = thisDistance;
					closest = players[i].transform;
				}
			}
		}
		return closest;
	}

	public void SavePlayersPlayBuilds()
	{
		for(int i = 0; i < players.Length; i++)
		{
			if(players[i] && players[i].GetComponent<DynamicObject>().human)
			{
				SaveScript.SavePlayBuild(i, players[i].GetComponent<CreatureScript>().GetBuild());
			}
		}
	}
	
	/// <summary>
	/// New players get their number, full lives and the build saved for that number before being
	/// added to the array and the camera.
	/// </summary>
	public GameObject CreatePlayer(GameObject prefab, Vector2 pos, int num)
	{
		GameObject player = (GameObject)Instantiate(prefab, (Vector3)pos, Quaternion.identity);
		DynamicObject d = player.GetComponent<DynamicObject>();
		d.playerNum = num;
		d.FillLives();
		player.GetComponent<CreatureScript>().SetBuild(SaveScript.LoadPlayBuild(num));
		AddPlayer(player);
		return player;
	}
	
	public void AddPlayer(GameObject p)
	{
		// In the menu no camera target or status display is registered.
		if(gameState != GameState.MENU)
		{
			Camera.main.GetComponent<CameraController>().AddTarget(p.transform);
			Camera.main.GetComponent<StatusScript>().AddShowStatusCreature(p.GetComponent<DynamicObject>());
		}
		ArrayUtilities.AddToGameObjectArray(p, ref players);
		
	}
	
	public void RemovePlayer(GameObject p)
	{
		if(gameState != GameState.MENU)
		{
			Camera.main.GetComponent<StatusScript>().RemoveShowStatusCreature(p.GetComponent<DynamicObject>());
		}
		ArrayUtilities.RemoveFromGameObjectArray(p, ref players);
	}
	
	/// <summary>
	/// Adventure: ends the run when no human is left in game, and in a boss fight kills the
	/// remaining hostile creatures once all non-human players are out but a human is not.
	/// Tournament: starts the win sequence for each player still in game, with the result depending
	/// on whether that player is human. Battle: records the finish place, then ends the match when
	/// one or no player is left.
	/// </summary>
	public void PlayerDied(GameObject playerDied)
	{
		if (gameState == GameState.ADVENTURE)
		{
			if(AllHumanPlayersDefeated())
			{
				AllPlayersDied();
			}
			if(levelProgress == LevelProgressState.FIGHT && !AllHumanPlayersDefeated() && AllNonHumanPlayersDefeated())
			{
				DestroyAllCreaturesHostileToPlayers();
			}
		}
		else if (gameState == GameState.TOURNAMENT_MATCH)
		{
			for(int i = 0; i < players.Length; i++)
			{
				if(players[i])
				{
					DynamicObject d = players[i].GetComponent<DynamicObject>();
					if(d.GetIsInGame())
					{
						if(d.human)
						{
							StartCoroutine(FightWin(true));
						}
						else
						{
							StartCoroutine(FightWin(false));
						}
					}
				}
			}
		}
		else if (gameState == GameState.BATTLE_MATCH)
		{
			// Places count down from the last: with four players the first out gets 3, then 2,
			// then 1, and the winner keeps 0.
			playerBattleWinPlaces[GetPlayerNum(playerDied)] = (playersToSpawn-1)-playerBattleDroppedOutCount;
			playerBattleDroppedOutCount++;
			
			int leftIn = 0;
			for (int i = 0; i < players.Length; i++)
			{
				if(players[i])
				{
					DynamicObject d = players[i].GetComponent<DynamicObject>();
					if(d.GetIsInGame())
					{
						leftIn++;
					}
				}
			}
			
			if (leftIn > 1)
			{
				return;
			}
			else if (leftIn == 1)
			{
				StartCoroutine(FightWin(true));
			}
			else
			{
				instance.AllPlayersDied();
			}
		}
	}
	
	/// <summary>
	/// Decides a timed-out battle. First the player with the fewest lives is eliminated repeatedly
	/// until all remaining players have equal lives; ties go to the lowest index. Then the player
	/// with the highest whole-number damage is eliminated the same way. If more than one player is
	/// still left, each gets one life and 1000 special damage. Example: lives 3, 2, 2 removes index
	/// 1, then index 2, leaving one player.
	/// </summary>
	public void TimeOutFinishMatch()
	{
		while (true)
		{
			if (PlayersLeftInGame() <= 1)
			{
				return;
			}
			if (AllInGamePlayersSameLives() == true)
			{
				break;
			}
			else
			{
				int minLives = 11;
				int posMin = -1;
				for (int i = 0; i < players.Length; i++)
				{
					if (players[i] && players[i].GetComponent<DynamicObject>().GetIsInGame())
					{
						int lives = players[i].GetComponent<DynamicObject>().GetLives();
						if (lives < minLives)
						{
							minLives = lives;
							posMin = i;
						}
					}
				}
				// Each pass relies on the eliminated player no longer counting as in game,
				// otherwise the loop would pick the same player forever.
				players[posMin].GetComponent<DynamicObject>().SetLives(0);
				players[posMin].GetComponent<DynamicObject>().Die();
			}
		}
		while (true)
		{
			if (PlayersLeftInGame() <= 1)
			{
				return;
			}
			if (AllInGamePlayersSameDamage() == true)
			{
				break;
			}
			else
			{
				int maxDmg = -1;
				int posMax = -1;
				for (int i = 0; i < players.Length; i++)
				{
					if (players[i] && players[i].GetComponent<DynamicObject>().GetIsInGame())
					{
						int dmg = (int)players[i].GetComponent<DynamicObject>().GetDamage();
						if (dmg > maxDmg)
						{
							maxDmg = dmg;
							posMax = i;
						}
					}
				}
				players[posMax].GetComponent<DynamicObject>().SetLives(0);
				players[posMax].GetComponent<DynamicObject>().Die();
			}
		}
		
		//should actually take damage, cause in a world of possibly instantBlocks, fire and lava can be an issue
		for (int i = 0; i < players.Length; i++)
		{
			if (players[i] && players[i].GetComponent<DynamicObject>().GetIsInGame())
			{
				players[i].GetComponent<DynamicObject>().SetLives(1);
				players[i].GetComponent<DynamicObject>().GiveDamage(1000, DamageType.SPECIAL);
			}
		}
	}
	
	int PlayersLeftInGame()
	{
		int count = 0;
		for (int i = 0; i < players.Length; i++)
		{
			if (players[i])
			{
				DynamicObject d = players[i].GetComponent<DynamicObject>();
				if (d.GetIsInGame())
				{
					count++;
				}
			}
		}
		return count;
	}
	
	/// <summary>
	/// True when every in-game player has the same life count as the first one found; with no one
	/// in game it is true.
	/// </summary>
	bool AllInGamePlayersSameLives()
	{
		int firstLives = -1;
		for (int i = 0; i < players.Length; i++)
		{
			if (players[i])
			{
				DynamicObject d = players[i].GetComponent<DynamicObject>();
				if (d.GetIsInGame())
				{
					if (firstLives == -1)
					{
						firstLives = d.GetLives();
					}
					else if (d.GetLives() != firstLives)
					{
						return false;
					}
				}
			}
		}
		return true;
	}
	/// <summary>
	/// Damage is compared after truncation to int, so 12.3 and 12.9 count as equal.
	/// </summary>
	bool AllInGamePlayersSameDamage()
	{
		int firstDamage = -1;
		for (int i = 0; i < players.Length; i++)
		{
			if (players[i])
			{
				DynamicObject d = players[i].GetComponent<DynamicObject>();
				if (d.GetIsInGame())
				{
					if (firstDamage == -1)
					{
						firstDamage = (int)d.GetDamage();
					}
					else if ((int)d.GetDamage() != firstDamage)
					{
						return false;
					}
				}
			}
		}
		return true;
	}
	
	/// <summary>
	/// Clears the saved hub position and collected bits, then goes to the death scene after two
	/// seconds in menu mode.
	/// </summary>
	public void AllPlayersDied()
	{
		SaveScript.SaveResetInHubLocation();
		ResetPlayerBits();
		StartLoadScene("dedScreen", GameState.MENU, 2);
	}
	
	public GameObject GetPlayer(int num)
	{
		return players[num];
	}

	/// <summary>
	/// Returns 0 when the object is not a player, which is the same as the first player's index.
	/// </summary>
	public int GetPlayerNum(GameObject player)
	{
		for(int i = 0; i < players.Length; i++)
		{
			if(players[i] == player)
			{
				return i;
			}
		}
		return 0;
	}
	
	public int GetAmountPlayers()
	{
		return players.Length;
	}
	
	public CreatureScript GetCreature(int num)
	{
		return creatures[num];
	}
	
    public void BuryAllPlayers()
    {
		for (int i = 0; i < players.Length; i++)
		{
			if (players[i])
			{
				players[i].GetComponent<DynamicObject>().Bury(true);
			}
		}
	}
	
	//end of battle ceremony
	public IEnumerator FightWin(bool humanWon)
	{
		CameraController cam = CameraController.Instance;
		cam.SetDistanceTo(0, winCamPos);
		cam.dontModifyRot = true;
		cam.tf.rotation = Quaternion.Euler(winCamRot);
		
		GameObject match = (GameObject)Instantiate(matchFinishedEffectPrefab);
		match.transform.parent = cam.tf;
		match.transform.localPosition = Vector3.zero;
		if (humanWon && gameState == GameState.TOURNAMENT_MATCH)
		{
			TournamentHandlerScript.Instance.lastMatchDamage = GetAnyInGameHumanPlayer().GetComponent<DynamicObject>().GetDamage();
		}
		else if (TournamentHandlerScript.Instance)
		{
			TournamentHandlerScript.Instance.lastMatchDamage = 0;
		}
		
		fightWinnerDetermined = true;
		yield return new WaitForSeconds(2);
		
		if (gameState == GameState.TOURNAMENT_MATCH)
		{
			CompleteTournamentRound(humanWon);
		}
		else if (gameState == GameState.BATTLE_MATCH)
		{
			SpecialStartLoadSceneCoroutine("BattleCeremony", GameState.BATTLE_CEREMONY, 1);
		}
	}
	
	//for uninitialized fight end
	void SpecialStartLoadSceneCoroutine(string level, GameState state, float after)
	{
		if(levelEndDecided)
		{
			return;
		}
		
		levelEndDecided = true;
		
		StatusScript s = Camera.main.GetComponent<StatusScript>();
		if (s != null)
		{
			s.Hide(true);
		}
		StartCoroutine(LoadSceneCoroutine(after, level, state));
	}
	
	public void StartLoadScene(string level, GameState setState)
	{
		StartLoadScene(level, setState, 1);
	}
	
	// Starts loading a new scene after a certain time
	public void StartLoadScene(string level, GameState setState, float after)
	{
		if(levelEndDecided || Application.loadedLevelName == level)
		{
			return;
		}
		
		levelEndDecided = true;
		
		StatusScript s = Camera.main.GetComponent<StatusScript>();
		if (s != null)
		{
			s.Hide(true);
		}
		StartCoroutine(LoadSceneCoroutine(after, level, setState));
	}
	
	/// <summary>
	/// The fade-out lasts exactly as long as the wait. Players are prepared and the state is set
	/// before loading, so LoadScene's refill checks see the new state.
	/// </summary>
	public IEnumerator LoadSceneCoroutine(float time, string scene, GameState state)
	{
		SceneFadeScript fadeOut = ((GameObject)Instantiate(sceneFader)).GetComponent<SceneFadeScript>();
		fadeOut.state = SceneFadeScript.State.FADE_OUT;
		fadeOut.length = time;
		yield return new WaitForSeconds(time);
		PreparePlayersForLoad();
		SetGameState(state);
		LoadScene(scene);
	}
	
	/// <summary>
	/// Non-human players are first copied to a separate list because RemovePlayer replaces the
	/// players array; then human players store their parts and builds and are buried to be reused
	/// by SpawnPlayers.
	/// </summary>
	private void PreparePlayersForLoad()
	{
		// Apperantly destroyed players will still enter the game.
		GameObject[] aiPlayers = new GameObject[0];
		for (int i = 0; i < players.Length; i++)
		{
			if(players[i] != null && !players[i].GetComponent<DynamicObject>().human)
			{
				ArrayUtilities.AddToGameObjectArray(players[i], ref aiPlayers);
			}
		}
		foreach(GameObject p in aiPlayers)
		{
			RemovePlayer(p);
			Destroy(p);
		}
		PutPlayerPartsInCollection();
		SavePlayersPlayBuilds();
		BuryAllPlayers();
	}

	/// <summary>
	/// Clears the per-scene flags and creature list, shows the crest and a full-screen loading
	/// image, loads the scene, and restores player status display and normal time scale. In
	/// adventure, a boss fight only resets damage and shields, the hub and the first stage refill
	/// lives, and stages 1 and 2 keep what the player had. Entering the tournament lobby at round 0
	/// gives the first player 4 lives and no damage.
	/// </summary>
	private void LoadScene(string sceneName)
	{
		ResetCreatures();
		levelEndDecided = false;
		//End this scene
		collectionOpen = false;
		fightWinnerDetermined = false;
		Instantiate(MBPcrest);
		//Start the (next) NEW scene.
		GUITexture t = ((GameObject)Instantiate(loadingScreen)).GetComponent<GUITexture>();
		t.transform.position = Vector3.zero;
		t.pixelInset = new Rect(0,0,Screen.width,Screen.height);
		Application.LoadLevel(sceneName);
		HideAllPlayerStatus(false);
		Time.timeScale = 1f;
		
		if(gameState == GameState.ADVENTURE)
		{
			if (levelProgress == LevelProgressState.FIGHT)
			{
				ResetDamage();
			}
			else if(levelProgress == LevelProgressState.HUB || levelProgress == LevelProgressState.STAGE0)//NEW LEVEL ENTERED //no matter if fail or not \o/ #+1 from this check
			{
				RefillLives();
			}
		}
		else if(gameState == GameState.TOURNAMENT_LOBBY)
		{
			if(players.Length > 0 && tournamentProgress == 0)
			{
				DynamicObject d = players[0].GetComponent<DynamicObject>();
				d.SetLives(4);
				d.SetDamage(0);
			}
		}
	}

	public void StartLevel(int lvlNum) //lvl 0
	{
		atLevel = lvlNum;
		levelProgress = LevelProgressState.STAGE0;
		StartLoadScene("Lvl" + lvlNum + "Stage0", GameState.ADVENTURE);
	}

	public void StartLevelBoss(int lvlNum)
	{
		atLevel = lvlNum;
		levelProgress = LevelProgressState.FIGHT;
		StartLoadScene("Lvl" + lvlNum + "Fight", GameState.ADVENTURE);
	}

	public void StartHub(int num) 
	{
		atLevel = 0;
		levelProgress = LevelProgressState.HUB;
		StartLoadScene("Hub" + num, GameState.ADVENTURE);
	}
	public void StartHub(string name) 
	{
		atLevel = 0;
		levelProgress = LevelProgressState.HUB;
		StartLoadScene("Hub" + name, GameState.ADVENTURE);
	}

	/// <summary>
	/// Advances an adventure run by one scene. Level 6 follows Stage0, Fight0, Stage1, Fight1 and
	/// then the credits, read from the loaded scene name; an unmatched name returns to the hub.
	/// Other levels follow Stage0, Stage1, Stage2, Fight and then the hub for the current progress.
	/// Beating the boss only raises progress when the level played is the newest unlocked one, so
	/// replaying level 2 at progress 4 leaves progress at 4.
	/// </summary>
	public void LoadNext()
	{
		if (atLevel == 6)
		{
			if (Application.loadedLevelName.Contains("Stage0"))
			{
				levelProgress = LevelProgressState.FIGHT;
				StartLoadScene("Lvl6Fight0", GameState.ADVENTURE);
			}
			else if (Application.loadedLevelName.Contains("Fight0"))
			{
				levelProgress = LevelProgressState.STAGE1;
				StartLoadScene("Lvl6Stage1", GameState.ADVENTURE);
			}
			else if (Application.loadedLevelName.Contains("Stage1"))
			{
				levelProgress = LevelProgressState.FIGHT;
				StartLoadScene("Lvl6Fight1", GameState.ADVENTURE);
			}
			else if (Application.loadedLevelName.Contains("Fight1"))
			{
				//COOL CREDIT SCENE
				if (atLevel == gameProgress)
				{
					gameProgress++;
					SaveScript.SaveResetInHubLocation(); //reset pos
					SaveScript.SaveBossEncountered(false); //if atLevel == progress means currentBoss is corrolating to the progress level, therefore turn boss encountered off since the boss is now defeated
				}
				SaveScript.SaveGameProgress(gameProgress);
				
				levelProgress = LevelProgressState.HUB;
				StartLoadScene("SubHubCredits", GameState.ADVENTURE);
				ResetPlayerBits();
			}
			else
			{
				levelProgress = LevelProgressState.HUB;
				StartLoadScene("Hub" + gameProgress, GameState.ADVENTURE);
				ResetPlayerBits();
			}
		}
		else
		{
			switch(levelProgress)
			{
				case LevelProgressState.HUB:
					//Load gameprogress
					if (gameProgress == -1)
					{
						gameProgress = 0; //indicator for a first boot up when it should act like a "StartNewGame()".
					}
					SaveScript.SaveGameProgress(gameProgress);
					StartLoadScene("Hub" + gameProgress, GameState.ADVENTURE);
					ResetPlayerBits();
					break;
				case LevelProgressState.STAGE0:
					levelProgress = LevelProgressState.STAGE1;
					StartLoadScene("Lvl" + atLevel + "Stage1", GameState.ADVENTURE);
					break;
				case LevelProgressState.STAGE1:
					levelProgress = LevelProgressState.STAGE2;
					StartLoadScene("Lvl" + atLevel + "Stage2", GameState.ADVENTURE);
					break;
				case LevelProgressState.STAGE2:
					levelProgress = LevelProgressState.FIGHT;
					if (atLevel == gameProgress)
					{
						SaveScript.SaveBossEncountered(true); //if atLevel == progress means currentBoss is corrolating to the progress level, therefore save the bonus spawn
					}
					StartLoadScene("Lvl" + atLevel + "Fight", GameState.ADVENTURE);
					break;
				case LevelProgressState.FIGHT:
					//Save gameprogress
					if (atLevel == gameProgress)
					{
						gameProgress++;
						SaveScript.SaveResetInHubLocation(); //reset pos
						SaveScript.SaveBossEncountered(false); //if atLevel == progress means currentBoss is corrolating to the progress level, therefore turn boss encountered off since the boss is now defeated
					}
					SaveScript.SaveGameProgress(gameProgress);
					levelProgress = LevelProgressState.HUB;
					StartLoadScene("Hub" + gameProgress, GameState.ADVENTURE);
					ResetPlayerBits();
					break;
			}
		}
	}

	public void ResetPlayerBits()
	{
		foreach (GameObject player in players)
		{
			if(player)
			{
				DynamicObject d = player.GetComponent<DynamicObject>();
				d.bits = 0;
				d.lifeRecievedAtBits = 0;
			}
		}
	}
	
	public void AddTotalBits(int amount)
	{
		totalBits += amount;
		SaveScript.SaveTotalBits(totalBits);
	}
	
	public void ResetTotalBits()
	{
		totalBits = 0;
		SaveScript.SaveTotalBits(totalBits);
	}
	
	/// <summary>
	/// Runs the setup for a new mode only when it differs from the current one, so repeating a mode
	/// refills nothing. Each mode rebuilds the faction table, hostile to self in matches and cuddly
	/// elsewhere, except the menu, which keeps the old table. Leaving the tournament modes destroys
	/// the tournament handler.
	/// </summary>
	public void SetGameState(GameState setState)
	{
		if(gameState!= setState)
		{
			switch(setState)
			{
				case GameState.ADVENTURE:
					fightWinnerDetermined = false;
					RefillLives();
					//Set Factions
					InitFactions(FactionRelation.cuddly);
					break;
				case GameState.TOURNAMENT_LOBBY:
					SetPlayersToSpawn(1);
					//Set Factions
					InitFactions(FactionRelation.cuddly);
					break;
				case GameState.TOURNAMENT_MATCH:
					fightWinnerDetermined = false;
					SetPlayersToSpawn(1);
					//Set Factions
					InitFactions(FactionRelation.hostile);
					break;
				case GameState.TOURNAMENT_CEREMONY:
					RefillLives();
					SetPlayersToSpawn(1);
					//Set Factions
					InitFactions(FactionRelation.cuddly);
					break;
				case GameState.BATTLE_LOBBY:
					RefillLivesBattle();
					InitFactions(FactionRelation.cuddly);
					break;
				case GameState.BATTLE_MATCH:
					fightWinnerDetermined = false;
					playerBattleWinPlaces = new int[4]; //automatically inited to 0
					playerBattleDroppedOutCount = 0;
					if (versusTimeLimit > 0)
					{
						// The limit is in minutes: a limit of 2 gives 120 seconds on the
						// countdown.
						versusTimer = versusTimeLimit*60;
					}
					RefillLivesBattle();
					InitFactions(FactionRelation.hostile);
					break;
				case GameState.BATTLE_CEREMONY:
					RefillLivesBattle();
					InitFactions(FactionRelation.cuddly);
					break;
				case GameState.MENU:
					RefillLives();
					break;
			}
			if(setState != GameState.TOURNAMENT_LOBBY && setState != GameState.TOURNAMENT_MATCH && setState != GameState.TOURNAMENT_CEREMONY)
			{
				DestroyTournamentHandler();
			}
			gameState = setState;
		}
	}
	
	public void PlaceTournamentOpponent(int num, int x, int y)
	{
		PlaceTournamentOpponent(num, x, y, -1);
	}
	
	/// <summary>
	/// Opponents join faction 2 and face the given side, left by default, and are tracked as
	/// creatures rather than players.
	/// </summary>
	public void PlaceTournamentOpponent(int num, int x, int y, int sideFacing)
	{
		GameObject t = (GameObject) Instantiate(TournamentHandlerScript.Instance.GetTournamentOpponent(num), new Vector3(x, y), Quaternion.identity);
		t.GetComponent<DynamicObject>().SetFaction(2); //'human' faction
		t.GetComponent<MotionScript>().faceDirection = new Vector2(sideFacing, 0);
		Instance.AddCreature(t.GetComponent<CreatureScript>());
	}
	
	public void DestroyTournamentHandler()
	{
		if(TournamentHandlerScript.Instance)
		{
			Destroy(TournamentHandlerScript.Instance.gameObject);
		}
	}
	
	/// <summary>
	/// A lost round ends at the start screen when more than three rounds remain, otherwise at the
	/// ceremony: with 8 rounds, a loss at progress 4 leaves 4 and goes to the start screen, a loss
	/// at progress 5 leaves 3 and goes to the ceremony. A win counts the round and goes to the
	/// ceremony after the last one, else back to the lobby.
	/// </summary>
	public void CompleteTournamentRound(bool humanWon)
	{
		if(!humanWon)
		{
			if(TournamentHandlerScript.Instance.rounds - tournamentProgress > 3)
			{
				StartLoadScene("StartScreen", GameState.MENU);
			}
			else
			{
				StartLoadScene("TournamentCeremony", GameState.TOURNAMENT_CEREMONY); 
			}
		}
		else
		{
			tournamentProgress++;
			if(tournamentProgress >= TournamentHandlerScript.Instance.rounds)
			{
				StartLoadScene("TournamentCeremony", GameState.TOURNAMENT_CEREMONY); 
			}
			else
			{
				StartLoadScene("TournamentLobby", GameState.TOURNAMENT_LOBBY); 
			}
		}
	}
	
	public void StartNextTournamentRound()
	{
		// Picks an arena 0 to 10, skipping the one played last by stepping to the next; 10 after
		// 10 steps to 11 and wraps to 0.
		int choice = Random.Range(0, 11);
		if(choice == TournamentHandlerScript.Instance.lastLvl)
		{
			choice++;
		}
		if(choice > 10)
		{
			choice = 0;
		}
		TournamentHandlerScript.Instance.lastLvl = choice;
		StartLoadScene("tournamentArena" + choice, GameState.TOURNAMENT_MATCH);
	}
	
	public void HideAllPlayerStatus(bool set)
	{
		foreach(GameObject p in players)
		{
			if (p)
			{
				p.GetComponent<DynamicObject>().hideStatusGUI = set;
			}
		}
	}
	
	public void RemovePlayerBits()
	{
		foreach(GameObject p in players)
		{
			if (p)
			{
				p.GetComponent<DynamicObject>().bits = 0;
			}
		}
	}
	
	/// <summary>
	/// True for names like "Hub3" but false for sub hubs such as "SubHubCredits".
	/// </summary>
	public bool InMainHub()
	{
		return Application.loadedLevelName.Contains("Hub") && !Application.loadedLevelName.Contains("SubHub");
	}
}
