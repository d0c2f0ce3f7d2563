/*
 * Builds the versus and tournament prefabs and keeps them in static fields for the scene builders.
 * These are a MenuScript level select with a start menu and an arena grid, the lobby door block
 * with its interact trigger, the tournament handler and win ceremony, and a rematch menu. They
 * also include a version notice, a split-screen camera and two empty audio clips. MenuEntry,
 * MenuToggle and OldMenu make old-style menu buttons and menus whose blank textures carry their
 * labels in their names. BuildVersus runs the builders in turn and reads gameHandler and gui, so
 * GamePrefabs.Build must have made both first.
 */
using System;
using UnityEngine;

// The versus and tournament prefabs: the level select menu, the lobbies' door, the tournament handler with its fighters and rounds, the win ceremony, the rematch menu, and the start screen's version notice.
public static partial class GamePrefabs {

	/// <summary>
	/// Set by BuildVersus. GameScenes instantiates levelSelect, rematchMenu, tournamentHandler and
	/// winCeremony, and hands splitCam and the two tracks to the camera controller and the music
	/// handler.
	/// </summary>
	public static GameObject levelSelect;
	public static GameObject rematchMenu;
	public static GameObject tournamentHandler;
	public static GameObject winCeremony;
	public static GameObject versionHandler;
	public static GameObject splitCam;
	public static AudioClip musicTrack;
	public static AudioClip ambienceTrack;

	// A button of the old menu system: its texture names say what it shows, "> " when selected.
	static MenuScript.MenuButton MenuEntry(string name, MenuScript.ActionType type, string action, MenuScript.MenuType gotoMenu, float x, float y) {
		MenuScript.MenuButton b = new MenuScript.MenuButton();
		b.tex = Blank(name, 128, 32);
		b.texSelected = Blank("> " + name, 128, 32);
		b.actionType = type;
		b.action = action;
		b.gotoMenu = gotoMenu;
		b.onScreenPos = new Vector2(x, y);
		// && binds tighter than ||, so a button fades when it goes to a menu other than NONE or
		// SELECT_LEVEL_FIGHT, or when it loads a scene. "tournament" (START_TOURNAMENT) fades,
		// "quit" (NONE, GOTO_SCENE) fades, and "versus" (SELECT_LEVEL_FIGHT) and the sound toggle
		// (NONE, SET_SOUND) do not.
		b.fades = gotoMenu != MenuScript.MenuType.NONE && gotoMenu != MenuScript.MenuType.SELECT_LEVEL_FIGHT || type == MenuScript.ActionType.GOTO_SCENE;
		return b;
	}

	/// <summary>
	/// A toggle starts in its "on" state with action "on"; when toggled it sends "off" and shows
	/// the "off" textures. It is always centred at x 0.5 and goes to no menu.
	/// </summary>
	static MenuScript.MenuButton MenuToggle(string name, MenuScript.ActionType type, float y) {
		MenuScript.MenuButton b = MenuEntry(name + " on", type, "on", MenuScript.MenuType.NONE, 0.5f, y);
		b.actionToggled = "off";
		b.isToggle = true;
		b.texToggled = Blank(name + " off", 128, 32);
		b.texSelectedToggled = Blank("> " + name + " off", 128, 32);
		return b;
	}

	/// <summary>
	/// The title graphic sits at the top centre (0.5, 0.1) of the screen; the buttons keep the
	/// positions they were given.
	/// </summary>
	static MenuScript.Menu OldMenu(MenuScript.MenuType type, string title, params MenuScript.MenuButton[] buttons) {
		MenuScript.Menu menu = new MenuScript.Menu();
		menu.menuType = type;
		MenuGraphic graphic = new MenuGraphic();
		graphic.tex = Blank(title, 256, 32);
		graphic.onScreenPos = new Vector2(0.5f, 0.1f);
		menu.mg = new MenuGraphic[] {graphic};
		menu.mb = buttons;
		return menu;
	}

	// The level select: a start menu and the arena grid (18 arenas, a row of three, one more), read with the keyboard as MenuScript does.
	static void BuildLevelSelect() {
		MenuScript.Menu start = OldMenu(MenuScript.MenuType.MAIN, "level select",
			MenuEntry("versus", MenuScript.ActionType.NONE, "", MenuScript.MenuType.SELECT_LEVEL_FIGHT, 0.5f, 0.3f),
			MenuEntry("tournament", MenuScript.ActionType.NONE, "", MenuScript.MenuType.START_TOURNAMENT, 0.5f, 0.36f),
			MenuEntry("custom 1", MenuScript.ActionType.SET_CUSTOM_LEVEL, "custom0", MenuScript.MenuType.START_BATTLE, 0.5f, 0.42f),
			MenuEntry("custom 2", MenuScript.ActionType.SET_CUSTOM_LEVEL, "custom1", MenuScript.MenuType.START_BATTLE, 0.5f, 0.48f),
			MenuEntry("custom 3", MenuScript.ActionType.SET_CUSTOM_LEVEL, "custom2", MenuScript.MenuType.START_BATTLE, 0.5f, 0.54f),
			MenuEntry("lobby", MenuScript.ActionType.NONE, "", MenuScript.MenuType.START_BATTLE_LOBBY, 0.5f, 0.6f),
			MenuToggle("sound", MenuScript.ActionType.SET_SOUND, 0.66f),
			MenuToggle("music", MenuScript.ActionType.SET_MUSIC, 0.72f),
			MenuEntry("quit", MenuScript.ActionType.GOTO_SCENE, "StartScreen", MenuScript.MenuType.NONE, 0.5f, 0.8f));
		// 22 buttons: i 0–17 fill three columns of six, x = 0.25 + (i / 6) * 0.25 and y = 0.25 +
		// (i % 6) * 0.08. For example, i = 7 gives (0.5, 0.33). Then i 18–20 form a row at y 0.75
		// with x 0.25, 0.5 and 0.75, and i 21 sits alone at (0.5, 0.85).
		MenuScript.MenuButton[] arenas = new MenuScript.MenuButton[22];
		for (int i = 0; i < arenas.Length; i++) {
			float x = i < 18 ? 0.25f + (i / 6) * 0.25f : i < 21 ? 0.25f + (i - 18) * 0.25f : 0.5f;
			float y = i < 18 ? 0.25f + (i % 6) * 0.08f : i < 21 ? 0.75f : 0.85f;
			// The action is the 1-based arena number as text, "1" to "22", sent with
			// SET_LEVEL_NUMBER before START_BATTLE.
			arenas[i] = MenuEntry("arena " + (i + 1), MenuScript.ActionType.SET_LEVEL_NUMBER, (i + 1).ToString(), MenuScript.MenuType.START_BATTLE, x, y);
		}
		MenuScript.Menu select = OldMenu(MenuScript.MenuType.SELECT_LEVEL_FIGHT, "select arena", arenas);
		select.levelSelect = true;
		MenuScript menu = Host.NewPrefab("LevelSelect").AddComponent<MenuScript>();
		menu.menu = new MenuScript.Menu[] {start, select};
		menu.makeSound = true;
		// Buttons that fade use this prefab, whose MenuFadeScript draws a 4×4 blank texture.
		menu.screenFadeObjectPrefab = Host.NewPrefab("MenuFade");
		menu.screenFadeObjectPrefab.AddComponent<MenuFadeScript>().tex = Blank("menuFade", 4, 4);
		levelSelect = menu.gameObject;
	}

	// The lobbies' door: up at it leads to the level select or the next tournament round; a sign shows over it while a player is near.
	static void BuildLobbyDoor() {
		// The trigger box is 3×3 units; the "up: enter" sign prefab is placed 1.5 units away by
		// InteractActionTriggerScript while it shows.
		GameObject trigger = Host.NewPrefab("LobbyDoorTrigger");
		BoxCollider box = trigger.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(3f, 3f, 1f);
		InteractActionTriggerScript action = trigger.AddComponent<InteractActionTriggerScript>();
		action.actionPrefab = Host.NewPrefab("LobbyDoorSign");
		action.actionPrefab.AddComponent<TextMesh>().text = "up: enter";
		action.actionOffset = 1.5f;

		// The door's color is pure blue (0, 0, 255), and its block data keeps a reference to the
		// trigger built above.
		Door("lobbyDoor", new Color32(0, 0, 255, 255)).interactActionTrigger = trigger;
	}

	// A door block: up at it goes through, and it joins the block set.
	static DoorBlockDataScript Door(string name, Color32 color) {
		// The block cannot be broken, and it does not stop sight or shots; AddBlocks puts it in
		// the block set with the other blocks.
		DoorBlockDataScript door = Host.NewPrefab(name).AddComponent<DoorBlockDataScript>();
		door.color = color;
		door.prefab = Graphic(name + "Graphic");
		door.interactsOn = BlockDataScript.InteractsOn.UP;
		door.unbreakable = true;
		door.canSeeThrough = true;
		door.canShootThrough = true;
		AddBlocks(door);
		return door;
	}

	// The tournament: eight rounds, eight fighters drawn once each, a round sign for the lobby.
	static void BuildTournament() {
		// All eight fighters share the one `fighter` prefab. Round prefab i is named "Round" + (i
		// + 1) and reads "round " + (i + 1), so index 0 is "round 1".
		TournamentHandlerScript tournament = Host.NewPrefab("TournamentHandler").AddComponent<TournamentHandlerScript>();
		tournament.tournamentFighters = new TournamentHandlerScript.TournamentFighter[8];
		tournament.roundPrefabs = new GameObject[8];
		for (int i = 0; i < 8; i++) {
			tournament.tournamentFighters[i] = new TournamentHandlerScript.TournamentFighter();
			tournament.tournamentFighters[i].prefab = fighter;
			GameObject round = Host.NewPrefab("Round" + (i + 1));
			round.AddComponent<TextMesh>().text = "round " + (i + 1);
			tournament.roundPrefabs[i] = round;
		}
		tournamentHandler = tournament.gameObject;

		GameObject complete = LevelComplete("TournamentComplete");

		WinCeremonyScript win = Host.NewPrefab("WinCeremony").AddComponent<WinCeremonyScript>();
		// The ceremony camera is placed at (29, 18, -8).
		win.camCeremonyPos = new Vector3(29f, 18f, -8f);
		win.youWinObj = Host.NewPrefab("YouWin");
		Text("text", win.youWinObj).text = "you win!";
		win.tournamentCompletePrefab = complete;
		// The only reward is the boostArm part loaded from Resources, so that part must be
		// registered before this runs.
		win.tournamentRewards = new GameObject[] {(GameObject)Resources.Load("Parts/BodyParts/boostArm")};
		win.tournamentRewardMat = blankMat;
		winCeremony = win.gameObject;
	}

	static void BuildVersus() {
		BuildLevelSelect();
		BuildLobbyDoor();
		BuildTournament();
		// Menu<T> copies the current gui into the rematch menu, so gui must already be set.
		rematchMenu = Menu<RematchMenuScript>();

		VersionHandlerScript version = Host.NewPrefab("VersionHandler").AddComponent<VersionHandlerScript>();
		// With the updateVersion "12" set in Build, the texture is named "version 12".
		version.currentVersionTexture = Blank("version " + gameHandler.GetComponent<GameHandler>().updateVersion, 64, 16);
		version.newVersionTexture = Blank("new version", 64, 16);
		version.newVersionTextureActive = Blank("new version available", 64, 16);
		version.pixelsFromBottom = 10;
		versionHandler = version.gameObject;

		splitCam = Host.NewPrefab("SplitCamera");
		splitCam.AddComponent<Camera>();
		// 90 × 44100 samples, mono at 44100 Hz, gives a 90-second clip; the ambience clip lasts 30
		// seconds. No sample data is written.
		musicTrack = AudioClip.Create("music", 90 * 44100, 1, 44100, false);
		ambienceTrack = AudioClip.Create("ambience", 30 * 44100, 1, 44100, false);
	}
}
