/*
 * Tests of fighting in a started Hub0 scene. Each test places the player and dummy creatures at
 * fixed x positions and triggers an ability through simulated keys or direct calls. It then
 * advances the engine a set number of frames and checks damage, position, lives, scene or block
 * state. Player and Creature each run ten frames after placing, so later input meets a settled
 * scene. Several tests change fields on a shared GamePrefabs prefab or on the player's ability
 * before the next use. Every run sits in a GameRun, whose Dispose resets the host and deletes the
 * prefs file.
 */
using System;
using UnityEngine;
using Xunit;

public class CombatTests {

	// The player at x in the open right part of the level, facing right.
	static GameObject Player(float x) {
		GameObject player = GameHandler.Instance.GetPlayer(0);
		// The first ten frames let the scene start before the position is set, and the second ten
		// let the move take effect before the caller sends input.
		Host.RunFrames(10);
		player.transform.position = new Vector3(x, 2.3f, 0);
		Host.RunFrames(10);
		return player;
	}

	/// <summary>
	/// Spawns the dummyEnemy prefab at height 2.3 and sets its faction, cast to int. It registers
	/// the CreatureScript with GameHandler and runs ten frames, then returns the DynamicObject that
	/// tests query for damage and position.
	/// </summary>
	static DynamicObject Creature(float x, Faction faction) {
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(GamePrefabs.dummyEnemy, new Vector3(x, 2.3f, 0), Quaternion.identity);
		go.GetComponent<DynamicObject>().SetFaction((int)faction);
		GameHandler.Instance.AddCreature(go.GetComponent<CreatureScript>());
		Host.RunFrames(10);
		return go.GetComponent<DynamicObject>();
	}

	/// <summary>
	/// Clones the ability prefab's GameObject and attaches the clone, not the shared prefab, to the
	/// creature in the given slot.
	/// </summary>
	static BaseAbility Give(GameObject creature, BaseAbility prefab, int slot) {
		BaseAbility ability = ((GameObject)UnityEngine.Object.Instantiate(prefab.gameObject)).GetComponent<BaseAbility>();
		ability.AttachTo(creature, slot);
		return ability;
	}

	[Fact]
	public void APunchHurtsAndPushesAnEnemyButNotAFriend() {
		using (GameRun game = new GameRun()) {
			game.Start("Hub0");
			Player(30f);
			DynamicObject enemy = Creature(31.2f, Faction.ENEMIES);
			DynamicObject friend = Creature(31.2f, Faction.PLAYER);
			// Both creatures stand at x 31.2, 1.2 to the right of the player at 30. The punch is
			// expected to deal 5 damage and push only the enemy past 31.6, while the friend keeps
			// its x to two decimals.
			game.Press(KeyCode.X);
			Host.RunFrames(30);
			Assert.Equal(5f, enemy.GetDamage());
			Assert.True(enemy.transform.position.x > 31.6f);
			Assert.Equal(0f, friend.GetDamage());
			Assert.Equal(31.2f, friend.transform.position.x, 2);
		}
	}

	[Fact]
	public void APermanentHitBoxHurtsAnEnemy() {
		using (GameRun game = new GameRun()) {
			game.Start("Hub0");
			AtkStringAbilityScript punches = (AtkStringAbilityScript)Player(30f).GetComponent<CreatureScript>().Ability(0);
			// The first hit box of the first attack in the string gets duration -1, and the same
			// punch is still expected to deal exactly 5 damage.
			punches.atkString[0].hitBoxes[0].hitBox.GetComponent<HitBoxScript>().duration = -1f;
			DynamicObject enemy = Creature(31.2f, Faction.ENEMIES);
			game.Press(KeyCode.X);
			Host.RunFrames(30);
			Assert.Equal(5f, enemy.GetDamage());
		}
	}

	[Fact]
	public void AStringThatLowersGroundFrictionGivesItBackAfterItsSecondAttack() {
		using (GameRun game = new GameRun()) {
			game.Start("Hub0");
			MotionScript motion = Player(30f).GetComponent<MotionScript>();
			AtkStringAbilityScript punches = (AtkStringAbilityScript)motion.GetComponent<CreatureScript>().Ability(0);
			punches.reduceGroundFriction = true;
			float friction = motion.m.groundFriction;
			game.Press(KeyCode.X);
			// The second X, twelve frames after the first, reaches the string's second attack.
			// Friction is then expected at 0.3 times the saved value, to three decimals. Once the
			// string is no longer in use, it must equal the saved value exactly.
			Host.RunFrames(12);
			game.Press(KeyCode.X);
			Assert.Equal(friction * 0.3f, motion.m.groundFriction, 3);
			Host.RunFrames(60);
			Assert.False(punches.isBeingUsed);
			Assert.Equal(friction, motion.m.groundFriction);
		}
	}

	[Fact]
	public void AShieldTakesTheHitInstead() {
		using (GameRun game = new GameRun()) {
			game.Start("Hub0");
			DynamicObject player = Player(30f).GetComponent<DynamicObject>();
			// Holding V shields the player within 5 frames, and releasing it for 10 frames ends
			// the shield. This shows the block button works before the same button is given to the
			// enemy brain.
			Host.SetKey(KeyCode.V, true);
			Host.RunFrames(5);
			Assert.True(player.shielding);
			Host.SetKey(KeyCode.V, false);
			Host.RunFrames(10);
			Assert.False(player.shielding);

			DynamicObject enemy = Creature(31.2f, Faction.ENEMIES);
			AIBrainCapScript brain = enemy.GetComponent<AIBrainCapScript>();
			// The interval is raised to 100 before block is set to 1, so the set button is what
			// holds for the 30 frames. The punch is then expected to lower shield life instead of
			// adding damage.
			brain.updateAIInterval = 100f;
			brain.SetButton(Button.block, 1f);
			game.Press(KeyCode.X);
			Host.RunFrames(30);
			Assert.True(enemy.shielding);
			Assert.Equal(0f, enemy.GetDamage());
			Assert.True(enemy.GetShieldLife() < enemy.GetFullShieldLife());
		}
	}

	[Fact]
	public void ACreatureKnockedIntoAWallDiesAndDropsBits() {
		using (GameRun game = new GameRun()) {
			game.Start("Hub0");
			DynamicObject player = Player(36f).GetComponent<DynamicObject>();
			DynamicObject enemy = Creature(37.2f, Faction.ENEMIES);
			// Drop is turned off on every part spot before the hit, so the count below is compared
			// against bitsAmount alone.
			foreach (PartSpot spot in enemy.creature.partSpots) {
				spot.drop = false;
			}
			// The player at 36 and the enemy at 37.2 put the enemy near the right end of the
			// 40-block Hub0 level. With 200 damage already taken, the punch is expected to destroy
			// it within 120 frames.
			enemy.SetDamage(200f);
			game.Press(KeyCode.X);
			Host.RunFrames(120);
			// Unity's overloaded equality makes a destroyed object compare equal to null.
			Assert.True(enemy == null);
			// The ray runs from x 20 to x 40 at height 1.6 and hits only the WorldBodyParts layer.
			// Bits on the floor plus bits the player has collected must equal the prefab's
			// bitsAmount. For example, with bitsAmount 10 and 3 collected, 7 hits are expected.
			RaycastHit[] bits = Physics.RaycastAll(new Vector3(20f, 1.6f, 0), Vector3.right, 20f, 1 << LayerMask.NameToLayer("WorldBodyParts"));
			Assert.Equal(GamePrefabs.dummyEnemy.GetComponent<CreatureScript>().bitsAmount, bits.Length + player.bits);
		}
	}

	[Fact]
	public void APlayerWithLivesLeftRespawnsAtTheRespawnPoint() {
		using (GameRun game = new GameRun()) {
			game.Start("Hub0");
			GameObject player = Player(36f);
			DynamicObject dynamic = player.GetComponent<DynamicObject>();
			int lives = dynamic.GetLives();
			player.GetComponent<ControlScript>().GiveHitStun(1f);
			// Hit stun plus a push of 40 to the right sends the player at 36 toward the level's
			// right end. Within 20 frames one life is expected gone and the player buried. After
			// 200 more frames it should be unburied at the respawn x, to one decimal.
			player.GetComponent<MotionScript>().SetVelocity(new Vector3(40f, 0, 0));
			Host.RunFrames(20);
			Assert.Equal(lives - 1, dynamic.GetLives());
			Assert.True(dynamic.GetIsBuried());
			Host.RunFrames(200);
			Assert.False(dynamic.GetIsBuried());
			Assert.Equal(LevelScript.Instance.GetRespawnPos().x, player.transform.position.x, 1);
		}
	}

	[Fact]
	public void AStunnedPlayerBouncingOffAWallFacesTheWayItIsSteered() {
		using (GameRun game = new GameRun()) {
			game.Start("Hub0");
			MotionScript motion = Player(36f).GetComponent<MotionScript>();
			motion.GetComponent<ControlScript>().GiveHitStun(1f);
			// The stunned player moves right at 27 while Left is held for 10 frames, and is
			// expected to end moving left and facing -1 on x.
			motion.SetVelocity(new Vector3(27f, 0, 0));
			Host.SetKey(KeyCode.LeftArrow, true);
			Host.RunFrames(10);
			Host.SetKey(KeyCode.LeftArrow, false);
			Assert.True(motion.GetVelocity().x < 0);
			Assert.Equal(-1f, motion.GetFaceDirection().x);
		}
	}

	[Fact]
	public void APlayerWithNoLivesLeftGetsTheGameOverMenu() {
		using (GameRun game = new GameRun()) {
			game.Start("Hub0");
			DynamicObject player = Player(5f).GetComponent<DynamicObject>();
			// With lives set to 1, Die leaves none, so after 300 frames the dedScreen scene and
			// its message are expected.
			player.SetLives(1);
			player.Die();
			Host.RunFrames(300);
			Assert.Equal("dedScreen", Application.loadedLevelName);
			Assert.Contains("you were deleted!", Host.GUIText);
		}
	}

	[Fact]
	public void ADashMovesThePlayerFar() {
		using (GameRun game = new GameRun()) {
			game.Start("Hub0");
			GameObject player = Player(22f);
			// The dash goes in slot 2. Holding Right while tapping C must carry the player from x
			// 22 past x 28, more than 6 units, within 20 frames.
			Give(player, GamePrefabs.dash, 2);
			Host.SetKey(KeyCode.RightArrow, true);
			Host.TapKey(KeyCode.C);
			Host.RunFrames(20);
			Host.SetKey(KeyCode.RightArrow, false);
			Assert.True(player.transform.position.x > 28f);
		}
	}

	[Fact]
	public void ADashWithAPlainStartEffectDashesIntoAnEnemyAndHoldsForTheHitlag() {
		using (GameRun game = new GameRun()) {
			game.Start("Hub0");
			GameObject player = Player(22f);
			// The startEffect is set on the shared dash prefab before Give, so the clone made
			// there carries the plain hit effect.
			GamePrefabs.dash.startEffect = GamePrefabs.hitEffect;
			Give(player, GamePrefabs.dash, 2);
			DynamicObject enemy = Creature(25f, Faction.ENEMIES);
			Host.SetKey(KeyCode.RightArrow, true);
			Host.TapKey(KeyCode.C);
			// Steps one frame at a time, at most 30, until the enemy at x 25 first takes damage,
			// so x is read on the hit frame. Three frames later the player must not have moved,
			// and the damage must be exactly 6.
			for (int i = 0; i < 30 && enemy.GetDamage() == 0f; i++) {
				Host.RunFrame();
			}
			float x = player.transform.position.x;
			Host.RunFrames(3);
			Host.SetKey(KeyCode.RightArrow, false);
			Assert.Equal(6f, enemy.GetDamage());
			Assert.Equal(x, player.transform.position.x);
		}
	}

	[Fact]
	public void AGunShotWithOnlyThePlainSparkHurtsAndPushesTheEnemyOnce() {
		using (GameRun game = new GameRun()) {
			game.Start("Hub0");
			CreatureScript creature = Player(30f).GetComponent<CreatureScript>();
			// The spark is set on the gun prefab's first hit box before the gunArm part, loaded
			// from Resources, is attached at spot 3 through AttachWithSA.
			GamePrefabs.gun.moves[0].hitBoxes[0].hitBox.GetComponent<GunShotScript>().bulletHitSpark = GamePrefabs.hitEffect;
			((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Parts/BodyParts/gunArm"))).GetComponent<BodyPartScript>().AttachWithSA(creature, 3);
			DynamicObject enemy = Creature(33f, Faction.ENEMIES);
			// C fires at the enemy at x 33. Exactly 4 damage shows a single hit, and x past 33.4
			// shows the push.
			game.Press(KeyCode.C);
			Host.RunFrames(30);
			Assert.Equal(4f, enemy.GetDamage());
			Assert.True(enemy.transform.position.x > 33.4f);
		}
	}

	[Fact]
	public void APlacedBombBlockAppearsAndLaterExplodes() {
		using (GameRun game = new GameRun()) {
			game.Start("Hub0");
			GameObject player = Player(30f);
			Give(player, GamePrefabs.bombPlace, 3);
			// Down held with C uses the bomb placer in slot 3. With the player at x 30, the block
			// is expected at cell 31, 2, owned by the player. It should be gone and the cell no
			// longer solid 150 frames later.
			Host.SetKey(KeyCode.DownArrow, true);
			Host.TapKey(KeyCode.C);
			Host.RunFrames(20);
			Host.SetKey(KeyCode.DownArrow, false);
			GameObject block = LevelScript.Instance.GetBlockObject(31, 2);
			Assert.True(block != null);
			Assert.Equal(player, block.GetComponent<BlockOwnerScript>().owner);
			Host.RunFrames(150);
			Assert.True(block == null);
			Assert.False(LevelScript.Instance.GetSolidBlock(31, 2));
		}
	}

	[Fact]
	public void ADiseaseHurtsOverTime() {
		using (GameRun game = new GameRun()) {
			game.Start("Hub0");
			GameObject player = Player(30f);
			Give(player, GamePrefabs.poisonJab, 0);
			DynamicObject enemy = Creature(31.2f, Faction.ENEMIES);
			game.Press(KeyCode.C);
			Host.RunFrames(20);
			// The first hit, read after 20 frames, is the baseline. The next 120 frames must add
			// at least 6 damage on top of it.
			float hit = enemy.GetDamage();
			Assert.True(hit > 0f);
			Host.RunFrames(120);
			Assert.True(enemy.GetDamage() >= hit + 6f);
		}
	}

	[Fact]
	public void APoisonedCreatureAttacksAgainAfterItsPoisonEnds() {
		using (GameRun game = new GameRun()) {
			game.Start("Lvl0Stage0");
			GameObject player = Player(6f);
			Give(player, GamePrefabs.poisonJab, 0);
			// Creature 1 of Lvl0Stage0 is moved to 1.2 right of the player at x 6, so the jab
			// pressed next can reach it within 10 frames.
			AIBrainCapScript baddie = GameHandler.Instance.GetCreature(1).GetComponent<AIBrainCapScript>();
			baddie.transform.position = new Vector3(7.2f, 2.3f, 0);
			game.Press(KeyCode.C);
			Host.RunFrames(10);
			CreatureScript creature = baddie.GetComponent<CreatureScript>();
			// The poison is expected to be the last entry in the creature's ability list.
			DiseaseAbilityScript poison = creature.Ability(creature.abilities.Count - 1) as DiseaseAbilityScript;
			Assert.True(poison != null);
			// the poison ends at the moment the brain may have chosen it
			for (int i = 0; i < 300 && creature.abilities.Contains(poison); i++) {
				Host.RunFrame();
				// Expire is called only on a frame where usingAbility equals the poison's index,
				// which puts the brain's choice and the poison's removal on the same frame.
				if (baddie.usingAbility == creature.abilities.IndexOf(poison)) {
					poison.Expire();
				}
			}
			Assert.False(creature.abilities.Contains(poison));
			bool attacked = false;
			// Up to 300 more frames for the creature to use any ability at all.
			for (int i = 0; i < 300 && !attacked; i++) {
				Host.RunFrame();
				attacked = creature.GetAbilityInUse() != null;
			}
			Assert.True(attacked);
		}
	}

	[Fact]
	public void AStatAbilityRaisesTheStatsWhileAttached() {
		using (GameRun game = new GameRun()) {
			game.Start("Hub0");
			MotionScript motion = Player(30f).GetComponent<MotionScript>();
			float speed = motion.m.maxMoveSpeed;
			// Slot -1 is passed for the stat ability. maxMoveSpeed must rise by exactly 3, then
			// return to the saved value after Detach.
			BaseAbility stat = Give(motion.gameObject, GamePrefabs.speedStat, -1);
			Assert.Equal(speed + 3f, motion.m.maxMoveSpeed);
			stat.Detach();
			Assert.Equal(speed, motion.m.maxMoveSpeed);
		}
	}
}
