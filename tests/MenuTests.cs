/*
 * Tests of the start screen and pause menus, driven by arrow keys and Return and checked through
 * the text the GUI drew. Choose moves down the given number of entries, then confirms. Several
 * tests restart with game.Start, which keeps GameRun's PlayerPrefs file, to check that settings
 * and progress survive.
 */
using UnityEngine;
using Xunit;

public class MenuTests {

	static void Choose(GameRun game, int downs) {
		for (int i = 0; i < downs; i++) {
			game.Press(KeyCode.DownArrow);
		}
		game.Press(KeyCode.Return);
	}

	[Fact]
	public void OptionsEntryOfTheMainMenuOpensTheOptionsMenu() {
		using (GameRun game = new GameRun()) {
			Assert.Contains("adventure", Host.GUIText);
			// Entry 2 of the main menu opens options.
			Choose(game, 2);
			Assert.Contains("graphics", Host.GUIText);
			Assert.DoesNotContain("adventure", Host.GUIText);
		}
	}

	[Fact]
	public void AReboundKeyIsShownAndKeptAfterANewStart() {
		using (GameRun game = new GameRun()) {
			Choose(game, 2);
			Choose(game, 0);
			// Options, entry 0, then entry 7 start a rebind, shown as "...". Fifteen frames pass
			// before K is pressed.
			Choose(game, 7);
			Assert.Contains("...", Host.GUIText);
			Host.RunFrames(15);
			game.Press(KeyCode.K);
			Assert.Contains("> [ k ]", Host.GUIText);

			game.Start("StartScreen");
			// After the restart, jump reads back as "k", and a tap of K counts as a new jump press
			// on the next frame.
			Assert.Equal("k", Controls.GetButtonString(0, Button.jump));
			Host.TapKey(KeyCode.K);
			Host.RunFrame();
			Assert.True(Controls.GetNewButton(0, Button.jump));
		}
	}

	[Fact]
	public void MusicVolumeAndVersusLivesAreKeptAfterANewStart() {
		using (GameRun game = new GameRun()) {
			Choose(game, 2);
			Choose(game, 2);
			game.Press(KeyCode.DownArrow);
			float before = GameHandler.Instance.musicVolume;
			// Holding Right for 20 frames is expected to raise the music volume.
			Host.SetKey(KeyCode.RightArrow, true);
			Host.RunFrames(20);
			Host.SetKey(KeyCode.RightArrow, false);
			float raised = GameHandler.Instance.musicVolume;
			Assert.True(raised > before);
			Choose(game, 2);
			Choose(game, 3);

			// These choices reach versus options, and two confirms there are expected to set
			// versusLives to 6.
			Choose(game, 1);
			Choose(game, 0);
			Choose(game, 3);
			Assert.Contains("versus options", Host.GUIText);
			Choose(game, 0);
			Choose(game, 0);
			Assert.Equal(6, GameHandler.Instance.versusLives);

			game.Start("StartScreen");
			Assert.Equal(raised, GameHandler.Instance.musicVolume);
			Assert.Equal(6, GameHandler.Instance.versusLives);
		}
	}

	[Fact]
	public void NewGameDeletesTheProgress() {
		using (GameRun game = new GameRun()) {
			// Progress 3 and 40 bits are saved first, so the menu offers continue.
			SaveScript.SaveGameProgress(3);
			SaveScript.SaveTotalBits(40);
			game.Start("StartScreen");
			Choose(game, 0);
			Assert.Contains("continue", Host.GUIText);
			Choose(game, 1);
			Assert.Contains("are you mega sure?", Host.GUIText);
			Choose(game, 1);
			Assert.Contains("select players", Host.GUIText);
			// Confirming a new game must leave progress at -2 and bits at 0.
			Assert.Equal(-2, SaveScript.LoadGameProgress());
			Assert.Equal(0, SaveScript.LoadTotalBits());
		}
	}

	[Fact]
	public void PauseStopsTimeAndContinueRestoresIt() {
		using (GameRun game = new GameRun()) {
			game.Start("Hub0");
			game.Press(KeyCode.Escape);
			Assert.Equal(0f, Time.timeScale);
			Assert.Contains("continue", Host.GUIText);
			// Entering a submenu and backing out keeps time stopped, and entry 0 (continue) sets
			// timeScale back to 1.
			Choose(game, 1);
			Choose(game, 3);
			Assert.Contains("continue", Host.GUIText);
			Choose(game, 0);
			Assert.Equal(1f, Time.timeScale);
			Assert.DoesNotContain("continue", Host.GUIText);
		}
	}

	[Fact]
	public void WithAGamepadPluggedInTheAdventureAsksForItAndItsStickWalksAndItsButtonJumps() {
		using (GameRun game = new GameRun()) {
			Host.PlugGamepad(1);
			Choose(game, 0);
			Choose(game, 0);
			Assert.Contains("use default gamepad controls?", Host.GUIText);
			Choose(game, 0);

			game.Start("Hub0");
			// Start resets the host, so the gamepad is plugged in again before its stick and
			// button 2 are tested.
			Host.PlugGamepad(1);
			Transform player = GameHandler.Instance.GetPlayer(0).transform;
			float x = player.position.x;
			Host.SetGamepadStick(1, 1f, 0f);
			Host.RunFrames(30);
			Host.SetGamepadStick(1, 0f, 0f);
			Assert.True(player.position.x > x + 1f);
			float y = player.position.y;
			Host.SetGamepadButton(1, 2, true);
			Host.RunFrames(10);
			Assert.True(player.position.y > y + 0.5f);
		}
	}
}
