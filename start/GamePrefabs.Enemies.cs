using System;
using UnityEngine;

// The computer's creatures: the families that the level image places (ground and air baddies, roamers), the fighter, the bosses of the fight scenes.
public static partial class GamePrefabs {

	public static GameObject groundBaddie;
	public static GameObject airBaddie;
	public static GameObject roamer;
	public static GameObject fighter;
	public static GameObject miniBoss;
	public static GameObject finalBoss;
	public static FamilyScript[] families;
	static GameObject spawnEffect;

	public static Color32 groundBaddieColor = new Color32(0, 128, 0, 255);
	public static Color32 airBaddieColor = new Color32(0, 0, 255, 255);
	public static Color32 roamerColor = new Color32(0, 128, 128, 255);
	public static Color32 bossColor = new Color32(128, 0, 0, 255);

	// The default part of each BoneType.
	static string[] defaultParts = new string[] {"defaultHead", "defaultChest", "defaultShld", "defaultArm", "defaultHip", "defaultLeg"};

	// A creature of the computer: its brain type, a vision sphere, the default parts, its abilities and the animations they play.
	static GameObject Enemy(string name, AIBrainCapScript.AIType type, Type creatureType, string[] animNames, params BaseAbility[] abilities) {
		GameObject go = Creature(name, false, creatureType);
		AIBrainCapScript brain = go.GetComponent<AIBrainCapScript>();
		brain.aiType = type;
		brain.updateAIInterval = 0.1f;
		brain.waitTimeMin = 0.2f;
		brain.waitTimeMax = 0.8f;
		brain.situationalChance = 0.1f;

		GameObject eye = Prefab("Vision", go);
		eye.layer = LayerMask.NameToLayer("Vision");
		SphereCollider sphere = eye.AddComponent<SphereCollider>();
		sphere.isTrigger = true;
		sphere.radius = 10f;
		brain.vision = eye.AddComponent<VisionScript>();
		brain.vision.instinctRange = 16f;
		brain.vision.creaturesInRange = new GameObject[0];
		brain.vision.creaturesInSight = new bool[0];

		CreatureScript creature = go.GetComponent<CreatureScript>();
		foreach (PartSpot spot in creature.partSpots) {
			spot.part = (GameObject)Resources.Load("Parts/BodyParts/" + defaultParts[(int)spot.type]);
		}
		creature.palette = blankMat;
		creature.abilitySlots = abilities;
		AnimationScript anim = go.transform.Find("animHolder/anim").GetComponent<AnimationScript>();
		AnimationScript.Anim[] anims = new AnimationScript.Anim[anim.anims.Length + animNames.Length];
		anim.anims.CopyTo(anims, 0);
		for (int i = 0; i < animNames.Length; i++) {
			anims[anim.anims.Length + i] = Anim(animNames[i], animNames[i] == "roll", 0.4f);
		}
		anim.anims = anims;
		return go;
	}

	static GameObject HitBox(string name, float duration) {
		GameObject go = Host.NewPrefab(name);
		go.layer = LayerMask.NameToLayer("HitBoxes");
		go.AddComponent<BoxCollider>().isTrigger = true;
		HitBoxScript hit = go.AddComponent<HitBoxScript>();
		hit.damage = 6f;
		hit.duration = duration;
		hit.hitAngle = 30f;
		hit.hitPower = 8f;
		hit.hitScalingPower = 0.1f;
		hit.hitLagDuration = 0.05f;
		hit.doesNotHitBlocks = true;
		return go;
	}

	static BaseAbility.AIUsage Usage(BaseAbility.AIUsage.Use use, float reach) {
		BaseAbility.AIUsage usage = new BaseAbility.AIUsage();
		usage.use = new BaseAbility.AIUsage.Use[] {use};
		usage.approxMax = reach;
		return usage;
	}

	// An attack of one hit box in front with a push forward; a special one aims at the target.
	static BaseAbility Attack(string name, bool special, float reach) {
		AtkStringAbilityScript atk = Host.NewPrefab(name).AddComponent<AtkStringAbilityScript>();
		atk.dirButton = special ? "any" : "";
		atk.specialAbility = special;
		atk.usageAI = Usage(BaseAbility.AIUsage.Use.ATTACK, reach);
		AtkStringAbilityScript.Atk hit = new AtkStringAbilityScript.Atk();
		hit.animName = "attack";
		hit.pushVelocity = new Vector2(special ? 6f : 8f, 0f);
		hit.doVelocityPushAfter = 0.05f;
		HitBoxCreationSettings box = new HitBoxCreationSettings();
		box.hitBox = HitBox(name + "Hit", 0.15f);
		box.offset = new Vector2(0.8f, 0f);
		box.createHitBoxAfter = 0.1f;
		hit.hitBoxes = new HitBoxCreationSettings[] {box};
		atk.atkString = new AtkStringAbilityScript.Atk[] {hit};
		if (special) {
			atk.button = Button.specialAbility;
			atk.aim = Aim.four;
			atk.usageAI.aimForTarget = true;
		}
		return atk;
	}

	// The block key's shield, for the fighter to defend with.
	static BaseAbility Shield() {
		GameObject go = Host.NewPrefab("enemyShield");
		ShieldAbilityScript shield = go.AddComponent<ShieldAbilityScript>();
		shield.button = Button.block;
		shield.dirButton = "any";
		shield.usageAI = Usage(BaseAbility.AIUsage.Use.DEFENCE, 100f);
		shield.reflectTime = 0.2f;
		shield.shieldMat = blankMat;
		shield.shieldGraphic = Host.NewPrefab("shieldGraphic");
		shield.shieldGraphic.AddComponent<Animation>().AddClip(new AnimationClip(), "start");
		Prefab("shieldBubble", shield.shieldGraphic).AddComponent<MeshRenderer>().material = blankMat;
		shield.shieldBreakEffect = Effect("shieldBreak");
		shield.shieldBreakZapEffect = Effect("shieldZap");
		shield.shieldBarHolder = Prefab("shieldBarHolder", go);
		shield.shieldBar = Prefab("shieldBar", shield.shieldBarHolder);
		return shield;
	}

	// The attack key with up: calls two of a creature to fight beside the caller.
	static BaseAbility Summon(GameObject minion) {
		SpecialAtkAbilityScript summon = Host.NewPrefab("summon").AddComponent<SpecialAtkAbilityScript>();
		summon.dirButton = "up";
		summon.usageAI = Usage(BaseAbility.AIUsage.Use.ATTACK, 12f);
		SpecialAtkAbilityScript.Move move = new SpecialAtkAbilityScript.Move();
		move.animName = "attack";
		move.duration = 0.6f;
		CreatureSpawnerScript spawner = Host.NewPrefab("minionSpawner").AddComponent<CreatureSpawnerScript>();
		spawner.creature = minion;
		move.hitBoxes = new HitBoxCreationSettings[2];
		for (int i = 0; i < 2; i++) {
			move.hitBoxes[i] = new HitBoxCreationSettings();
			move.hitBoxes[i].hitBox = spawner.gameObject;
			move.hitBoxes[i].offset = new Vector2(i * 4 - 2, 1f);
			move.hitBoxes[i].createHitBoxAfter = 0.2f;
		}
		summon.moves = new SpecialAtkAbilityScript.Move[] {move};
		return summon;
	}

	static BaseAbility MiniBossRoll() {
		MiniBossRollAbilityScript roll = Host.NewPrefab("miniBossRoll").AddComponent<MiniBossRollAbilityScript>();
		roll.button = Button.thrust;
		roll.dirButton = "any";
		roll.usageAI = Usage(BaseAbility.AIUsage.Use.ATTACK, 30f);
		roll.usageAI.useDecisional = false;
		roll.speed = 20f;
		roll.brakeSpeed = 5f;
		roll.rollHitBox = HitBox("rollHit", 0.5f);
		return roll;
	}

	static BaseAbility FinalBossCrawl() {
		FinalBossCrawlAbilityScript crawl = Host.NewPrefab("finalBossCrawl").AddComponent<FinalBossCrawlAbilityScript>();
		crawl.button = Button.thrust;
		crawl.dirButton = "any";
		crawl.usageAI = Usage(BaseAbility.AIUsage.Use.DEFENCE, 0f);
		crawl.usageAI.useDecisional = false;
		return crawl;
	}

	static BaseAbility FinalBossGetHit(string name, bool die) {
		FinalBossGetHitAbility getHit = Host.NewPrefab(name).AddComponent<FinalBossGetHitAbility>();
		getHit.button = Button.block;
		getHit.dirButton = die ? "down" : "up";
		getHit.usageAI = Usage(BaseAbility.AIUsage.Use.DEFENCE, 0f);
		getHit.usageAI.useDecisional = false;
		getHit.animName = "activate";
		getHit.blink1Mat = blankMat;
		getHit.blink2Mat = blankMat;
		getHit.explodeEffect = Effect(name + "Explode");
		getHit.sound = Clip.BOOMWABWAB;
		getHit.die = die;
		return getHit;
	}

	static FamilyScript Family(string name, GameObject member, Color32 color) {
		FamilyScript family = Host.NewPrefab(name).AddComponent<FamilyScript>();
		family.prefab = member;
		family.color = color;
		family.defaultPalette = blankMat;
		member.GetComponent<CreatureScript>().randomEnemy = true;
		family.partPool = new FamilyScript.PartPoolEntry[defaultParts.Length];
		for (int i = 0; i < defaultParts.Length; i++) {
			family.partPool[i] = new FamilyScript.PartPoolEntry();
			family.partPool[i].part = (GameObject)Resources.Load("Parts/BodyParts/" + defaultParts[i]);
		}
		return family;
	}

	static void BuildEnemies() {
		string[] attackAnim = new string[] {"attack"};
		groundBaddie = Enemy("GroundBaddie", AIBrainCapScript.AIType.GROUND_BADDIE, null, attackAnim, Attack("baddiePunch", false, 2f));
		groundBaddie.GetComponent<MotionScript>().m.maxMoveSpeed = 4f;

		airBaddie = Enemy("AirBaddie", AIBrainCapScript.AIType.AIR_BADDIE, null, attackAnim, Attack("baddieDive", true, 8f));
		airBaddie.GetComponent<MotionScript>().m.canFly = true;
		airBaddie.GetComponent<MotionScript>().m.maxAirMoveSpeed = 6f;

		roamer = Enemy("Roamer", AIBrainCapScript.AIType.ROAMING, null, attackAnim, Attack("roamerPunch", false, 2f));

		fighter = Enemy("Fighter", AIBrainCapScript.AIType.FIGHTER, null, attackAnim, Attack("fighterPunch", false, 2f), Attack("fighterDash", true, 6f), Shield());
		fighter.GetComponent<AIBrainCapScript>().specialAbilityChance = 0.3f;
		fighter.GetComponent<DynamicObject>().respawn = true;

		miniBoss = Enemy("MiniBoss", AIBrainCapScript.AIType.MINIBOSS, null, new string[] {"attack", "preRoll", "roll", "brakeRoll"}, MiniBossRoll(), Attack("miniBossPunch", false, 2.5f), Summon(groundBaddie));
		miniBoss.GetComponent<DynamicObject>().fullLives = 6;

		finalBoss = Enemy("FinalBoss", AIBrainCapScript.AIType.FINALBOSS, typeof(FinalBossCreatureScript), attackAnim, Attack("finalBossPunch", false, 2.5f), Attack("finalBossSwipe", false, 4f), Attack("finalBossLunge", true, 20f), Attack("finalBossLeap", true, 10f), FinalBossGetHit("finalBossDie", true), FinalBossCrawl(), FinalBossGetHit("finalBossRestore", false));
		finalBoss.GetComponent<DynamicObject>().fullLives = 9;
		finalBoss.GetComponent<AIBrainCapScript>().updateAIInterval = 0f;
		FinalBossCreatureScript boss = finalBoss.GetComponent<FinalBossCreatureScript>();
		boss.partBreakEffect = Effect("bossPartBreak");
		boss.shockEffect = Effect("bossShock");
		boss.cyberBoneMat = blankMat;
		boss.restoredMat = blankMat;
		boss.throbbingWeakSpotMat = blankMat;
		boss.potentialWeakSpots = new int[] {0, 1, 2};
		foreach (PartSpot spot in boss.partSpots) {
			spot.GUIObject = spot.part;
		}

		spawnEffect = Effect("spawnEffect");
		families = new FamilyScript[] {Family("GroundBaddies", groundBaddie, groundBaddieColor), Family("AirBaddies", airBaddie, airBaddieColor), Family("Roamers", roamer, roamerColor)};
	}

	// The creatures of a level scene: the families in the hubs and stages, a boss in the fight scenes, endless fighters in the battle lobby.
	public static void PlaceCreatures(LevelScript lvl) {
		string name = Application.loadedLevelName;
		if (name.StartsWith("Hub") || name.Contains("Stage")) {
			lvl.familyData = families;
		}
		else if (name.StartsWith("Lvl")) {
			LevelScript.LevelCreaturesSettings boss = new LevelScript.LevelCreaturesSettings();
			boss.prefab = name.StartsWith("Lvl6") ? finalBoss : miniBoss;
			boss.faction = Faction.ENEMIES;
			boss.color = bossColor;
			lvl.specialCreatures = new LevelScript.LevelCreaturesSettings[] {boss};
		}
		else if (name == "BattleLobby") {
			EndlessBattleSpawnerScript spawner = new GameObject("EndlessBattleSpawner").AddComponent<EndlessBattleSpawnerScript>();
			spawner.transform.position = new Vector3(30, 3, 0);
			spawner.faction = Faction.ENEMIES;
			spawner.creaturePrefabs = new GameObject[] {fighter};
			spawner.spawnEffect = spawnEffect;
		}
	}
}
