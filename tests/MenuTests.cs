using UnityEngine;
using Xunit;

public class MenuTests {

	[Fact]
	public void OptionsEntryOfTheMainMenuOpensTheOptionsMenu() {
		using (GameRun game = new GameRun()) {
			Assert.Contains("adventure", Host.GUIText);
			game.Press(KeyCode.DownArrow);
			game.Press(KeyCode.DownArrow);
			game.Press(KeyCode.Return);
			Assert.Contains("graphics", Host.GUIText);
			Assert.DoesNotContain("adventure", Host.GUIText);
		}
	}
}
