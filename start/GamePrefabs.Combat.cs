/*
 * Builds the fighting prefabs and gives them to the player and a plain enemy. HitBox, HitBoxAt,
 * Atk, Ability, AttackString and Shield are the building blocks that BuildAbilities and the
 * adventure reuse. BuildCombat first makes hitEffect, because HitBox copies it into every hit box.
 * Next it gives the player its attack string, shield and interact slots, then builds dummyEnemy
 * and the level's creature list. It calls BuildAbilities last, because that method arms
 * dummyEnemy's part spots.
 */
using System;
using UnityEngine;

// Fighting: hit boxes and hurt boxes, the attack string, shield and interact abilities, bits and a plain enemy in the level.
public static partial class GamePrefabs {

	/// <summary>
	/// HitBox copies this value when it runs, so hit boxes made before BuildCombat sets it keep
	/// null.
	/// </summary>
	public static GameObject hitEffect;
	public static GameObject dummyEnemy;
	/// <summary>
	/// One entry, which places dummyEnemy as an enemy.
	/// </summary>
	public static LevelScript.LevelCreaturesSettings[] levelCreatures;

	// A hit box: a trigger sphere on the "HitBoxes" layer that lasts duration seconds (a ProjectileScript or another HitBoxScript).
	public static T HitBox<T>(string name, float radius, float damage, float hitAngle, float hitPower, float hitScalingPower, float duration) where T : HitBoxScript {
		GameObject go = Host.NewPrefab(name);
		go.layer = LayerMask.NameToLayer("HitBoxes");
		SphereCollider sphere = go.AddComponent<SphereCollider>();
		sphere.isTrigger = true;
		sphere.radius = radius;
		T hit = go.AddComponent<T>();
		hit.damage = damage;
		hit.hitAngle = hitAngle;
		hit.hitPower = hitPower;
		hit.hitScalingPower = hitScalingPower;
		hit.duration = duration;
		// The default hit lag is 0.06 s; the gun shot sets its own 0.04 s.
		hit.hitLagDuration = 0.06f;
		hit.hitEffect = hitEffect;
		hit.cameraShake = CameraShakes.SMALL;
		return hit;
	}

	/// <summary>
	/// This takes any Component and keeps only its GameObject, so a block or a gun shot can be
	/// passed as well as a hit box.
	/// </summary>
	public static HitBoxCreationSettings HitBoxAt(Component hitBox, Vector2 offset, float after) {
		HitBoxCreationSettings settings = new HitBoxCreationSettings();
		settings.hitBox = hitBox.gameObject;
		settings.offset = offset;
		settings.createHitBoxAfter = after;
		return settings;
	}

	public static AtkStringAbilityScript.Atk Atk(string animName, Component hitBox, Vector2 offset, float after, float continueFrom) {
		AtkStringAbilityScript.Atk atk = new AtkStringAbilityScript.Atk();
		atk.animName = animName;
		atk.hitBoxes = new HitBoxCreationSettings[] {HitBoxAt(hitBox, offset, after)};
		// The first punch of the player's string passes 0.2 and the last passes 0.
		atk.stringCanContinueFrom = continueFrom;
		return atk;
	}

	// An ability prefab with its button and the range at which the AI uses it.
	public static T Ability<T>(string name, Button button, string dirButton, float range) where T : BaseAbility {
		T ability = Host.NewPrefab(name).AddComponent<T>();
		ability.button = button;
		ability.dirButton = dirButton;
		// A fresh AIUsage replaces any usage the component already had, and its approxMax is the
		// range.
		ability.usageAI = new BaseAbility.AIUsage();
		ability.usageAI.approxMax = range;
		return ability;
	}

	// An attack string: each new press of attack while the last attack may continue plays the next attack of the string.
	public static AtkStringAbilityScript AttackString(string name, params AtkStringAbilityScript.Atk[] atks) {
		// Attack strings use the attack button, any direction, and an AI range of 2.
		AtkStringAbilityScript ability = Ability<AtkStringAbilityScript>(name, Button.attack, "any", 2f);
		ability.atkString = atks;
		return ability;
	}

	// The shield: block held raises a bubble that takes the hits while its life lasts.
	public static ShieldAbilityScript Shield() {
		ShieldAbilityScript shield = Ability<ShieldAbilityScript>("shield", Button.block, "any", 3f);
		// This writes the first AI use entry, just as BossGetHit does.
		shield.usageAI.use[0] = BaseAbility.AIUsage.Use.DEFENCE;
		shield.reflectTime = 0.15f;
		shield.yOffset = 0.2f;
		shield.shieldMat = new Material(Shader.Find("Transparent/Diffuse"));
		shield.shieldMat.color = new Color(0.3f, 0.6f, 1f, 0.8f);
		shield.shieldGraphic = Host.NewPrefab("shieldGraphic");
		shield.shieldGraphic.AddComponent<Animation>().AddClip(AnimClip(0.2f), "start");
		Graphic("shieldBubble").transform.parent = shield.shieldGraphic.transform;
		shield.shieldBreakEffect = Effect("shieldBreak");
		shield.shieldBreakZapEffect = Effect("shieldZap");
		shield.shieldBarHolder = Prefab("shieldBarHolder", shield.gameObject);
		shield.shieldBar = Prefab("shieldBar", shield.shieldBarHolder);
		// The bar holder sits under the shield ability and starts hidden.
		shield.shieldBarHolder.SetActive(false);
		return shield;
	}

	// A computer creature with its abilities, the default parts, bits to drop and its sight.
	static AIBrainCapScript ArmedCreature(GameObject go, float sight, params BaseAbility[] abilities) {
		// The prefab must already have a CreatureScript and an AIBrainCapScript, and at least nine
		// part spots for the loop below.
		CreatureScript creature = go.GetComponent<CreatureScript>();
		creature.abilitySlots = abilities;
		creature.bit = bit;
		// One default part per spot in spot order: chest, head, hip, two arms, two legs, two
		// shoulders.
		string[] parts = new string[] {"defaultChest", "defaultHead", "defaultHip", "defaultArm", "defaultArm", "defaultLeg", "defaultLeg", "defaultShld", "defaultShld"};
		for (int i = 0; i < parts.Length; i++) {
			// Resources.Load returns null for a path that is not registered, so that spot's part
			// is left null.
			creature.partSpots[i].part = (GameObject)Resources.Load("Parts/BodyParts/" + parts[i]);
		}
		AIBrainCapScript brain = go.GetComponent<AIBrainCapScript>();
		// The AI updates every 0.3 s; the final boss overrides this with 0.
		brain.updateAIInterval = 0.3f;
		brain.vision = Prefab("vision", go).AddComponent<VisionScript>();
		brain.vision.gameObject.layer = LayerMask.NameToLayer("Vision");
		brain.vision.GetComponent<SphereCollider>().isTrigger = true;
		// The vision sphere's radius is the sight: 8 for dummyEnemy, 20 for the bosses, 4 for
		// speakers.
		brain.vision.GetComponent<SphereCollider>().radius = sight;
		// Empty arrays, not null, until the vision finds creatures.
		brain.vision.creaturesInRange = new GameObject[0];
		brain.vision.creaturesInSight = new bool[0];
		return brain;
	}

	static void BuildCombat() {
		hitEffect = Host.NewPrefab("hitSpark");
		AnimatedEffectScript spark = Graphic("hitSparkPiece").AddComponent<AnimatedEffectScript>();
		spark.transform.parent = hitEffect.transform;
		spark.destroyAfter = true;
		// The spark destroys itself after 0.2 s.
		spark.timer = 0.2f;

		HitBoxScript punch = HitBox<HitBoxScript>("punchHitBox", 0.5f, 5f, 70f, 8f, 0.3f, 0.1f);
		HitBoxScript hook = HitBox<HitBoxScript>("hookHitBox", 0.6f, 7f, 60f, 11f, 0.35f, 0.12f);
		// A two-hit string. The punch (damage 5) comes 0.7 ahead at 0.08 s with a continue value
		// of 0.2. The hook (damage 7) comes 0.8 ahead at 0.1 s.
		BaseAbility punches = AttackString("punches", Atk("punch", punch, new Vector2(0.7f, 0.1f), 0.08f, 0.2f), Atk("punch2", hook, new Vector2(0.8f, 0.1f), 0.1f, 0f));
		BaseAbility shield = Shield();
		// Interact uses the up button with no direction and waits 0.3 s between uses. The teleport
		// block also interacts on up.
		InteractAbilityScript interact = Ability<InteractAbilityScript>("interact", Button.up, "", 0f);
		interact.cooldown = 0.3f;
		CreatureScript creature = player.GetComponent<CreatureScript>();
		// The player must already have a first slot, which moves to the fourth place behind
		// punches, shield and interact.
		creature.abilitySlots = new BaseAbility[] {punches, shield, interact, creature.abilitySlots[0]};

		player.GetComponent<DynamicObject>().shieldEffect = Effect("shieldHit");

		dummyEnemy = Creature("dummyEnemy", false);
		// The dummy shares the player's punches and shield prefabs.
		ArmedCreature(dummyEnemy, 8f, punches, shield).aiType = AIBrainCapScript.AIType.STAND_STILL;

		levelCreatures = new LevelScript.LevelCreaturesSettings[] {new LevelScript.LevelCreaturesSettings()};
		levelCreatures[0].prefab = dummyEnemy;
		levelCreatures[0].faction = Faction.ENEMIES;
		levelCreatures[0].color = new Color32(160, 0, 0, 255);

		// This call comes last because BuildAbilities fills dummyEnemy's part spots and uses
		// hitEffect.
		BuildAbilities();
	}
}
