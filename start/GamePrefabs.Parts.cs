/*
 * Creates body parts, the pick-ups that parts and bits turn into, and the player's inventory with
 * its graphic and indicators. The small helpers make materials, text meshes, children, part
 * segments with hurt boxes, and falling pick-ups on the WorldBodyParts layer. BuildPickUps must
 * run before any creature is armed, because ArmedCreature and BuildParts copy bit at that moment.
 * It also needs BuildLevel's holder for the breakable block's reward. BuildParts registers the
 * extra parts under Parts/BodyParts so that Resources.Load and the shop can find them. It then
 * adds the inventory to the player and lays out the inventory's part spots.
 */
using System;
using UnityEngine;

// Body parts as pick-ups, the parts beyond the defaults, bits, and the player's inventory with its graphic and indicators.
public static partial class GamePrefabs {

	public static GameObject worldPart;
	public static GameObject bit;

	static Material Mat(string name) {
		Material mat = new Material(Shader.Find("Diffuse"));
		mat.name = name;
		return mat;
	}

	static TextMesh Text(string name, GameObject parent) {
		return Prefab(name, parent).AddComponent<TextMesh>();
	}

	/// <summary>
	/// Returns the child, so creating and attaching it fits in one expression.
	/// </summary>
	static GameObject Child(GameObject go, GameObject parent) {
		go.transform.parent = parent.transform;
		return go;
	}

	// A segment of a part carries its hurt box, a collider under it.
	static void PartSegment(BodyPartScript part, GameObject segment) {
		segment.AddComponent<PartSegmentScript>();
		GameObject hurtBox = Prefab("hurtBox", segment);
		// The hurt box is a 0.5 by 0.5 box on the HurtBoxes layer under the segment.
		hurtBox.layer = LayerMask.NameToLayer("HurtBoxes");
		hurtBox.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 1f);
		// worldPart must be built by BuildPickUps before any segment is made, or the part gets
		// null.
		part.worldPartPrefab = worldPart;
	}

	static PickUpScript PickUp<T>(GameObject go, float size) where T : PickUpScript {
		go.layer = LayerMask.NameToLayer("WorldBodyParts");
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		// The trigger is a square of the given size: 0.8 for parts, 0.3 for bits, 0.6 for colour
		// capsules.
		box.size = new Vector3(size, size, 1f);
		PickUpScript pickUp = go.AddComponent<T>();
		pickUp.maxFallingSpeed = -20f;
		pickUp.gravity = 40f;
		pickUp.groundFriction = 20f;
		pickUp.airFriction = 2f;
		pickUp.velocityForBounce = 6f;
		pickUp.bouncyness = 0.4f;
		// Pick-ups fall with gravity 40 down to a speed of -20, and none can be picked up in the
		// first 0.5 s.
		pickUp.canPickUpAfter = 0.5f;
		pickUp.floatyPickUpAcc = 60f;
		pickUp.floatyPickUpMaxSpeed = 20f;
		return pickUp;
	}

	// Before the parts: the pick-ups that parts and bits become, and the layers a pick-up trigger meets.
	static void BuildPickUps() {
		int pickUps = LayerMask.NameToLayer("WorldBodyParts");
		int picker = LayerMask.NameToLayer("PickUpTrigger");
		for (int i = 0; i < 32; i++) {
			// PickUpTrigger touches only WorldBodyParts. WorldBodyParts touches only itself and
			// PickUpTrigger. For i equal to pickUps, both calls pass false, so those pairs keep
			// colliding.
			Physics.IgnoreLayerCollision(picker, i, i != pickUps);
			Physics.IgnoreLayerCollision(pickUps, i, i != pickUps && i != picker);
		}

		worldPart = Host.NewPrefab("WorldBodyPart");
		PickUpScript part = PickUp<WorldBodyPartScript>(worldPart, 0.8f);
		// A part first flies straight up at 14 and drops at 8.
		part.appearVelocity = new Vector2(0f, 14f);
		part.dropVelocity = new Vector2(0f, 8f);
		part.minBlastOffSpeed = 6f;
		part.maxBlastOffSpeed = 10f;
		part.appearEffect = Effect("partAppear");

		bit = Graphic("bit");
		PickUpScript bitPickUp = PickUp<PickUpScript>(bit, 0.3f);
		bitPickUp.minBlastOffSpeed = 2f;
		// Bits blast off at 2 to 5, slower than parts at 6 to 10.
		bitPickUp.maxBlastOffSpeed = 5f;
		//the breakable block drops a bit
		BlockDataScript.Reward reward = new BlockDataScript.Reward();
		reward.obj = bit;
		reward.occurence = 1f;
		reward.amount = 1;
		// Index 3 is breakable in BuildLevel's order. Each break drops one bit, since occurence is
		// 1.
		blockDataHolder.GetComponent<BlockDataHolderScript>().blockData[3].rewards = new BlockDataScript.Reward[] {reward};
	}

	static GameObject Indicator<T>(string name) where T : IndicatorScript {
		GameObject go = Host.NewPrefab(name);
		IndicatorScript ind = go.AddComponent<T>();
		ind.text = Text("text", go);
		ind.textShadow = Text("textShadow", go);
		ind.textYellow = Text("textYellow", go);
		ind.textYellowShadow = Text("textYellowShadow", go);
		return go;
	}

	static GameObject InventoryGraphic() {
		GameObject go = Host.NewPrefab("InventoryGraphic");
		// The inventory graphic sits 1 closer to the camera on z.
		go.transform.localPosition = new Vector3(0f, 0f, -1f);
		InventoryGraphicScript g = go.AddComponent<InventoryGraphicScript>();
		g.wheel = Child(Graphic("wheel"), go);
		g.abilityBackdrop = Child(Graphic("abilityBackdrop"), go);
		g.buildBackdrop = Child(Graphic("buildBackdrop"), go);
		g.selectPart = Child(Graphic("selectPart"), go);
		g.descriptionBackdrop2 = Child(Graphic("descriptionBackdrop2"), go);
		string[] actions = {"attach", "abilities", "breakIntoBits", "stats", "return"};
		for (int i = 0; i < actions.Length; i++) {
			g.inventoryActions[i] = Child(Graphic(actions[i]), go);
			// The five actions are stacked 0.4 apart from y 1 down to -0.6, so inventoryActions
			// needs at least five entries.
			g.inventoryActions[i].transform.localPosition = new Vector3(-2f, 1f - i * 0.4f, 0f);
		}
		g.arrow = Child(Graphic("arrow"), go).transform;
		g.abilityGrid = Prefab("abilityGrid", go).transform;
		g.abilityGrid.localPosition = new Vector3(1.6f, 1f, 0f);
		g.partName = Text("partName", go);
		g.partDescription = Text("partDescription", go);
		g.partDescription2 = Text("partDescription2", go);
		g.actionMat = Mat("action");
		g.actionSelectedMat = Mat("actionSelected");
		g.actionUnactiveMat = Mat("actionUnactive");
		return go;
	}

	// A part with an ability that a part gives the creature wearing it.
	static GameObject AbilityPart(string name, BoneType type, int index, BaseAbility ability) {
		GameObject go = Part(name, type, index);
		ability.ability3DGraphic = Graphic(name + "Emblem");
		// This replaces the icon that Special gave the ability, because the part's name is used
		// for both the emblem and the icon.
		ability.specialAbilityIcon = Blank(name + "Icon", 16, 16);
		go.GetComponent<BodyPartScript>().ability = ability;
		// Registered under Parts/BodyParts so that Resources.Load finds it, for example for the
		// shop's pool.
		Host.RegisterResource("Parts/BodyParts/" + name, go);
		return go;
	}

	// After the player: the other parts, and the player's inventory, bits and part spots in the inventory.
	static void BuildParts() {
		Host.RegisterResource("Parts/PartPalets/enemyPurple", Mat("enemyPurple"));
		Host.RegisterResource("Parts/BodyParts/hornHead", Part("hornHead", BoneType.HEAD, 6));
		Host.RegisterResource("Parts/BodyParts/plateChest", Part("plateChest", BoneType.CHEST, 7));
		Host.RegisterResource("Parts/BodyParts/spikeShld", Part("spikeShld", BoneType.SHOULDER, 8));
		// Built without Ability, so only the button is set here and usageAI and dirButton stay as
		// the component has them.
		StatAbilityScript boost = Host.NewPrefab("boost").AddComponent<StatAbilityScript>();
		boost.specialAbility = true;
		boost.button = Button.specialAbility;
		boost.addDamage = 2;
		boost.description = "Hits harder: +2 damage.";
		AbilityPart("boostArm", BoneType.ARM, 9, boost);
		Host.RegisterResource("Parts/BodyParts/skirtHip", Part("skirtHip", BoneType.HIP, 10));
		Host.RegisterResource("Parts/BodyParts/springLeg", Part("springLeg", BoneType.LEG, 11));

		GameObject inv = Host.NewPrefab("Inventory");
		inv.layer = LayerMask.NameToLayer("PickUpTrigger");
		BoxCollider box = inv.AddComponent<BoxCollider>();
		box.isTrigger = true;
		// On the PickUpTrigger layer, this 3 by 2 trigger meets only world pick-ups.
		box.size = new Vector3(3f, 2f, 1f);
		InventoryAbilityScript inventory = inv.AddComponent<InventoryAbilityScript>();
		inventory.button = Button.openInventory;
		inventory.dirButton = "any";
		inventory.camPos = new Vector3(0f, 0.3f, -6f);
		inventory.distanceGUI = -1f;
		inventory.radius = 1.8f;
		inventory.inventoryGraphicPrefab = InventoryGraphic();
		GameObject partNum = Host.NewPrefab("PartNumIndicator");
		PartNumIndicatorScript num = partNum.AddComponent<PartNumIndicatorScript>();
		num.text = Text("text", partNum);
		num.textYellow = Text("textYellow", partNum);
		num.textShadow = Text("textShadow", partNum);
		inventory.partNumPrefab = partNum;
		inventory.fullIndicatorPrefab = Indicator<IndicatorScript>("FullIndicator");
		// The number of slots comes from the component's own abilityPlaces array.
		for (int i = 0; i < inventory.abilityPlaces.Length; i++) {
			inventory.abilityPlaces[i] = Blank("abilityPlace" + i, 16, 16);
		}
		inventory.swapArrowPrefab = Graphic("swapArrow");

		CreatureScript creature = player.GetComponent<CreatureScript>();
		ArrayUtilities.AddToAbilityArray(inventory, ref creature.abilitySlots);
		creature.bit = bit;
		player.GetComponent<DynamicObject>().bitsIndicatorPrefab = Indicator<BitsIndicatorScript>("BitsIndicator");

		// Where each part spot shows around the creature in the inventory: angle and distance
		float[] angles = {90f, 90f, 270f, 0f, 180f, 300f, 240f, 55f, 125f};
		float[] distances = {0f, 1.2f, 0.5f, 1.2f, 1.2f, 1.3f, 1.3f, 1.3f, 1.3f};
		// All spots share one GUI graphic and the same three textures.
		GameObject spotGUI = Graphic("partSpotGUI");
		Texture2D tex = Blank("partSpot", 16, 16);
		Texture2D selectedTex = Blank("partSpotSelected", 16, 16);
		Texture2D notAvailableTex = Blank("partSpotNotAvailable", 16, 16);
		// The loop runs over the player's spots but reads nine-entry arrays, so the player must
		// have at most nine spots.
		for (int i = 0; i < creature.partSpots.Length; i++) {
			creature.partSpots[i].GUIObject = spotGUI;
			creature.partSpots[i].tex = tex;
			creature.partSpots[i].selectedTex = selectedTex;
			creature.partSpots[i].notAvailableTex = notAvailableTex;
			creature.partSpots[i].angle = angles[i];
			creature.partSpots[i].distance = distances[i];
		}
	}
}
