/*
 * Tests of body parts on the player in Hub0. They cover fitting by bone type and attaching and
 * detaching with special abilities and stat effects. They also cover knocked-off parts becoming
 * pick-ups, builds kept through a scene change and a restart, and family members built from a part
 * pool. NewPart loads a fresh part and renames it to its resource name, which the build and
 * inventory checks compare. Hold keeps a key down for some frames, then runs two more with it
 * released.
 */
using System;
using UnityEngine;
using Xunit;

public class PartsTests {

	static CreatureScript Player() {
		return GameHandler.Instance.GetPlayer(0).GetComponent<CreatureScript>();
	}

	static BodyPartScript NewPart(string name) {
		GameObject part = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Parts/BodyParts/" + name));
		part.name = name;
		return part.GetComponent<BodyPartScript>();
	}

	static void Hold(KeyCode key, int frames) {
		Host.SetKey(key, true);
		Host.RunFrames(frames);
		Host.SetKey(key, false);
		Host.RunFrames(2);
	}

	[Fact]
	public void APartFitsOnlyItsBoneTypeAndAttachingReplacesTheOldPart() {
		using (GameRun game = new GameRun()) {
			game.Start("Hub0");
			CreatureScript creature = Player();
			BodyPartScript horn = NewPart("hornHead");
			Assert.True(horn.FitsOn(BoneType.HEAD));
			Assert.False(horn.FitsOn(BoneType.ARM));
			GameObject old = creature.partSpots[1].part;
			// Attaching at spot 1 replaces its part. The horn is parented to that spot's bone, and
			// its first segment points at the creature's DynamicObject. The old part is left with
			// no parent.
			horn.Attach(creature, 1);
			Assert.Equal(horn.gameObject, creature.partSpots[1].part);
			Assert.Equal(creature.partSpots[1].bone.transform, horn.transform.parent);
			Assert.Equal(creature.dynamic, horn.parts[0].GetComponent<PartSegmentScript>().dynamicObject);
			Assert.Null(old.transform.parent);
		}
	}

	[Fact]
	public void APartsAbilityGoesOnWithItIntoItsSlotAndOffWithIt() {
		using (GameRun game = new GameRun()) {
			game.Start("Hub0");
			CreatureScript creature = Player();
			BodyPartScript arm = NewPart("boostArm");
			// The third argument puts the part's ability into special slot 1. The arm also adds 2
			// extraDamage, and Detach with drop must take it away again.
			arm.Attach(creature, 3, 1);
			Assert.Equal(arm.GetActiveAbility(), creature.SASlots[1]);
			Assert.Equal(2, creature.dynamic.extraDamage);
			arm.Detach(creature, BodyPartState.drop);
			Host.RunFrames(2);
			Assert.Null(creature.partSpots[3].part);
			Assert.True(creature.SASlots[1] == null);
			Assert.Equal(0, creature.dynamic.extraDamage);
		}
	}

	[Fact]
	public void AKnockedOffPartFallsAsAPickUpAndWalkingOverAPartTakesIt() {
		using (GameRun game = new GameRun()) {
			game.Start("Hub0");
			CreatureScript creature = Player();
			// Every spot's part is recorded first, so the knocked part can be found as the
			// recorded one no spot still holds. Eight parts are expected to remain.
			GameObject[] before = new GameObject[creature.partSpots.Length];
			for (int i = 0; i < before.Length; i++) {
				before[i] = creature.partSpots[i].part;
			}
			creature.DetachAmountOfBodyParts(1);
			Assert.Equal(8, creature.CountBodyParts());
			GameObject knocked = Array.Find(before, part => !Array.Exists(creature.partSpots, spot => spot.part == part));
			Assert.NotNull(knocked.transform.parent.GetComponent<WorldBodyPartScript>());

			// Each frame steers toward the knocked part, Right when it lies to the right and Left
			// otherwise, for up to 300 frames until the inventory holds it.
			for (int i = 0; i < 300 && !Array.Exists(creature.inventory.items, item => item == knocked); i++) {
				bool right = knocked.transform.position.x > creature.transform.position.x;
				Host.SetKey(KeyCode.RightArrow, right);
				Host.SetKey(KeyCode.LeftArrow, !right);
				Host.RunFrame();
			}
			Host.SetKey(KeyCode.LeftArrow, false);
			Assert.Contains(knocked, creature.inventory.items);

			// the part that dropped in the hub
			Hold(KeyCode.RightArrow, 90);
			Assert.Contains(creature.inventory.items, item => item.name == "blasterArm");
		}
	}

	[Fact]
	public void ABuildAndTheInventoryLastThroughASceneChangeAndARestart() {
		using (GameRun game = new GameRun()) {
			game.Start("Hub0");
			CreatureScript creature = Player();
			BodyPartScript horn = NewPart("hornHead");
			// Both parts take the player's main material, so the palettes saved in the build are
			// compared after the restart too.
			horn.SetMaterial(creature.GetMainPartMat());
			horn.Attach(creature, 1);
			BodyPartScript arm = NewPart("boostArm");
			arm.SetMaterial(creature.GetMainPartMat());
			arm.Attach(creature, 3, 2);
			creature.inventory.AddMe(NewPart("springLeg"));
			Build build = creature.GetBuild();
			// Loading Hub1 in adventure state is expected to record springLeg in the saved
			// collection. The restart into Hub0 must then give the same parts, palettes and slot
			// abilities, with boostArm at spot 3.
			GameHandler.Instance.StartLoadScene("Hub1", GameState.ADVENTURE);
			Host.RunFrames(90);
			Assert.Equal("Hub1", Application.loadedLevelName);
			PartCollection collection = SaveScript.LoadCollection();
			Assert.True(SaveScript.HasPart("springLeg", ref collection));

			game.Start("Hub0");
			Build loaded = Player().GetBuild();
			Assert.Equal(build.parts, loaded.parts);
			Assert.Equal(build.partPalets, loaded.partPalets);
			Assert.Equal(build.slotSpecialAbility, loaded.slotSpecialAbility);
			Assert.Equal("boostArm", loaded.parts[3]);
		}
	}

	[Fact]
	public void AFamilyMemberGetsAPartFromThePoolOnEachSpot() {
		using (GameRun game = new GameRun()) {
			game.Start("Hub0");
			GameObject baddie = GamePrefabs.Creature("baddie", false);
			baddie.GetComponent<CreatureScript>().randomEnemy = true;
			// The pool gets one entry per listed name, each holding the part prefab loaded from
			// Resources.
			FamilyScript family = Host.NewPrefab("family").AddComponent<FamilyScript>();
			family.prefab = baddie;
			family.defaultPalette = (Material)Resources.Load("Parts/PartPalets/enemyPurple");
			string[] pool = {"hornHead", "plateChest", "spikeShld", "boostArm", "skirtHip", "springLeg"};
			family.partPool = new FamilyScript.PartPoolEntry[pool.Length];
			for (int i = 0; i < pool.Length; i++) {
				family.partPool[i] = new FamilyScript.PartPoolEntry();
				family.partPool[i].part = (GameObject)Resources.Load("Parts/BodyParts/" + pool[i]);
			}
			// Every spot of the new member must hold a pool part that fits the spot's type and
			// uses the enemyPurple palette. The ability of the part at spot 3 must sit in special
			// slot 0.
			CreatureScript member = family.CreateMember(new Vector2(20, 3)).GetComponent<CreatureScript>();
			foreach (PartSpot spot in member.partSpots) {
				Assert.Contains(spot.part.name, pool);
				Assert.True(spot.part.GetComponent<BodyPartScript>().FitsOn(spot.type));
				Assert.Equal("enemyPurple", spot.part.GetComponent<BodyPartScript>().originalMat.name);
			}
			Assert.Equal(member.partSpots[3].part.GetComponent<BodyPartScript>().GetActiveAbility(), member.SASlots[0]);
		}
	}
}
