/*
 * Integration tests for the versus and tournament modes. Each test drives a GameRun with key
 * presses and steps Host frames between them. It then checks the loaded level, the GUI text,
 * GameHandler state or player positions. StartMatch, LobbyFighter, EnterDoor and WinRound bundle
 * shared sequences and assert along the way, so a failed step stops the test there.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class VersusTests {

	static void Press(GameRun game, KeyCode key, int times) {
		// A count of zero or less presses nothing.
		for (int i = 0; i < times; i++) {
			game.Press(key);
		}
	}

	// From the level select into arena 1 with two players, past the fly-through.
	static void StartMatch(GameRun game) {
		game.Start("LevelSelect");
		GameHandler.Instance.SetPlayersToSpawn(2);
		// The first Return opens the arena list with arena 1 selected, and the second starts it.
		game.Press(KeyCode.Return);
		game.Press(KeyCode.Return);
		// 200 frames cover the fly-through, and the assert below fails early if the arena never
		// loaded.
		Host.RunFrames(200);
		Assert.Equal("battleArena1", Application.loadedLevelName);
	}

	static DynamicObject Player(int num) {
		return GameHandler.Instance.GetPlayer(num).GetComponent<DynamicObject>();
	}

	[Fact]
	public void TheLevelSelectRefusesALockedArenaAndAMissingCustomLevelAndStartsArenaOne() {
		using (GameRun game = new GameRun()) {
			game.Start("LevelSelect");
			// Three downs from versus select custom 2, and Return there leaves the scene unchanged
			// after 90 frames.
			Assert.Contains("> versus", Host.GUIText);
			Press(game, KeyCode.DownArrow, 3);
			Assert.Contains("> custom 2", Host.GUIText);
			game.Press(KeyCode.Return);
			Host.RunFrames(90);
			Assert.Equal("LevelSelect", Application.loadedLevelName);

			// Back up to versus, then into the arena list, where arena 2 is also refused.
			Press(game, KeyCode.UpArrow, 3);
			game.Press(KeyCode.Return);
			game.Press(KeyCode.DownArrow);
			Assert.Contains("> arena 2", Host.GUIText);
			game.Press(KeyCode.Return);
			Host.RunFrames(90);
			Assert.Equal("LevelSelect", Application.loadedLevelName);

			game.Press(KeyCode.UpArrow);
			game.Press(KeyCode.Return);
			Host.RunFrames(90);
			Assert.Equal("battleArena1", Application.loadedLevelName);
			Assert.Equal(GameState.BATTLE_MATCH, GameHandler.Instance.gameState);
		}
	}

	[Fact]
	public void ArenaTwentyTwoStartsAMatch() {
		using (GameRun game = new GameRun()) {
			game.Start("LevelSelect");
			GameHandler.Instance.SetPlayersToSpawn(2);
			game.Press(KeyCode.Return);
			// Seven downs from arena 1 reach arena 22, which loads battleArenaCustom4 without the
			// custom flag.
			Press(game, KeyCode.DownArrow, 7);
			Assert.Contains("> arena 22", Host.GUIText);
			game.Press(KeyCode.Return);
			Host.RunFrames(90);
			Assert.Equal("battleArenaCustom4", Application.loadedLevelName);
			Assert.Equal(GameState.BATTLE_MATCH, GameHandler.Instance.gameState);
			Assert.False(LevelScript.Instance.custom);
			// Player 1 must spawn at x 4, compared to one decimal place.
			Assert.Equal(4f, Player(1).transform.position.x, 1);
		}
	}

	// Up to half a minute until the lobby's spawner brings a creature hostile to the players.
	static Transform LobbyFighter() {
		Transform fighter = null;
		// Stops at the first hostile found or after 30 checks of 60 frames each, returning null if
		// none appeared.
		for (int i = 0; i < 30 && fighter == null; i++) {
			Host.RunFrames(60);
			// Searches from the origin for the creature closest to it that is hostile to player
			// 0's faction.
			fighter = GameHandler.Instance.GetClosestHostile(Vector3.zero, Player(0).GetFaction());
		}
		return fighter;
	}

	[Fact]
	public void TheBattleLobbysFighterComesAgainAfterItIsBeaten() {
		StringWriter log = new StringWriter();
		TextWriter output = Console.Out;
		// Console output is captured so logged exceptions fail the test. The finally block
		// restores it even when an assert throws.
		Console.SetOut(log);
		try {
			using (GameRun game = new GameRun()) {
				game.Start("LevelSelect");
				GameHandler.Instance.SetPlayersToSpawn(2);
				Press(game, KeyCode.DownArrow, 5);
				game.Press(KeyCode.Return);
				Transform fighter = LobbyFighter();
				Assert.True(fighter != null);
				fighter.GetComponent<DynamicObject>().Die();
				Transform next = LobbyFighter();
				// A different Transform is required, so the fighter must be spawned anew, not the
				// beaten one reused.
				Assert.True(next != null && next != fighter);
			}
		}
		finally {
			Console.SetOut(output);
		}
		Assert.DoesNotContain("Exception", log.ToString());
	}

	[Fact]
	public void WhileAPlayerIsKnockedOutTheCameraKeepsTheOtherAtItsDefaultDistance() {
		using (GameRun game = new GameRun()) {
			StartMatch(game);
			Player(1).Die();
			Host.RunFrames(30);
			Assert.True(Player(1).GetIsBuried());
			// With player 1 buried, the camera's z must be player 0's z plus only the default
			// offset.
			Assert.Equal(Player(0).transform.position.z + CameraController.Instance.defaultDistance.z, Camera.main.transform.position.z, 1);
		}
	}

	[Fact]
	public void APlayerOutOfLivesLeavesTheOtherFirstAtTheCeremony() {
		using (GameRun game = new GameRun()) {
			StartMatch(game);
			Assert.Equal(5, Player(1).GetFaction());
			// With one life left, this death ends the match, and 240 frames allow the ceremony to
			// load.
			Player(1).SetLives(1);
			Player(1).Die();
			Host.RunFrames(240);
			Assert.Equal("BattleCeremony", Application.loadedLevelName);
			Assert.Equal(new int[] {0, 1, 0, 0}, GameHandler.Instance.playerBattleWinPlaces);
			Host.RunFrames(60);
			// After 60 more frames the two stand at x 34 and x 31.
			Assert.Equal(34f, Player(0).transform.position.x, 1);
			Assert.Equal(31f, Player(1).transform.position.x, 1);
		}
	}

	[Fact]
	public void WhenTimeRunsOutWithEqualLivesTheMostDamagedPlayerDropsOut() {
		using (GameRun game = new GameRun()) {
			// Saved before StartMatch so the new match reads this limit.
			SaveScript.SaveVersusTimeLimit(1);
			StartMatch(game);
			// Lives stay equal, so damage decides: player 0, at 40 against 10, is the one to drop
			// out.
			Player(0).SetDamage(40);
			Player(1).SetDamage(10);
			// After 3540 frames player 0 is still in; within the next 60 it is out.
			Host.RunFrames(59 * 60);
			Assert.True(Player(0).GetIsInGame());
			Host.RunFrames(60);
			Assert.False(Player(0).GetIsInGame());
			Assert.True(Player(1).GetIsInGame());
			Assert.Equal(new int[] {1, 0, 0, 0}, GameHandler.Instance.playerBattleWinPlaces);
		}
	}

	// The lobby's door, as the interact ability uses it when a player presses up at it.
	static void EnterDoor() {
		Host.RunFrames(30);
		Assert.Equal("TournamentLobby", Application.loadedLevelName);
		// Calls the level's Interact directly with player 0's creature, in place of walking up to
		// the door.
		LevelScript.Instance.Interact(10, 2, GameHandler.Instance.GetPlayer(0).GetComponent<CreatureScript>());
		Host.RunFrames(150);
		Assert.StartsWith("tournamentArena", Application.loadedLevelName);
	}

	// The opponent, a player since it respawns, loses its last life.
	static void WinRound(int frames) {
		// One life makes this death final; the frame count is how long the caller waits for the
		// next scene.
		Player(1).SetLives(1);
		Player(1).Die();
		Host.RunFrames(frames);
	}

	[Fact]
	public void AWonRoundMovesTheTournamentOnAndTheLastEndsInTheCeremony() {
		using (GameRun game = new GameRun()) {
			game.Start("LevelSelect");
			// One down from versus selects the tournament, which opens the TournamentLobby.
			game.Press(KeyCode.DownArrow);
			game.Press(KeyCode.Return);
			EnterDoor();
			WinRound(200);
			Assert.Equal(1, GameHandler.Instance.tournamentProgress);
			Assert.Contains("round 2", Host.GUIText);

			EnterDoor();
			// Progress jumps to 7, so this win ends the tournament; 450 frames allow the ceremony
			// and the save of the prize part.
			GameHandler.Instance.tournamentProgress = 7;
			WinRound(450);
			Assert.Equal("TournamentCeremony", Application.loadedLevelName);
			PartCollection collection = SaveScript.LoadCollection();
			Assert.True(SaveScript.HasPart("boostArm", ref collection));
		}
	}
}
