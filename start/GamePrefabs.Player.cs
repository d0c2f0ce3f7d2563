/*
 * Builds the player prefab, the six default body-part prefabs and one material per player palette,
 * and registers the parts and materials as resources under "Parts/..." paths. Creature<T> builds a
 * creature GameObject: a box collider, DynamicObject, a control component chosen by `human`,
 * MotionScript, the creature script T, and a child "animHolder/anim" object with a bone tree. Anim
 * and AnimClip give each named animation a blank clip whose length comes from a flat curve. Spot
 * turns each bone into a part spot. BuildPlayer reads the palette names from the GameHandler on
 * gameHandler and writes the finished player back to it, so the handler must exist first.
 */
using System;
using UnityEngine;

// The player creature, the default body parts and the part palettes.
public static partial class GamePrefabs {

	/// <summary>
	/// Set by BuildPlayer, which also hands the same object to GameHandler.playerPrefab.
	/// </summary>
	public static GameObject player;

	// The animations that the motion and ability scripts play, with their lengths; the looping ones last until another plays.
	static string[] loopingAnims = new string[] {"idle", "run", "sprint", "fall", "fallForward", "fallBack", "fly", "weakIdle", "wallSlide", "wallSit", "twirl", "stunStand", "shield", "flail", "crawl", "roll"};
	/// <summary>
	/// Creature gives each looping name a 1-second clip and each of these names a 0.4-second clip.
	/// </summary>
	static string[] onceAnims = new string[] {"jump", "jumpForward", "jumpBack", "jumpAirForward", "getHit", "activate", "crawlStart", "ultimate", "punch", "punch2", "shoot", "dash", "preRoll", "brakeRoll"};

	/// <summary>
	/// A bone is only a named child object; the part spots in Creature point at these children.
	/// </summary>
	static GameObject Bone(string name, GameObject parent) {
		return Prefab(name, parent);
	}

	/// <summary>
	/// The clip's only curve holds the local z position at 0 from time 0 to `length`, so the clip's
	/// length is `length`, e.g. 0.4 for a once animation.
	/// </summary>
	static AnimationClip AnimClip(float length) {
		AnimationClip clip = new AnimationClip();
		clip.SetCurve("", typeof(Transform), "localPosition.z", AnimationCurve.Linear(0f, 0f, length, 0f));
		return clip;
	}

	static AnimationScript.Anim Anim(string name, bool loop, float length) {
		AnimationScript.Anim a = new AnimationScript.Anim();
		a.name = name;
		a.loop = loop;
		a.clip = AnimClip(length);
		a.clip.name = name;
		// Looping animations have no end action; the others go back to the motion-based animation
		// when they end.
		a.actionAtEnd = loop ? AnimationScript.ActionAtEnd.none : AnimationScript.ActionAtEnd.returnToMotionBasedAnim;
		return a;
	}

	// A creature: collider, DynamicObject, a control script, MotionScript, CreatureScript with its nine part spots on the bones of "animHolder/anim".
	public static GameObject Creature(string name, bool human) {
		// Same as Creature<T> with T = CreatureScript.
		return Creature<CreatureScript>(name, human);
	}

	/// <summary>
	/// T lets a caller build the same creature around a subclass of CreatureScript; the component
	/// is added after MotionScript and gets an empty ability list.
	/// </summary>
	public static GameObject Creature<T>(string name, bool human) where T : CreatureScript {
		GameObject go = Host.NewPrefab(name);
		go.layer = LayerMask.NameToLayer("Creatures");
		// The collider is 0.8 wide, 1.6 tall and 1 deep.
		go.AddComponent<BoxCollider>().size = new Vector3(0.8f, 1.6f, 1f);
		DynamicObject dyn = go.AddComponent<DynamicObject>();
		dyn.human = human;
		dyn.fullLives = 3;
		dyn.lethalVelocity = 30;
		dyn.breakBlocksVelocity = 25;
		dyn.destroyEffect = Effect("creatureDestroy");
		dyn.damageMat = blankMat;
		// Empty arrays, not null, so code that loops over these fields finds nothing instead of
		// throwing.
		dyn.isBeingHitBy = new GameObject[0];
		// A human creature is steered by ControlScript; any other gets AIBrainCapScript.
		if (human)
			go.AddComponent<ControlScript>();
		else
			go.AddComponent<AIBrainCapScript>();
		MotionScript motion = go.AddComponent<MotionScript>();
		go.GetComponent<AnimationScript>().anims = new AnimationScript.Anim[0];
		motion.m = new Movement();
		motion.jumpCancelTime = 0.2f;
		motion.jumpCancelAmount = 5f;
		motion.velocityForBounce = 25f;
		motion.bouncyness = 0.4f;
		motion.velocityLimit = 40f;
		motion.faceDirection = Vector2.right;
		motion.jumpEffect = Effect("jumpEffect");
		motion.airJumpEffect = Effect("airJumpEffect");
		motion.landEffect = Effect("landEffect");
		motion.bounceEffect = Effect("bounceEffect");
		motion.sprintEffect = Effect("sprintEffect");
		motion.twirlingEffect = Effect("twirlingEffect");
		T creature = go.AddComponent<T>();
		creature.abilitySlots = new BaseAbility[0];

		// The Animation and AnimationScript sit on the "anim" child, not on the root, and the
		// bones hang below it.
		GameObject holder = Prefab("animHolder", go);
		GameObject anim = Prefab("anim", holder);
		anim.AddComponent<Animation>();
		AnimationScript animScript = anim.AddComponent<AnimationScript>();
		animScript.turnSpeed = 8f;
		animScript.tf = anim.transform;
		// Looping names come first, then once names: 16 + 14 = 30 entries in
		// AnimationScript.anims.
		System.Collections.Generic.List<AnimationScript.Anim> anims = new System.Collections.Generic.List<AnimationScript.Anim>();
		foreach (string a in loopingAnims) {
			anims.Add(Anim(a, true, 1f));
		}
		foreach (string a in onceAnims) {
			anims.Add(Anim(a, false, 0.4f));
		}
		animScript.anims = anims.ToArray();

		// Hip hangs under anim and chest under hip; the head, both arms and both shoulder spikes
		// hang from chest, and the legs from hip.
		GameObject hip = Bone("hip", anim);
		GameObject chest = Bone("chest", hip);
		// Nine spots: ARM, LEG and SHOULDER each appear twice, for the left and right bones.
		creature.partSpots = new PartSpot[] {
			Spot(BoneType.CHEST, chest),
			Spot(BoneType.HEAD, Bone("head", chest)),
			Spot(BoneType.HIP, hip),
			Spot(BoneType.ARM, Bone("armLeft", chest)),
			Spot(BoneType.ARM, Bone("armRight", chest)),
			Spot(BoneType.LEG, Bone("legLeft", hip)),
			Spot(BoneType.LEG, Bone("legRight", hip)),
			Spot(BoneType.SHOULDER, Bone("shoulderSpikeLeft", chest)),
			Spot(BoneType.SHOULDER, Bone("shoulderSpikeRight", chest))
		};
		return go;
	}

	static PartSpot Spot(BoneType type, GameObject bone) {
		PartSpot spot = new PartSpot();
		spot.type = type;
		spot.bone = bone;
		// Every spot drops its part except the chest spot.
		spot.drop = type != BoneType.CHEST;
		return spot;
	}

	// A body part: a BodyPartScript with one segment that carries its graphic.
	public static GameObject Part(string name, BoneType type, int index) {
		// The part root holds the BodyPartScript; its only segment is a graphic child named name +
		// "Segment", and that child is also the single entry in part.parts.
		GameObject go = Host.NewPrefab(name);
		BodyPartScript part = go.AddComponent<BodyPartScript>();
		part.type = type;
		part.index = index;
		GameObject segment = Graphic(name + "Segment");
		segment.transform.parent = go.transform;
		part.parts = new GameObject[] {segment};
		PartSegment(part, segment);
		return go;
	}

	/// <summary>
	/// Each palette name from GameHandler.playerMats becomes a Diffuse material with that name,
	/// registered as "Parts/PartPalets/&lt;name&gt;".
	/// </summary>
	static void BuildPlayer() {
		foreach (string palette in gameHandler.GetComponent<GameHandler>().playerMats) {
			Material mat = new Material(Shader.Find("Diffuse"));
			mat.name = palette;
			Host.RegisterResource("Parts/PartPalets/" + palette, mat);
		}
		// One default part per BoneType, with indices 0 to 5 in the order chest, head, hip, arm,
		// leg, shoulder; the single arm, leg and shoulder parts serve both sides.
		Host.RegisterResource("Parts/BodyParts/defaultChest", Part("defaultChest", BoneType.CHEST, 0));
		Host.RegisterResource("Parts/BodyParts/defaultHead", Part("defaultHead", BoneType.HEAD, 1));
		Host.RegisterResource("Parts/BodyParts/defaultHip", Part("defaultHip", BoneType.HIP, 2));
		Host.RegisterResource("Parts/BodyParts/defaultArm", Part("defaultArm", BoneType.ARM, 3));
		Host.RegisterResource("Parts/BodyParts/defaultLeg", Part("defaultLeg", BoneType.LEG, 4));
		Host.RegisterResource("Parts/BodyParts/defaultShld", Part("defaultShld", BoneType.SHOULDER, 5));

		player = Creature("Player", true);
		player.tag = "Player";
		// Only the player is set to respawn here; creatures built by Creature alone keep
		// DynamicObject's default.
		player.GetComponent<DynamicObject>().respawn = true;
		gameHandler.GetComponent<GameHandler>().playerPrefab = player;
	}
}
