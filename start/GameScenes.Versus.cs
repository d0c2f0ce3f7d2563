using System;
using UnityEngine;

// The versus and tournament scenes: the level select, the rematch menu, the ceremonies, and what the lobbies and arenas add to a level scene.
public static partial class GameScenes {

	static void RegisterVersus() {
		Host.RegisterScene("LevelSelect", BuildLevelSelect);
		Host.RegisterScene("RematchScreen", BuildRematchScreen);
		Host.RegisterScene("BattleCeremony", BuildLevel);
		Host.RegisterScene("TournamentCeremony", BuildLevel);
	}

	// Every scene: the music tracks, the camera that split screen copies, the fade in.
	static void BuildCommonVersus(MusicHandlerScript musicHandler, CameraController controller) {
		musicHandler.music.clip = GamePrefabs.musicTrack;
		musicHandler.ambience.clip = GamePrefabs.ambienceTrack;
		controller.camPrefab = GamePrefabs.splitCam;
		UnityEngine.Object.Instantiate(GamePrefabs.gameHandler.GetComponent<GameHandler>().sceneFader);
	}

	static void BuildLevelSelect() {
		BuildCommon();
		UnityEngine.Object.Instantiate(GamePrefabs.levelSelect);
	}

	static void BuildRematchScreen() {
		BuildCommon();
		UnityEngine.Object.Instantiate(GamePrefabs.rematchMenu);
	}

	// The ceremonies stand the players on a podium, the lobbies have a door, the arenas open with a fly-through.
	static void BuildLevelVersus(LevelScript lvl, string name) {
		if (name.EndsWith("Ceremony")) {
			lvl.source = (Texture2D)Resources.Load("Levels/Ceremony");
			UnityEngine.Object.Instantiate(GamePrefabs.winCeremony);
			return;
		}
		if (name.EndsWith("Lobby"))
			lvl.source = (Texture2D)Resources.Load("Levels/Lobby");
		if (name == "TournamentLobby") {
			UnityEngine.Object.Instantiate(GamePrefabs.tournamentHandler);
			new GameObject("RoundSign").AddComponent<ShowRoundInLobbyScript>();
		}
		if (name.StartsWith("tournamentArena"))
			lvl.source = (Texture2D)Resources.Load("Levels/Tournament");
		if (name.StartsWith("battleArena"))
			lvl.source = (Texture2D)Resources.Load("Levels/Arena");
		if (name.StartsWith("battleArena") || name.StartsWith("tournamentArena")) {
			CameraController cam = Camera.main.GetComponent<CameraController>();
			cam.state = CameraController.State.FLYTHROUGH;
			cam.flyThrough.startFrom = new Vector3(5f, 8f, -20f);
			cam.flyThrough.move = new Vector3(15f, 0f, 0f);
			cam.flyThrough.duration = 2f;
			cam.flyThrough.levelTexts = new GameObject[0];
		}
	}
}
