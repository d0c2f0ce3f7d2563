using System;
using UnityEngine;
using Xunit;

public class AdventureTests {

	static GameObject PlayerAt(float x) {
		GameObject player = GameHandler.Instance.GetPlayer(0);
		player.transform.position = new Vector3(x, 2.3f, 0);
		Host.RunFrames(10);
		return player;
	}

	static void PressUntil(GameRun game, KeyCode key, Func<bool> done) {
		for (int i = 0; i < 60 && !done(); i++) {
			game.Press(key);
			Host.RunFrames(4);
		}
	}

	[Fact]
	public void ABitPickUpAddsToThePlayersBits() {
		using (GameRun game = new GameRun()) {
			game.Start("Hub0");
			DynamicObject player = PlayerAt(5f).GetComponent<DynamicObject>();
			UnityEngine.Object.Instantiate(GamePrefabs.bit, new Vector3(6f, 3f, 0), Quaternion.identity);
			Host.RunFrames(120);
			Assert.Equal(1, player.bits);
			Assert.Equal(1, GameHandler.Instance.GetTotalBits());
		}
	}

	[Fact]
	public void ABitThatBouncesOffTheGroundSlowsOnlyByTheAirUntilItLandsAgain() {
		using (GameRun game = new GameRun()) {
			game.Start("Hub0");
			PickUpScript bit = ((GameObject)UnityEngine.Object.Instantiate(GamePrefabs.bit, new Vector3(26f, 8f, 0), Quaternion.identity)).GetComponent<PickUpScript>();
			Host.RunFrame();
			bit.SetVelocity(new Vector2(6f, 0f));
			Host.RunFrames(120);
			Assert.True(bit.transform.position.x > 30.5f);
		}
	}

	[Fact]
	public void ARoomClosesWhenAPlayerEntersAndOpensWhenItsWaveIsBeaten() {
		using (GameRun game = new GameRun()) {
			game.Start("Lvl0Stage0");
			LevelScript lvl = LevelScript.Instance;
			Assert.False(lvl.GetSolidBlock(18, 2));
			PlayerAt(28f);
			Host.RunFrames(20);
			Assert.True(lvl.GetSolidBlock(18, 2));
			Assert.Equal(new Vector3(26f, 2f, 0), lvl.GetRespawnPos());
			Host.RunFrames(120);
			for (int i = 0; i < 20 && lvl.GetSolidBlock(18, 2); i++) {
				GameHandler.Instance.DestroyAllCreaturesHostileToPlayers();
				Host.RunFrames(60);
			}
			Assert.False(lvl.GetSolidBlock(18, 2));
			Assert.True(lvl.GetBlockObject(26, 2) != null);
		}
	}

	[Fact]
	public void ARoomWhoseLastWaveIsSmallerThanItsSpawnLocationsOpensWhenItIsBeaten() {
		using (GameRun game = new GameRun()) {
			game.Start("Hub0");
			ClosedRoomTriggerScript room = GamePrefabs.closedRoom.GetComponent<ClosedRoomTriggerScript>();
			room.creatureFamilies = new FamilyScript[] {room.creatureFamilies[0], room.creatureFamilies[0], room.creatureFamilies[0]};
			GameHandler.Instance.StartLevel(0);
			Host.RunFrames(120);
			Assert.Equal("Lvl0Stage0", Application.loadedLevelName);
			LevelScript lvl = LevelScript.Instance;
			PlayerAt(28f);
			Host.RunFrames(140);
			Assert.True(lvl.GetSolidBlock(18, 2));
			for (int i = 0; i < 20 && lvl.GetSolidBlock(18, 2); i++) {
				GameHandler.Instance.DestroyAllCreaturesHostileToPlayers();
				Host.RunFrames(60);
			}
			Assert.False(lvl.GetSolidBlock(18, 2));
		}
	}

	[Fact]
	public void BeatingAFightShowsTheLevelCompleteAndLeadsToTheNextHubWithTheProgressSaved() {
		using (GameRun game = new GameRun()) {
			SaveScript.SaveGameProgress(0);
			game.Start("Hub0");
			GameHandler.Instance.StartLevelBoss(0);
			Host.RunFrames(120);
			Assert.Equal("Lvl0Fight", Application.loadedLevelName);
			DynamicObject boss = GameHandler.Instance.GetCreature(0).GetComponent<DynamicObject>();
			boss.SetDamage(150);
			PlayerAt(boss.transform.position.x - 1.2f);
			PressUntil(game, KeyCode.X, () => boss == null);
			Assert.True(boss == null);
			Host.RunFrames(120);
			Assert.Contains("Level 1 completed!", Host.GUIText);
			Assert.Contains("Drill Arm", Host.GUIText);
			game.Press(KeyCode.X);
			Assert.Equal("Lvl0Fight", Application.loadedLevelName);
			Host.RunFrames(180);
			game.Press(KeyCode.X);
			Host.RunFrames(120);
			Assert.Equal("Hub1", Application.loadedLevelName);
			Assert.Equal(1, SaveScript.LoadGameProgress());
			PartCollection collection = SaveScript.LoadCollection();
			Assert.True(SaveScript.HasPart("drillArm", ref collection));
		}
	}

	[Fact]
	public void WinningLevelSixsLastFightSavesTheProgressOnTheWayToTheCredits() {
		using (GameRun game = new GameRun()) {
			SaveScript.SaveGameProgress(6);
			game.Start("Hub6");
			GameHandler.Instance.StartLevel(6);
			for (int i = 0; i < 3; i++) {
				Host.RunFrames(120);
				GameHandler.Instance.LoadNext();
			}
			Host.RunFrames(120);
			Assert.Equal("Lvl6Fight1", Application.loadedLevelName);
			GameHandler.Instance.DestroyAllCreaturesHostileToPlayers();
			Host.RunFrames(60);
			GameObject player = GameHandler.Instance.GetPlayer(0);
			player.transform.position = new Vector3(75f, 17.3f, 0);
			Host.RunFrames(10);
			game.Press(KeyCode.UpArrow);
			Host.RunFrames(120);
			Assert.Equal("SubHubCredits", Application.loadedLevelName);
			Assert.Equal(7, SaveScript.LoadGameProgress());
		}
	}

	[Fact]
	public void TalkingShowsTheDialogsLinesInTurn() {
		using (GameRun game = new GameRun()) {
			game.Start("Hub0");
			PlayerAt(4f);
			game.Press(KeyCode.X);
			Host.RunFrames(10);
			Assert.Contains("\"H", Host.GUIText);
			PressUntil(game, KeyCode.X, () => Host.GUIText.Contains("Hello there!"));
			PressUntil(game, KeyCode.X, () => Host.GUIText.Contains("Welcome to the Megacosms."));
			Assert.DoesNotContain("Hello there!", Host.GUIText);
			PressUntil(game, KeyCode.X, () => Host.GUIText.Contains("Press up at a door"));
			PressUntil(game, KeyCode.X, () => !Host.GUIText.Contains("Press up at a door"));
			Assert.False(GameHandler.Instance.GetPlayer(0).GetComponent<ControlScript>().IsInputClosed());
		}
	}

	[Fact]
	public void TheShopSellsAPartOnlyForEnoughBits() {
		using (GameRun game = new GameRun()) {
			game.Start("Hub0");
			CreatureScript player = PlayerAt(9f).GetComponent<CreatureScript>();
			PressUntil(game, KeyCode.X, () => Host.GUIText.Contains("Price:"));
			Host.RunFrames(3600);
			PressUntil(game, KeyCode.X, () => Host.GUIText.Contains("enough bits for that one."));
			Assert.Contains("You don't have enough bits for that one.", Host.GUIText);
			Assert.Empty(player.inventory.items);
			PressUntil(game, KeyCode.X, () => Host.GUIText.Contains("Price:"));
			GameHandler.Instance.AddTotalBits(100);
			PressUntil(game, KeyCode.X, () => Host.GUIText.Contains("Thank you!"));
			Assert.Equal(80, GameHandler.Instance.GetTotalBits());
			Assert.Equal("hornHead", player.inventory.items[0].name);
		}
	}
}
