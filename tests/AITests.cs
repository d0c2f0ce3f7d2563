using System;
using UnityEngine;
using Xunit;

public class AITests {

	// Puts the player on the ground of the open area, beside the creatures that the level image places.
	static Transform PlayerAt(float x) {
		Transform player = GameHandler.Instance.GetPlayer(0).transform;
		player.position = new Vector3(x, 2.3f, 0);
		return player;
	}

	static bool AnyAbilityInUse(AIBrainCapScript brain) {
		return brain.GetComponent<CreatureScript>().GetAbilityInUse() != null;
	}

	[Fact]
	public void AGroundBaddieThatSeesAPlayerGoesTowardItAndAttacks() {
		using (GameRun game = new GameRun()) {
			game.Start("Lvl0Stage0");
			AIBrainCapScript baddie = GameHandler.Instance.GetCreature(1).GetComponent<AIBrainCapScript>();
			Assert.Equal(AIBrainCapScript.AIType.GROUND_BADDIE, baddie.aiType);
			GameHandler.Instance.GetCreature(4).dynamic.Die();
			GameHandler.Instance.GetCreature(3).dynamic.Die();
			float startX = baddie.transform.position.x;
			Transform player = PlayerAt(startX - 6);
			bool attacked = false;
			for (int i = 0; i < 600 && !attacked; i++) {
				Host.RunFrame();
				attacked = AnyAbilityInUse(baddie);
			}
			Assert.True(attacked);
			Assert.Equal(player, baddie.target);
			Host.RunFrames(300);
			Assert.True(baddie.transform.position.x < startX - 1);
		}
	}

	[Fact]
	public void ABaddieStillCountsThePlayerWhenACreatureInItsSightIsDestroyed() {
		using (GameRun game = new GameRun()) {
			game.Start("Lvl0Stage0");
			AIBrainCapScript baddie = GameHandler.Instance.GetCreature(1).GetComponent<AIBrainCapScript>();
			PlayerAt(baddie.transform.position.x - 6);
			Host.RunFrames(5);
			Assert.Equal(1, baddie.vision.HostileCreaturesInSight());
			int inRange = baddie.vision.creaturesInRange.Length;
			GameHandler.Instance.GetCreature(4).dynamic.Die();
			for (int i = 0; i < 60 && baddie.vision.creaturesInRange.Length == inRange; i++) {
				Host.RunFrame();
			}
			Assert.Equal(inRange - 1, baddie.vision.creaturesInRange.Length);
			Assert.Equal(1, baddie.vision.HostileCreaturesInSight());
		}
	}

	[Fact]
	public void AnAirBaddieShootsAPlayerOnTheGroundFromTheAirAndRisesAgainWhenLow() {
		using (GameRun game = new GameRun()) {
			game.Start("Lvl0Stage0");
			AIBrainCapScript baddie = GameHandler.Instance.GetCreature(3).GetComponent<AIBrainCapScript>();
			Assert.Equal(AIBrainCapScript.AIType.AIR_BADDIE, baddie.aiType);
			GameHandler.Instance.GetCreature(4).dynamic.Die();
			GameHandler.Instance.GetCreature(1).dynamic.Die();
			GameHandler.Instance.GetCreature(0).dynamic.Die();
			Transform player = PlayerAt(baddie.transform.position.x - 6);
			Host.RunFrames(600);
			Assert.Equal(player, baddie.target);
			Assert.True(baddie.transform.position.y > 4);
			Assert.True(player.GetComponent<DynamicObject>().GetDamage() > 0);

			// brought low while it aims or waits, it steers only up, with no sideways input
			baddie.transform.position = new Vector3(baddie.transform.position.x, 3f, 0);
			Host.RunFrames(60);
			Assert.True(baddie.transform.position.y > 4);
		}
	}

	[Fact]
	public void AnAimedAbilityUsedToReturnToTheStageAimsAtTheStageNotTheTarget() {
		using (GameRun game = new GameRun()) {
			game.Start("Lvl0Stage0");
			AIBrainCapScript baddie = GameHandler.Instance.GetCreature(3).GetComponent<AIBrainCapScript>();
			baddie.GetAbility(0).usageAI.use = new BaseAbility.AIUsage.Use[] {BaseAbility.AIUsage.Use.ATTACK, BaseAbility.AIUsage.Use.RETURN_TO_STAGE};
			// the middle of the stage is to the left, the player to the right
			baddie.target = PlayerAt(baddie.transform.position.x + 6);
			baddie.ActivateAbility(0, BaseAbility.AIUsage.Use.RETURN_TO_STAGE);
			Assert.True(baddie.GetMoveAxisBypass().x < 0f);
		}
	}

	[Fact]
	public void TheLobbysFighterAttacksKeepsItsSpacingAndDefends() {
		using (GameRun game = new GameRun()) {
			game.Start("BattleLobby");
			Host.RunFrames(21 * 60);
			AIBrainCapScript fighter = GameHandler.Instance.GetCreature(0).GetComponent<AIBrainCapScript>();
			FighterAI ai = (FighterAI)fighter.GetAI();
			Transform player = PlayerAt(24);
			ai.SetState(FighterAI.State.ATTACK, fighter);
			bool attacked = false;
			for (int i = 0; i < 600 && !attacked; i++) {
				Host.RunFrame();
				attacked = ai.state == FighterAI.State.ATTACK && AnyAbilityInUse(fighter);
			}
			Assert.True(attacked);

			for (int i = 0; i < 300 && fighter.usingAbility != -1; i++) {
				Host.RunFrame();
			}
			fighter.transform.position = new Vector3(27, 2.3f, 0);
			player.position = new Vector3(32, 2.3f, 0);
			ai.SetState(FighterAI.State.SPACING, fighter);
			float spacing = 0;
			for (int i = 0; i < 60 && ai.state == FighterAI.State.SPACING; i++) {
				Host.RunFrame();
				spacing = player.position.x - fighter.transform.position.x;
			}
			Assert.True(spacing > 7);

			for (int i = 0; i < 300 && (fighter.usingAbility != -1 || fighter.motion.GetVelocity() != Vector2.zero); i++) {
				Host.RunFrame();
			}
			ai.SetState(FighterAI.State.DEFENSIVE, fighter);
			player.position = fighter.transform.position + Vector3.right * 1.5f;
			bool defended = false;
			for (int i = 0; i < 300 && !defended; i++) {
				Host.RunFrame();
				defended = ai.state == FighterAI.State.DEFENSIVE && AnyAbilityInUse(fighter);
			}
			Assert.True(defended);
		}
	}

	[Fact]
	public void TheMiniBossAttacksThePlayerAndCallsMinions() {
		using (GameRun game = new GameRun()) {
			game.Start("Lvl0Fight");
			AIBrainCapScript boss = GameHandler.Instance.GetCreature(0).GetComponent<AIBrainCapScript>();
			Assert.Equal(AIBrainCapScript.AIType.MINIBOSS, boss.aiType);
			bool attacked = false;
			bool called = false;
			for (int i = 0; i < 3600 && !(attacked && called); i++) {
				Host.RunFrame();
				attacked |= boss.GetAbility(1).isBeingUsed || boss.GetAbility(0).isBeingUsed;
				called |= boss.GetAbility(2).isBeingUsed;
			}
			Assert.True(attacked);
			Assert.True(called);
			Assert.Equal(GameHandler.Instance.GetPlayer(0).transform, boss.target);
			Host.RunFrames(30);
			AIBrainCapScript minion = GameHandler.Instance.GetCreature(1).GetComponent<AIBrainCapScript>();
			Assert.Equal(boss.dynamic.GetFaction(), minion.dynamic.GetFaction());
			Assert.IsType<GroundBaddieAI>(minion.GetAI());
		}
	}

	[Fact]
	public void TheFinalBossSetToDieUsesItsDeathAbility() {
		using (GameRun game = new GameRun()) {
			game.Start("Lvl6Fight0");
			AIBrainCapScript boss = GameHandler.Instance.GetCreature(0).GetComponent<AIBrainCapScript>();
			Assert.Equal(AIBrainCapScript.AIType.FINALBOSS, boss.aiType);
			GameHandler.Instance.GetPlayer(0).transform.position = boss.transform.position + Vector3.left * 8;
			Host.RunFrames(60);
			((FinalBossAI)boss.GetAI()).SetState(FinalBossAI.State.DIE, boss);
			Host.RunFrames(120);
			Assert.Equal(8, boss.dynamic.GetLives());
		}
	}

	[Fact]
	public void ACreatureFarFromEveryCameraSleepsAndWakesWithANewAI() {
		using (GameRun game = new GameRun()) {
			game.Start("Lvl0Stage0");
			AIBrainCapScript baddie = GameHandler.Instance.GetCreature(1).GetComponent<AIBrainCapScript>();
			AI before = baddie.GetAI();
			CameraController.Instance.deactivateAIAtDist = 5;
			Host.RunFrames(30);
			Assert.False(baddie.gameObject.activeSelf);
			CameraController.Instance.deactivateAIAtDist = 40;
			Host.RunFrames(30);
			Assert.True(baddie.gameObject.activeSelf);
			Assert.IsType<GroundBaddieAI>(baddie.GetAI());
			Assert.NotSame(before, baddie.GetAI());
		}
	}
}
