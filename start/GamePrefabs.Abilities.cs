/*
 * Builds the special abilities, the body parts that carry them, and the mini boss and final boss.
 * Special wraps Ability with the special button, a blank icon and horizontal aim, and SpecialAtk
 * adds one 0.3 s move that creates a single hit box 0.1 s in. BuildAbilities runs at the end of
 * BuildCombat, so hitEffect and dummyEnemy already exist when it starts. It also needs
 * BuildLevel's blankMat and blockDataHolder, because AddBlocks grows that holder. Each ability is
 * built before the part or creature that takes it, and the blocks are added before bombPlace uses
 * them.
 */
using System;
using UnityEngine;

// The special abilities, the parts that carry them, and the two bosses with theirs.
public static partial class GamePrefabs {

	/// <summary>
	/// Each of these is null until BuildAbilities sets it.
	/// </summary>
	public static DashAbilityScript dash;
	public static SpecialAtkAbilityScript blaster;
	public static SpecialAtkAbilityScript gun;
	public static SpecialAtkAbilityScript poisonJab;
	public static SpecialAtkAbilityScript wallSpray;
	public static BlockPlaceAbilityScript bombPlace;
	public static StatAbilityScript speedStat;
	public static GameObject miniBoss;
	public static GameObject finalBoss;

	// A special ability: used with the special ability button from the SA slot that the move direction chooses.
	public static T Special<T>(string name, float range) where T : BaseAbility {
		// The range is stored as the AI's approxMax, and "any" means any move direction.
		T ability = Ability<T>(name, Button.specialAbility, "any", range);
		ability.specialAbility = true;
		// AbilityPart later replaces this icon with one named after the part, so an ability worn
		// on a part ends up with that icon.
		ability.specialAbilityIcon = Blank(name + "Icon", 16, 16);
		ability.aim = Aim.hori;
		return ability;
	}

	// A special attack of one move that creates its hit box (a hit box, projectile, gun shot or block) after a moment.
	public static T SpecialAtk<T>(string name, float range, string animName, Component hitBox, Vector2 offset) where T : SpecialAtkAbilityScript {
		T ability = Special<T>(name, range);
		SpecialAtkAbilityScript.Move move = new SpecialAtkAbilityScript.Move();
		move.animName = animName;
		move.duration = 0.3f;
		// The hit box is created at the given offset 0.1 s into the 0.3 s move.
		move.hitBoxes = new HitBoxCreationSettings[] {HitBoxAt(hitBox, offset, 0.1f)};
		ability.moves = new SpecialAtkAbilityScript.Move[] {move};
		return ability;
	}

	static ProjectileScript Projectile(string name, float damage, float speed) {
		// The fixed hit values are radius 0.3, hit angle 80, power 8, scaling 0.15, and a life of
		// 1.5 s.
		ProjectileScript projectile = HitBox<ProjectileScript>(name, 0.3f, damage, 80f, 8f, 0.15f, 1.5f);
		projectile.startSpeed = speed;
		// Maximum speed is 1.5 times the start speed and acceleration equals the start speed. For
		// energyBall at 14, that gives a maximum of 21 and an acceleration of 14.
		projectile.maxSpeed = speed * 1.5f;
		projectile.acc = speed;
		projectile.destroyOnBlockHit = true;
		// The shooter gets no hit lag when its projectile lands.
		projectile.ownerRecievesHitLag = false;
		return projectile;
	}

	static HitBoxScript Explosion(string name, float radius, float damage) {
		// Only radius and damage vary. The rest is fixed: angle 0, power 14, scaling 0.3, a life
		// of 0.15 s, an outward hit direction, and a medium shake instead of HitBox's small one.
		HitBoxScript explosion = HitBox<HitBoxScript>(name, radius, damage, 0f, 14f, 0.3f, 0.15f);
		explosion.hitDirType = BaseHit.HitDirType.OUTWARD;
		explosion.ownerRecievesHitLag = false;
		explosion.cameraShake = CameraShakes.MEDIUM;
		return explosion;
	}

	static FinalBossGetHitAbility BossGetHit(string name, Button button, bool die) {
		FinalBossGetHitAbility getHit = Ability<FinalBossGetHitAbility>(name, button, "any", 0f);
		// This writes the first entry of the use array, so the AIUsage that Ability creates must
		// already hold at least one entry.
		getHit.usageAI.use[0] = BaseAbility.AIUsage.Use.DEFENCE;
		getHit.animName = "getHit";
		getHit.blink1Mat = blankMat;
		getHit.blink2Mat = blankMat;
		getHit.explodeEffect = Effect("bossPartExplode");
		getHit.sound = Clip.EXPLODE;
		// The die flag separates the two versions built below: bossDie on thrust sets it to true
		// and bossGetHit on block sets it to false.
		getHit.die = die;
		return getHit;
	}

	static void BuildAbilities() {
		dash = Special<DashAbilityScript>("dash", 6f);
		dash.preAnimName = "";
		dash.animName = "dash";
		dash.postAnimName = "";
		dash.startUpDuration = 0.05f;
		dash.dashDuration = 0.25f;
		dash.endDuration = 0.1f;
		// The distance of 6 matches the AI range given to Special.
		dash.distance = 6f;
		dash.followThrough = 0.3f;
		dash.turnFaceDirection = true;
		dash.startEffect = Effect("dashStart");
		// An empty array rather than null, so the dash has no interval effects.
		dash.intervalEffects = new DashAbilityScript.IntervalEffect[0];
		// The dash hit box has radius 0.6 and damage 6, lasts 0.2 s, and is created 0.05 s in, 0.5
		// ahead.
		dash.hitBoxes = new HitBoxCreationSettings[] {HitBoxAt(HitBox<HitBoxScript>("dashHitBox", 0.6f, 6f, 70f, 10f, 0.3f, 0.2f), new Vector2(0.5f, 0f), 0.05f)};

		ProjectileScript energyBall = Projectile("energyBall", 6f, 14f);
		// The ball homes on targets within 5 and turns at a rotate speed of 4.
		energyBall.homing = true;
		energyBall.targetingRange = 5f;
		energyBall.rotateSpeed = 4f;
		blaster = SpecialAtk<SpecialAtkAbilityScript>("blaster", 10f, "shoot", energyBall, new Vector2(0.6f, 0f));

		// A gun shot is not a sphere from HitBox, so its hit values and hitEffect are set by hand
		// here. Its range of 12 equals the AI range.
		GunShotScript shot = Host.NewPrefab("gunShot").AddComponent<GunShotScript>();
		shot.range = 12f;
		shot.damage = 4f;
		shot.hitAngle = 80f;
		shot.hitPower = 6f;
		shot.hitScalingPower = 0.15f;
		shot.hitLagDuration = 0.04f;
		shot.ownerRecievesHitLag = false;
		shot.hitEffect = hitEffect;
		gun = SpecialAtk<SpecialAtkAbilityScript>("gun", 12f, "shoot", shot, Vector2.zero);

		// The disease has no button and an empty AI use list, and it runs through alwaysUpdate. It
		// deals 2 damage per 0.5 s tick for 3 s.
		DiseaseAbilityScript disease = Ability<DiseaseAbilityScript>("greenDisease", Button.none, "any", 0f);
		disease.alwaysUpdate = true;
		disease.usageAI.use = new BaseAbility.AIUsage.Use[0];
		disease.diseaseType = DiseaseAbilityScript.DiseaseType.GREEN;
		disease.damage = 2;
		disease.tick = 0.5f;
		disease.duration = 3f;
		disease.effect = Effect("diseaseTick");
		HitBoxScript sting = HitBox<HitBoxScript>("stingHitBox", 0.5f, 3f, 70f, 5f, 0.1f, 0.15f);
		// The sting hands over the disease prefab's GameObject, so each creature it hits gets that
		// disease.
		sting.diseaseToGive = disease.gameObject;
		poisonJab = SpecialAtk<SpecialAtkAbilityScript>("poisonJab", 2f, "punch", sting, new Vector2(0.8f, 0.1f));

		BlockDataScript bomb = Block("bombBlock", new Color32(255, 128, 0, 255));
		bomb.solid = true;
		bomb.toughness = 1;
		// The bomb block carries an explosion prefab with radius 1.2 and damage 10.
		bomb.explosionHitbox = Explosion("bombExplosion", 1.2f, 10f).gameObject;
		BlockDataScript wall = Block("wallBlock", new Color32(128, 64, 0, 255));
		wall.solid = true;
		wall.toughness = 2;
		// The blocks are appended after the existing ones, so earlier indexes such as blockData[3]
		// still point to the same blocks.
		AddBlocks(bomb, wall);

		// HitBoxAt keeps only the component's GameObject, so this move places the bomb block's
		// prefab 1.2 ahead instead of a hit box.
		bombPlace = SpecialAtk<BlockPlaceAbilityScript>("bombPlace", 3f, "activate", bomb, new Vector2(1.2f, 0f));
		bombPlace.activateBlock = true;
		bombPlace.handlePlacedBlocks = BlockPlaceAbilityScript.HandlePlacedBlocks.LEAVE;
		HitBoxBlocksPlaceScript wallHit = HitBox<HitBoxBlocksPlaceScript>("wallHitBox", 0.6f, 2f, 70f, 6f, 0.1f, 0.1f);
		// When this hit box hits, it places wall blocks with toughness 2 and keeps them for 6 s.
		wallHit.blockData = wall;
		wallHit.keepBlocksFor = 6f;
		wallHit.ownerRecievesHitLag = false;
		wallSpray = SpecialAtk<SpecialAtkAbilityScript>("wallSpray", 3f, "activate", wallHit, new Vector2(1.6f, 0.5f));

		// A passive ability with no button that adds 3 ground speed and 1 air jump.
		speedStat = Ability<StatAbilityScript>("speedStat", Button.none, "any", 0f);
		speedStat.addGroundSpeed = 3f;
		speedStat.addAirJumps = 1;

		// Spots 1 to 7 follow ArmedCreature's default order: head, hip, arm, arm, leg, leg,
		// shoulder. Spot 0 (chest) and spot 8 (second shoulder) keep their default parts.
		CreatureScript enemy = dummyEnemy.GetComponent<CreatureScript>();
		enemy.partSpots[1].part = AbilityPart("speedHead", BoneType.HEAD, 13, speedStat);
		enemy.partSpots[2].part = AbilityPart("bomberHip", BoneType.HIP, 14, bombPlace);
		enemy.partSpots[3].part = AbilityPart("blasterArm", BoneType.ARM, 15, blaster);
		enemy.partSpots[4].part = AbilityPart("gunArm", BoneType.ARM, 16, gun);
		enemy.partSpots[5].part = AbilityPart("dashLeg", BoneType.LEG, 17, dash);
		enemy.partSpots[6].part = AbilityPart("stingLeg", BoneType.LEG, 18, poisonJab);
		enemy.partSpots[7].part = AbilityPart("wallShoulder", BoneType.SHOULDER, 19, wallSpray);

		// The AI range of 30 matches the roll speed.
		MiniBossRollAbilityScript roll = Special<MiniBossRollAbilityScript>("roll", 30f);
		roll.speed = 30f;
		roll.brakeSpeed = 5f;
		roll.preAnimName = "preRoll";
		roll.animName = "roll";
		roll.brakeAnimName = "brakeRoll";
		HitBoxScript rollHit = HitBox<HitBoxScript>("rollHitBox", 1f, 10f, 50f, 14f, 0.3f, 0.5f);
		HitBoxScript bossPunch = HitBox<HitBoxScript>("bossPunchHitBox", 0.9f, 9f, 60f, 12f, 0.3f, 0.12f);
		HitBoxScript slamHit = Explosion("slamHitBox", 1.5f, 12f);
		HitBoxScript kickHit = HitBox<HitBoxScript>("kickHitBox", 1.2f, 10f, 60f, 14f, 0.3f, 0.15f);
		// The chained assignment stops all four boss hit boxes from hitting blocks.
		rollHit.doesNotHitBlocks = bossPunch.doesNotHitBlocks = slamHit.doesNotHitBlocks = kickHit.doesNotHitBlocks = true;
		roll.rollHitBox = rollHit.gameObject;
		miniBoss = Creature("miniBoss", false);
		miniBoss.GetComponent<CreatureScript>().bitsAmount = 20;
		// This string holds a single punch with radius 0.9 and damage 9, created 1.2 ahead at 0.1
		// s.
		AtkStringAbilityScript bossPunches = AttackString("bossPunches", Atk("punch", bossPunch, new Vector2(1.2f, 0f), 0.1f, 0f));
		bossPunches.dirButton = "";
		// The mini boss's slots are roll, then the punches.
		ArmedCreature(miniBoss, 20f, roll, bossPunches).aiType = AIBrainCapScript.AIType.MINIBOSS;

		FinalBossCrawlAbilityScript crawl = Special<FinalBossCrawlAbilityScript>("crawl", 40f);
		crawl.usageAI.aimForTarget = true;
		FinalBossUltimateAbilityScript ultimate = Special<FinalBossUltimateAbilityScript>("ultimate", 40f);
		ultimate.missile = Projectile("missile", 8f, 10f).gameObject;
		ultimate.giantMissile = Projectile("giantMissile", 15f, 8f).gameObject;
		// Projectile gave the missile a SphereCollider, so GetComponent finds it. Here its radius
		// grows from 0.3 to 1.
		ultimate.giantMissile.GetComponent<SphereCollider>().radius = 1f;
		AtkStringAbilityScript slam = AttackString("bossSlam", Atk("punch", slamHit, new Vector2(1.5f, 0f), 0.15f, 0f));
		slam.dirButton = "";
		AtkStringAbilityScript kick = AttackString("bossKick", Atk("punch2", kickHit, new Vector2(2f, 0f), 0.15f, 0f));
		kick.dirButton = "front";
		// This overrides the AI range of 2 that AttackString set.
		kick.usageAI.approxMax = 4f;
		finalBoss = Creature<FinalBossCreatureScript>("finalBoss", false);
		// There are seven slots in this order: slam, kick, bossBlaster, ultimate, bossDie, crawl
		// and bossGetHit.
		ArmedCreature(finalBoss, 20f, slam, kick, SpecialAtk<SpecialAtkAbilityScript>("bossBlaster", 20f, "shoot", Projectile("bossBall", 8f, 12f), new Vector2(1.5f, 1f)), ultimate, BossGetHit("bossDie", Button.thrust, true), crawl, BossGetHit("bossGetHit", Button.block, false)).aiType = AIBrainCapScript.AIType.FINALBOSS;
		FinalBossCreatureScript boss = finalBoss.GetComponent<FinalBossCreatureScript>();
		boss.partBreakEffect = Effect("partBreak");
		boss.shockEffect = Effect("shock");
		boss.cyberBoneMat = blankMat;
		boss.restoredMat = blankMat;
		boss.throbbingWeakSpotMat = blankMat;
		// Spots 0, 1 and 2 can become weak spots.
		boss.potentialWeakSpots = new int[] {0, 1, 2};
		for (int i = 0; i < boss.partSpots.Length; i++) {
			// Each spot's GUI object is a part named "cyberBone" plus its index, with the spot's
			// own bone type.
			boss.partSpots[i].GUIObject = Part("cyberBone" + i, boss.partSpots[i].type, 0);
		}
		boss.bitsAmount = 20;
		finalBoss.GetComponent<DynamicObject>().stunnable = false;
		// This line must come after ArmedCreature, which sets the interval to 0.3. With 0, the
		// final boss's AI updates without a wait.
		finalBoss.GetComponent<AIBrainCapScript>().updateAIInterval = 0f;
		// The prefab that Creature builds must contain this path, otherwise Find returns null and
		// this line throws.
		finalBoss.transform.Find("animHolder/anim/hip/legLeft").gameObject.AddComponent<FootStepScript>();
		finalBoss.AddComponent<ShakeSometimesScript>();
		finalBoss.AddComponent<EffectSpawnerScript>().Effect = Effect("bossSpark");
	}
}
