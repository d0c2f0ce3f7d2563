using System;
using UnityEngine;
using Xunit;

public class InventoryTests {

	// The player in the scene, carrying a new part of that name
	static CreatureScript PlayerWith(GameRun game, string scene, string partName) {
		game.Start(scene);
		CreatureScript creature = GameHandler.Instance.GetPlayer(0).GetComponent<CreatureScript>();
		GameObject part = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Parts/BodyParts/" + partName));
		// The part is renamed to its resource name, replacing Unity's clone name, so tests can
		// compare names.
		part.name = partName;
		creature.inventory.AddMe(part.GetComponent<BodyPartScript>());
		return creature;
	}

	static InventoryGraphicScript Graphic(CreatureScript creature) {
		// Looks up the child by the name Unity gives an instantiated InventoryGraphic prefab.
		return creature.inventory.transform.Find("InventoryGraphic(Clone)").GetComponent<InventoryGraphicScript>();
	}

	// Opens the inventory and chooses the action that many places down the list
	static void Choose(GameRun game, int action) {
		game.Press(KeyCode.I);
		for (int i = 0; i < action; i++) {
			game.Press(KeyCode.DownArrow);
		}
		game.Press(KeyCode.X);
	}

	[Fact]
	public void AttachingACarriedPartPutsItOnAFittingSpotAndTheOldPartInTheInventory() {
		using (GameRun game = new GameRun()) {
			CreatureScript creature = PlayerWith(game, "Hub0", "springLeg");
			// Spot 5 holds the part the springLeg should replace. The first X asks for a part
			// slot, and the second picks spot 5, leaving the old part as the only inventory item.
			GameObject old = creature.partSpots[5].part;
			Choose(game, 0);
			Assert.Equal("Pick part slot", Graphic(creature).partName.text);
			game.Press(KeyCode.X);
			Assert.Equal("springLeg", creature.partSpots[5].part.name);
			Assert.Equal(new GameObject[] {old}, creature.inventory.items);
			Assert.False(creature.HasInventoryOpen());
		}
	}

	[Fact]
	public void ASpotThePartDoesNotFitIsRefused() {
		using (GameRun game = new GameRun()) {
			CreatureScript creature = PlayerWith(game, "Hub0", "springLeg");
			GameObject hip = creature.partSpots[2].part;
			Choose(game, 0);
			// Up moves the choice to spot 2, where the leg does not fit. The hip stays, the leg
			// stays in the inventory, and the menu stays open.
			game.Press(KeyCode.UpArrow);
			game.Press(KeyCode.X);
			Assert.Equal(hip, creature.partSpots[2].part);
			Assert.Equal("springLeg", creature.inventory.items[0].name);
			Assert.True(creature.HasInventoryOpen());
		}
	}

	[Fact]
	public void BreakingAPartFoundInALevelGivesItsBits() {
		using (GameRun game = new GameRun()) {
			CreatureScript creature = PlayerWith(game, "Lvl1Stage0", "springLeg");
			Choose(game, 2);
			game.Press(KeyCode.X);
			Assert.Empty(creature.inventory.items);
			game.Press(KeyCode.I);
			Host.RunFrames(120);
			Assert.Equal(2, creature.dynamic.bits);
		}
	}

	[Fact]
	public void APartsAbilityTakesTheChosenSlotAndSwapsWithAnother() {
		using (GameRun game = new GameRun()) {
			CreatureScript creature = PlayerWith(game, "Hub0", "boostArm");
			Choose(game, 0);
			// After the part slot, a second prompt asks for a direction slot, and Up picks special
			// slot 1.
			game.Press(KeyCode.X);
			Assert.Equal("Pick direction slot", Graphic(creature).partName.text);
			game.Press(KeyCode.UpArrow);
			game.Press(KeyCode.X);
			BaseAbility boost = creature.partSpots[3].part.GetComponent<BodyPartScript>().GetActiveAbility();
			Assert.Equal(boost, creature.SASlots[1]);

			Host.RunFrames(2);
			// Action 1 reassigns the ability. Up picks slot 0, so the ability moves there, slot 1
			// empties and SASlotNum follows.
			Choose(game, 1);
			game.Press(KeyCode.X);
			game.Press(KeyCode.UpArrow);
			game.Press(KeyCode.X);
			Assert.Equal(boost, creature.SASlots[0]);
			Assert.True(creature.SASlots[1] == null);
			Assert.Equal(0, boost.SASlotNum);
		}
	}

	[Fact]
	public void TheTutorialHubsPartTakesItsAbilityOnlyOnUpAndUpWithSpecialUsesIt() {
		using (GameRun game = new GameRun()) {
			game.Start("Hub-1");
			CreatureScript creature = GameHandler.Instance.GetPlayer(0).GetComponent<CreatureScript>();
			// Twenty X presses, then 90 frames of Right, come before the menu is opened in Hub-1.
			for (int i = 0; i < 20; i++) {
				game.Press(KeyCode.X);
			}
			Host.SetKey(KeyCode.RightArrow, true);
			Host.RunFrames(90);
			Host.SetKey(KeyCode.RightArrow, false);
			Choose(game, 0);
			game.Press(KeyCode.X);
			game.Press(KeyCode.RightArrow);
			game.Press(KeyCode.X);
			// Right as the choice leaves slot 2 empty. Up then X puts the ability in slot 1, which
			// Up held with C is expected to use.
			Assert.True(creature.SASlots[2] == null);
			game.Press(KeyCode.UpArrow);
			game.Press(KeyCode.X);
			BaseAbility ability = creature.SASlots[1];
			Host.SetKey(KeyCode.UpArrow, true);
			game.Press(KeyCode.C);
			Assert.True(ability.isBeingUsed);
		}
	}

	[Fact]
	public void TheStatsPageShowsThePartsAndTheTotals() {
		using (GameRun game = new GameRun()) {
			CreatureScript creature = PlayerWith(game, "Hub0", "boostArm");
			// The boostArm is attached at spot 3 directly. The stats page, action 3, should then
			// show its extra damage of 2 in the totals and, one page to the right, its own
			// description.
			creature.inventory.items[0].GetComponent<BodyPartScript>().Attach(creature, 3);
			Choose(game, 3);
			Assert.Contains("Extra damage: 2", Graphic(creature).partDescription2.text);
			Assert.Contains("Jumps: ", Graphic(creature).partDescription2.text);
			game.Press(KeyCode.RightArrow);
			Assert.StartsWith("Boost Arm", Graphic(creature).partDescription.text);
		}
	}
}
