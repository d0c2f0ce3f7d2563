/*
 * Assembles the enemy prefabs in code. Enemy gives each a creature with an armed brain, shared AI
 * timing and a blank palette, while Attack and Summon build its abilities. Family wraps the three
 * random kinds with their colours and a pool of the six default parts. BuildEnemies relies on
 * miniBoss and finalBoss already existing, because it edits both. PlaceCreatures later reads the
 * loaded scene's name and hands stages the families, Lvl scenes a boss and the battle lobby an
 * endless spawner of fighters.
 */
using System;
using UnityEngine;

// The computer's creatures: the families that the level image places (ground and air baddies, roamers), the fighter, the bosses of the fight scenes.
public static partial class GamePrefabs {

	public static GameObject groundBaddie;
	public static GameObject airBaddie;
	public static GameObject roamer;
	public static GameObject fighter;
	public static GameObject lobbyFighter;
	public static FamilyScript[] families;
	/// <summary>
	/// Stays private and is only given to the battle lobby spawner.
	/// </summary>
	static GameObject spawnEffect;

	/// <summary>
	/// Each colour is handed to its family, or to the boss settings in PlaceCreatures.
	/// </summary>
	public static Color32 groundBaddieColor = new Color32(0, 128, 0, 255);
	public static Color32 airBaddieColor = new Color32(0, 0, 160, 255);
	public static Color32 roamerColor = new Color32(0, 128, 128, 255);
	public static Color32 bossColor = new Color32(128, 0, 0, 255);

	// The default part of each BoneType.
	static string[] defaultParts = new string[] {"defaultHead", "defaultChest", "defaultShld", "defaultArm", "defaultHip", "defaultLeg"};

	// A creature of the computer: its brain type, its sight, the default parts and its abilities.
	static GameObject Enemy(string name, AIBrainCapScript.AIType type, params BaseAbility[] abilities) {
		GameObject go = Creature(name, false);
		// The brain comes back from ArmedCreature, so its AI fields are tuned after the abilities
		// are attached.
		AIBrainCapScript brain = ArmedCreature(go, 10f, abilities);
		brain.aiType = type;
		// Every enemy gets the same timing (0.1 update interval, 0.2 to 0.8 wait, 0.1 situational
		// chance, instinct range 16); only the name, aiType and abilities differ here, and callers
		// adjust the rest afterwards.
		brain.updateAIInterval = 0.1f;
		brain.waitTimeMin = 0.2f;
		brain.waitTimeMax = 0.8f;
		brain.situationalChance = 0.1f;
		brain.vision.instinctRange = 16f;
		go.GetComponent<CreatureScript>().palette = blankMat;
		return go;
	}

	// An attack of one hit box in front with a push forward; a special one aims at the target.
	static BaseAbility Attack(string name, bool special, float reach) {
		// Every attack uses the same hit box numbers; only the name differs.
		HitBoxScript hit = HitBox<HitBoxScript>(name + "Hit", 0.5f, 6f, 30f, 8f, 0.1f, 0.15f);
		// Enemy hit boxes are flagged not to hit blocks.
		hit.doesNotHitBlocks = true;
		AtkStringAbilityScript atk = AttackString(name, Atk("punch", hit, new Vector2(0.8f, 0f), 0.1f, 0f));
		// Special attacks accept any direction input, and plain ones an empty direction string.
		atk.dirButton = special ? "any" : "";
		// The reach goes to usageAI.approxMax: 2 for punches and 6 for the fighter's dash.
		atk.usageAI.approxMax = reach;
		// The first hit pushes 8 forward for plain attacks and 6 for special ones, with
		// doVelocityPushAfter 0.05.
		atk.atkString[0].pushVelocity = new Vector2(special ? 6f : 8f, 0f);
		atk.atkString[0].doVelocityPushAfter = 0.05f;
		if (special) {
			// A special attack moves to the special ability button and aims in four directions at
			// the target.
			atk.specialAbility = true;
			atk.button = Button.specialAbility;
			atk.aim = Aim.four;
			atk.usageAI.aimForTarget = true;
		}
		return atk;
	}

	// The attack key with up: calls two of a creature to fight beside the caller.
	static BaseAbility Summon(GameObject minion) {
		SpecialAtkAbilityScript summon = Ability<SpecialAtkAbilityScript>("summon", Button.attack, "up", 12f);
		SpecialAtkAbilityScript.Move move = new SpecialAtkAbilityScript.Move();
		move.animName = "punch";
		move.duration = 0.6f;
		// One spawner prefab serves both spawn points, at (-2, 1) and (2, 1).
		CreatureSpawnerScript spawner = Host.NewPrefab("minionSpawner").AddComponent<CreatureSpawnerScript>();
		spawner.creature = minion;
		move.hitBoxes = new HitBoxCreationSettings[] {HitBoxAt(spawner, new Vector2(-2f, 1f), 0.2f), HitBoxAt(spawner, new Vector2(2f, 1f), 0.2f)};
		summon.moves = new SpecialAtkAbilityScript.Move[] {move};
		return summon;
	}

	static FamilyScript Family(string name, GameObject member, Color32 color) {
		// Turns a built enemy into a family template with a colour and the blank default palette.
		FamilyScript family = Host.NewPrefab(name).AddComponent<FamilyScript>();
		family.prefab = member;
		family.color = color;
		family.defaultPalette = blankMat;
		// The member becomes a random enemy and its spots lose their part references; parts come
		// instead from the pool, one entry per defaultParts name.
		member.GetComponent<CreatureScript>().randomEnemy = true;
		foreach (PartSpot spot in member.GetComponent<CreatureScript>().partSpots) {
			spot.part = null;
		}
		family.partPool = new FamilyScript.PartPoolEntry[defaultParts.Length];
		for (int i = 0; i < defaultParts.Length; i++) {
			family.partPool[i] = new FamilyScript.PartPoolEntry();
			// The parts load from Resources in the order of the defaultParts list; Resources.Load
			// returns null for a missing path, which leaves that entry without a part.
			family.partPool[i].part = (GameObject)Resources.Load("Parts/BodyParts/" + defaultParts[i]);
		}
		return family;
	}

	static void BuildEnemies() {
		groundBaddie = Enemy("GroundBaddie", AIBrainCapScript.AIType.GROUND_BADDIE, Attack("baddiePunch", false, 2f));
		// Ground baddies move at a maximum speed of 4.
		groundBaddie.GetComponent<MotionScript>().m.maxMoveSpeed = 4f;

		ProjectileScript baddieBall = Projectile("baddieBall", 5f, 10f);
		// The homing shot turns toward targets within 10 at rotate speed 4, and the AI aims it and
		// may shoot downward.
		baddieBall.homing = true;
		baddieBall.targetingRange = 10f;
		baddieBall.rotateSpeed = 4f;
		SpecialAtkAbilityScript baddieShot = SpecialAtk<SpecialAtkAbilityScript>("baddieShot", 10f, "shoot", baddieBall, new Vector2(0.6f, 0f));
		baddieShot.usageAI.aimForTarget = true;
		baddieShot.canShootDown = true;
		airBaddie = Enemy("AirBaddie", AIBrainCapScript.AIType.AIR_BADDIE, baddieShot);
		// Air baddies fly, with a maximum air speed of 6.
		airBaddie.GetComponent<MotionScript>().m.canFly = true;
		airBaddie.GetComponent<MotionScript>().m.maxAirMoveSpeed = 6f;

		roamer = Enemy("Roamer", AIBrainCapScript.AIType.ROAMING, Attack("roamerPunch", false, 2f));

		fighter = Enemy("Fighter", AIBrainCapScript.AIType.FIGHTER, Attack("fighterPunch", false, 2f), Attack("fighterDash", true, 6f), Shield());
		// The fighter has a punch, a special dash and a shield, and uses special abilities with
		// chance 0.3.
		fighter.GetComponent<AIBrainCapScript>().specialAbilityChance = 0.3f;
		fighter.GetComponent<DynamicObject>().respawn = true;
		// The lobby fighter is built the same way, but respawn is not set on it.
		lobbyFighter = Enemy("LobbyFighter", AIBrainCapScript.AIType.FIGHTER, Attack("fighterPunch", false, 2f), Attack("fighterDash", true, 6f), Shield());
		lobbyFighter.GetComponent<AIBrainCapScript>().specialAbilityChance = 0.3f;

		// The minion is a ground baddie built once here; the mini boss gets Summon appended to its
		// ability slots, and the bosses get 6 and 9 lives.
		ArrayUtilities.AddToAbilityArray(Summon(Enemy("Minion", AIBrainCapScript.AIType.GROUND_BADDIE, Attack("minionPunch", false, 2f))), ref miniBoss.GetComponent<CreatureScript>().abilitySlots);
		miniBoss.GetComponent<DynamicObject>().fullLives = 6;
		finalBoss.GetComponent<DynamicObject>().fullLives = 9;

		spawnEffect = Effect("spawnEffect");
		// Only ground baddies, air baddies and roamers become families.
		families = new FamilyScript[] {Family("GroundBaddies", groundBaddie, groundBaddieColor), Family("AirBaddies", airBaddie, airBaddieColor), Family("Roamers", roamer, roamerColor)};
	}

	// The creatures of a level scene: the families in the stages, a boss in the fight scenes, endless fighters in the battle lobby.
	public static void PlaceCreatures(LevelScript lvl) {
		// The checks run in order, so a name containing Stage is treated as a stage even when it
		// starts with Lvl; other names get nothing.
		string name = Application.loadedLevelName;
		if (name.Contains("Stage")) {
			lvl.familyData = families;
		}
		else if (name.StartsWith("Lvl")) {
			LevelScript.LevelCreaturesSettings boss = new LevelScript.LevelCreaturesSettings();
			// Lvl6 scenes get the final boss, and every other Lvl scene gets the mini boss.
			boss.prefab = name.StartsWith("Lvl6") ? finalBoss : miniBoss;
			boss.faction = Faction.ENEMIES;
			boss.color = bossColor;
			lvl.specialCreatures = new LevelScript.LevelCreaturesSettings[] {boss};
		}
		else if (name == "BattleLobby") {
			EndlessBattleSpawnerScript spawner = new GameObject("EndlessBattleSpawner").AddComponent<EndlessBattleSpawnerScript>();
			// The lobby spawner sits at (30, 3) and spawns lobby fighters as enemies with the
			// spawn effect.
			spawner.transform.position = new Vector3(30, 3, 0);
			spawner.faction = Faction.ENEMIES;
			spawner.creaturePrefabs = new GameObject[] {lobbyFighter};
			spawner.spawnEffect = spawnEffect;
		}
	}
}
