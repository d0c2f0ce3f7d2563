/*
 * Registers every scene name with a build callback on Host, and holds the callbacks that build a
 * scene's objects in code when the scene loads. GamePrefabs.Build runs first because the callbacks
 * instantiate its prefabs. BuildStartScreen, BuildGameOverScreen and BuildLevel each begin with
 * BuildCommon, which makes the music handler, a GameHandler copy and the main camera, then passes
 * them to the versus setup. BuildLevel adds a LevelScript and passes it through adventure setup,
 * creature placement and versus setup, in that order.
 */
using System;
using UnityEngine;

// The scene table: what the Unity editor held in each scene of the game, built in code from the real classes.
public static partial class GameScenes {

	public static void Register() {
		GamePrefabs.Build();
		Host.RegisterScene("StartScreen", BuildStartScreen);
		Host.RegisterScene("dedScreen", BuildGameOverScreen);
		foreach (string name in LevelSceneNames()) {
			Host.RegisterScene(name, BuildLevel);
		}
		// Hub-1, Hub-1JS and Hub0 are also in LevelSceneNames, so this loop registers each of them
		// a second time, after its BuildLevel registration, with BuildHubWithPart.
		foreach (string hub in new string[] {"Hub-1", "Hub-1JS", "Hub0"}) {
			Host.RegisterScene(hub, BuildHubWithPart);
		}
		RegisterVersus();
	}

	// Every level scene name that the scripts load.
	public static string[] LevelSceneNames() {
		System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
		names.AddRange(new string[] {"Hub-2", "Hub-1", "Hub-1JS", "SubHubCredits", "Lvl6Fight0", "Lvl6Fight1", "BattleLobby", "TournamentLobby"});
		for (int i = 0; i <= 7; i++) {
			names.Add("Hub" + i);
		}
		for (int i = 0; i <= 6; i++) {
			names.Add("Lvl" + i + "Stage0");
			names.Add("Lvl" + i + "Stage1");
			names.Add("Lvl" + i + "Stage2");
			// Lvl6 gets no plain fight scene here; its fights are Lvl6Fight0 and Lvl6Fight1 from
			// the fixed list above.
			if (i < 6) {
				names.Add("Lvl" + i + "Fight");
			}
		}
		foreach (string arena in new string[] {"1", "9", "16", "Custom4"}) {
			names.Add("battleArena" + arena);
		}
		for (int i = 0; i < 3; i++) {
			names.Add("battleArenaCustom" + i);
		}
		for (int i = 0; i <= 10; i++) {
			names.Add("tournamentArena" + i);
		}
		return names.ToArray();
	}

	// Every scene: the music, the GameHandler prefab (kept from the first scene on) and the main camera.
	static void BuildCommon() {
		GameObject music = new GameObject("MusicHandler");
		MusicHandlerScript musicHandler = music.AddComponent<MusicHandlerScript>();
		musicHandler.music = Child(music, "music").AddComponent<AudioSource>();
		musicHandler.ambience = Child(music, "ambience").AddComponent<AudioSource>();
		musicHandler.fightBeat = Child(music, "fightBeat").AddComponent<AudioSource>();

		UnityEngine.Object.Instantiate(GamePrefabs.gameHandler);

		GameObject cam = new GameObject("Main Camera");
		// Camera.main picks this camera by its tag, and BuildLevelVersus uses Camera.main to set
		// up the arena fly-through.
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		CameraController controller = cam.AddComponent<CameraController>();
		controller.state = CameraController.State.TARGETS;
		controller.defaultDistance = new Vector3(0, 1, -10);
		controller.minDistanceZ = -12f;
		controller.maxDistanceZ = -22f;
		controller.minDistanceY = 1f;
		controller.maxDistanceY = 2f;
		controller.minDistanceBetweenTargetsForCameraAdaption = 4f;
		controller.maxDistanceBetweenTargetsForCameraAdaption = 24f;
		controller.flyThrough = new CameraController.FlyThroughSettings();
		controller.dangerTex = GamePrefabs.Blank("danger", 4, 4);
		StatusScript status = cam.AddComponent<StatusScript>();
		// Fills the slots of the array that StatusScript already holds: slot i gets a blank 16 by
		// 16 texture named after i.
		for (int i = 0; i < status.numbersTex.Length; i++) {
			status.numbersTex[i] = GamePrefabs.Blank(i.ToString(), 16, 16);
		}
		status.SASlotsHolderTex = GamePrefabs.Blank("SASlotsHolder", 64, 16);
		status.SASlotSelectorTex = GamePrefabs.Blank("SASlotSelector", 16, 16);
		status.livesTex = GamePrefabs.Blank("lives", 16, 16);
		status.damageTex = GamePrefabs.Blank("damage", 16, 16);
		status.bitsTex = GamePrefabs.Blank("bits", 16, 16);
		status.pixelOffsets = new StatusScript.PixelOffsets();
		BuildCommonVersus(musicHandler, controller);
	}

	static GameObject Child(GameObject parent, string name) {
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}

	static void BuildStartScreen() {
		BuildCommon();
		UnityEngine.Object.Instantiate(GamePrefabs.gui.mainMenu);
		UnityEngine.Object.Instantiate(GamePrefabs.versionHandler);
	}

	static void BuildGameOverScreen() {
		BuildCommon();
		UnityEngine.Object.Instantiate(GamePrefabs.gui.GameOverMenu);
	}

	// A level scene: LevelScript reads the level image with the block set and spawns the players.
	static void BuildLevel() {
		BuildCommon();
		GameObject level = new GameObject("Level");
		LevelScript lvl = level.AddComponent<LevelScript>();
		lvl.blockDataHolder = GamePrefabs.blockDataHolder.GetComponent<BlockDataHolderScript>();
		lvl.source = (Texture2D)Resources.Load("Levels/Level");
		lvl.specialCreatures = new LevelScript.LevelCreaturesSettings[0];
		lvl.familyData = new FamilyScript[0];
		// Engine sets loadedLevelName before it calls a scene's build callback, so this is the
		// name of the scene being built.
		string name = Application.loadedLevelName;
		// The text after the 17 letters of battleArenaCustom is parsed. For battleArenaCustom2
		// this gives 2, which is below 3, so the level is custom number 2. battleArenaCustom4
		// gives 4 and stays an ordinary level. Every registered name with this prefix ends in
		// digits, so int.Parse gets a number.
		if (name.StartsWith("battleArenaCustom") && int.Parse(name.Substring("battleArenaCustom".Length)) < 3) {
			lvl.custom = true;
			lvl.customLevelNum = int.Parse(name.Substring("battleArenaCustom".Length));
		}
		// Adventure setup runs before creature placement, and versus setup runs last, so the
		// versus setup can still replace lvl.source and the camera settings.
		BuildLevelAdventure(lvl, name);
		GamePrefabs.PlaceCreatures(lvl);
		BuildLevelVersus(lvl, name);
	}
}
