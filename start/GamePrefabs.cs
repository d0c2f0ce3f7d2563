/*
 * Build makes the game-handler prefab with its GameHandler, Controls, PauseScript and
 * GUIDataScript, and fills the GUI data with one GUILayout menu prefab per menu field. It also
 * adds a child audio source per sound and then calls the section builders of the other partial
 * files in a fixed order. gameHandler and gui are static and are set before the builders and
 * Menu<T> read them. Blank makes a named texture of a given size whose pixels are never set.
 * Prefab makes a child prefab.
 */
using System;
using UnityEngine;

// The prefabs and resources of the game, built once from the real classes, with blank art.
public static partial class GamePrefabs {

	public static GameObject gameHandler;
	public static GUIDataScript gui;

	public static Texture2D Blank(string name, int width, int height) {
		Texture2D tex = new Texture2D(width, height);
		tex.name = name;
		return tex;
	}

	/// <summary>
	/// Parents the new prefab under `parent`; a null parent throws a NullReferenceException.
	/// </summary>
	static GameObject Prefab(string name, GameObject parent) {
		GameObject go = Host.NewPrefab(name);
		go.transform.parent = parent.transform;
		return go;
	}

	public static void Build() {
		gameHandler = Host.NewPrefab("GameHandler");
		GameHandler handler = gameHandler.AddComponent<GameHandler>();
		handler.partDescriptionDataFile = (TextAsset)Resources.Load("PartDescriptions");
		handler.dialogDataFile = (TextAsset)Resources.Load("Dialogs");
		handler.playerMats = new string[] {"playerBlue", "playerRed", "playerGreen", "playerYellow"};
		// BuildVersus turns this into the "version 12" texture of the version notice.
		handler.updateVersion = "12";
		handler.emailFilter = string.Empty;
		handler.deathTimeOut = 2f;

		GameObject fader = Host.NewPrefab("SceneFader");
		fader.AddComponent<SceneFadeScript>().blackTex = Blank("black", 4, 4);
		handler.sceneFader = fader;
		handler.loadingScreen = Host.NewPrefab("LoadingScreen");
		handler.loadingScreen.AddComponent<GUITexture>();
		handler.MBPcrest = Host.NewPrefab("MBPcrest");
		handler.matchFinishedEffectPrefab = Host.NewPrefab("MatchFinishedEffect");

		gameHandler.AddComponent<Controls>();
		PauseScript pause = gameHandler.AddComponent<PauseScript>();

		// gui is assigned before any Menu<T> call, because Menu<T> copies it into each menu's
		// GUIData.
		gui = gameHandler.AddComponent<GUIDataScript>();
		gui.buttonStyle = new GUIStyle();
		gui.fakeButtonStyle = new GUIStyle();
		gui.sliderStyle = new GUIStyle();
		gui.thumbStyle = new GUIStyle();
		gui.smallLabelStyle = new GUIStyle();
		gui.smallButtonStyle = new GUIStyle();
		gui.announcementStyle = new GUIStyle();
		gui.backdropTex = Blank("backdrop", 16, 16);
		gui.logoTex = Blank("logo", 256, 128);
		gui.mainMenu = Menu<MainMenuScript>();
		gui.adventureContinueMenu = Menu<AdventureContinueMenuScript>();
		gui.newGameSureMenu = Menu<NewGameSureMenuScript>();
		gui.adventurePlayerAmountMenu = Menu<AdventurePlayersAmountMenuScript>();
		gui.fightModeMenu = Menu<FightModeMenuScript>();
		gui.fightPlayerAmountMenu = Menu<FightPlayersAmountMenuScript>();
		gui.optionsModeMenu = Menu<OptionsModeMenuScript>();
		gui.inputConfigMenu = Menu<InputConfigMenuScript>();
		gui.GraphicsConfigMenu = Menu<GraphicsConfigMenuScript>();
		gui.AudioConfigMenu = Menu<AudioConfigMenuScript>();
		gui.AudioConfigMenu.GetComponent<AudioConfigMenuScript>().sliderLabelStyle = new GUIStyle();
		gui.InGamePauseMenu = Menu<InGamePauseMenuScript>();
		gui.GameOverMenu = Menu<GameOverMenuScript>();
		gui.useGamePadMenu = Menu<UseGamePadMenuScript>();
		gui.versusOptionsMenu = Menu<VersusOptionsMenuScript>();
		// The pause script and the GUI data share one pause menu prefab.
		pause.pauseMenuPrefab = gui.InGamePauseMenu;

		//one child audio source for each sound that GameHandler.PlayClip reaches: child (int)clip - 2
		foreach (Clip clip in Enum.GetValues(typeof(Clip))) {
			// Values below HIT1 in the enum get no child.
			if (clip >= Clip.HIT1)
				Prefab(clip.ToString(), gameHandler).AddComponent<AudioSource>();
		}

		// The order matters: BuildPlayer reads playerMats and BuildVersus reads updateVersion and
		// gui, all of which are set above.
		BuildLevel();
		BuildPickUps();
		BuildPlayer();
		BuildParts();
		BuildCombat();
		BuildEnemies();
		BuildVersus();
		BuildAdventure();
	}

	/// <summary>
	/// The prefab is named after T; T must derive from GUILayoutMenuScript, and its GUIData is
	/// whatever gui holds at the call.
	/// </summary>
	static GameObject Menu<T>() where T : GUILayoutMenuScript {
		GameObject menu = Host.NewPrefab(typeof(T).Name);
		menu.AddComponent<T>().GUIData = gui;
		return menu;
	}
}
