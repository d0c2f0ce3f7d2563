using System;
using UnityEngine;

// The adventure's prefabs: the level-complete screen and its reward, the text boxes that dialogs are shown in, the intro's story teller, the colour capsule.
public static partial class GamePrefabs {

	public static GameObject levelComplete;
	public static GameObject levelReward;
	public static GameObject textBox;
	public static GameObject introTeller;
	public static GameObject colorCapsule;
	public static GameObject talker;
	public static GameObject tutorialTalker;
	public static GameObject shopKeeper;
	public static GameObject closedRoom;
	/// <summary>
	/// One colour per boss door, for levels 0 to 5.
	/// </summary>
	public static Color32[] bossDoorColors = new Color32[6];

	// A sign: a text mesh under its root, as the shop's signs are read.
	static GameObject Sign(string name, int texts) {
		GameObject go = Host.NewPrefab(name);
		// With texts 0 only the root is made. BuySign adds its own TextMesh to it.
		for (int i = 0; i < texts; i++) {
			Text("text" + i, go);
		}
		return go;
	}

	// A creature that talks to a player who comes near and presses attack.
	static T Speaker<T>(string name, out GameObject creature) where T : SpeakAbilityScript {
		T speak = Ability<T>(name + "Speak", Button.none, "any", 0f);
		speak.alwaysUpdate = true;
		// textBox must already exist. BuildAdventure builds it before the first Speaker.
		speak.textBoxPrefab = textBox;
		speak.talkRange = 3f;
		speak.camPos = new Vector3(0f, 1f, -6f);
		creature = Creature(name, false);
		// The vision sphere's radius of 4 reaches past the talk range of 3.
		AIBrainCapScript brain = ArmedCreature(creature, 4f, speak);
		brain.aiType = AIBrainCapScript.AIType.STAND_STILL;
		brain.talkSound = Clip.SELECT;
		creature.GetComponent<DynamicObject>().indestructible = true;
		return speak;
	}

	static T TextBox<T>(string name) where T : TextBoxScript {
		GameObject go = Host.NewPrefab(name);
		T box = go.AddComponent<T>();
		box.text = Text("text", go);
		box.textShadow = Text("textShadow", go);
		box.dialogData = go.AddComponent<DialogDataScript>();
		box.dialogData.textSpeed = 0.03f;
		return box;
	}

	// The level-complete screen: the level's name and text, the reward part turning, and the sign to go on.
	static GameObject LevelComplete(string name) {
		GameObject go = Host.NewPrefab(name);
		LevelCompleteGUIScript complete = go.AddComponent<LevelCompleteGUIScript>();
		complete.partName = Text("partName", go);
		complete.partNameShadow = Text("partNameShadow", go);
		complete.levelName = Text("levelName", go);
		complete.levelNameShadow = Text("levelNameShadow", go);
		complete.levelComplete = Text("levelComplete", go);
		complete.levelCompleteShadow = Text("levelCompleteShadow", go);
		complete.partRotator = Prefab("partRotator", go).transform;
		complete.emblemHolder = Prefab("emblemHolder", go).transform;
		complete.OK = Prefab("OK", go);
		complete.OK.AddComponent<TextMesh>().text = "attack or jump: continue";
		return go;
	}

	static void BuildAdventure() {
		// Registered under the same path the other parts load from, so it can be loaded by name.
		levelReward = Part("drillArm", BoneType.ARM, 12);
		Host.RegisterResource("Parts/BodyParts/drillArm", levelReward);

		levelComplete = LevelComplete("LevelComplete");

		textBox = TextBox<TextBoxScript>("TextBox").gameObject;
		introTeller = TextBox<IntroStoryTellerScript>("IntroStoryTeller").gameObject;

		Speaker<SpeakAbilityScript>("Talker", out talker);
		Speaker<SpeakAbilityScript>("TutorialTalker", out tutorialTalker).instaTalk = true;
		ShopAbilityScript shop = Speaker<ShopAbilityScript>("ShopKeeper", out shopKeeper);
		shop.introDialog = 1;
		shop.notEnoughBitsDialog = 2;
		shop.inventoryFullDialog = 3;
		shop.soldOutDialog = 4;
		shop.thanksOutroDialog = 5;
		shop.outroDialog = 6;
		shop.partsMat = blankMat;
		shop.selectItemCamPos = new Vector3(0f, 1f, -5f);
		shop.infoSignPrefab = Sign("InfoSign", 1);
		shop.partDecriptionPrefab = Sign("PartDescription", 2);
		shop.choiceSignPrefab = Sign("ChoiceSign", 1);
		shop.buySignPrefab = Sign("BuySign", 0);
		shop.buySignPrefab.AddComponent<TextMesh>().text = "Buy?";
		string[] forSale = {"hornHead", "plateChest", "spikeShld", "skirtHip", "springLeg", "boostArm", "speedHead", "bomberHip"};
		// Sixteen items cycle through the eight names, item i taking forSale[i % 8] at price 20 +
		// 10i. hornHead is item 0 at 20 and again item 8 at 100; bomberHip is last at 170. Every
		// name must already be registered under Parts/BodyParts when this runs.
		shop.shopItemPool = new ShopAbilityScript.ShopItem[16];
		for (int i = 0; i < shop.shopItemPool.Length; i++) {
			shop.shopItemPool[i] = new ShopAbilityScript.ShopItem();
			shop.shopItemPool[i].itemPrefab = (GameObject)Resources.Load("Parts/BodyParts/" + forSale[i % forSale.Length]);
			shop.shopItemPool[i].price = 20 + 10 * i;
		}
		for (int i = 0; i < shop.shopItemSpots.Length; i++) {
			// Spot i sits at x = 4 + 2i on row 8: 4, 6, 8 and so on.
			shop.shopItemSpots[i] = new Vector3(4f + 2f * i, 8f, 0f);
		}

		//the room that closes: blocks that close it with their activate animation, the checkpoint the room leaves, the trigger
		BlockDataScript close = Block("closeBlock", new Color32(90, 90, 90, 255));
		close.solid = true;
		close.unbreakable = true;
		// Only the piece under the close block's graphic plays "activate", a 0.3 s clip.
		Child(Graphic("closeBlockPiece"), close.prefab).AddComponent<Animation>().AddClip(AnimClip(0.3f), "activate");
		BlockDataScript checkPoint = Block("checkPoint", new Color32(0, 0, 201, 255));
		checkPoint.unbreakable = true;
		checkPoint.canSeeThrough = true;
		checkPoint.canShootThrough = true;
		AddBlocks(close, checkPoint);

		closedRoom = Host.NewPrefab("ClosedRoomTrigger");
		BoxCollider roomBox = closedRoom.AddComponent<BoxCollider>();
		roomBox.isTrigger = true;
		roomBox.size = new Vector3(2f, 4f, 1f);
		ClosedRoomTriggerScript room = closedRoom.AddComponent<ClosedRoomTriggerScript>();
		// The room finds its close blocks by this colour, so it must equal the close block's own.
		room.closeBlockColor = close.color;
		// Two walls one block wide and 13 tall, rising from y 2 at x 18 and x 36. The spawns (24,
		// 32) and the checkpoint (26) lie between them; the teleblock (12) lies outside.
		room.closeBlocksFrom1 = new Vector2(18f, 2f);
		room.closeBlocksSize1 = new Vector2(1f, 13f);
		room.closeBlocksFrom2 = new Vector2(36f, 2f);
		room.closeBlocksSize2 = new Vector2(1f, 13f);
		room.spawnLocations = new Vector2[] {new Vector2(24f, 6f), new Vector2(32f, 6f)};
		// Both spawns use the first family.
		room.creatureFamilies = new FamilyScript[] {families[0], families[0]};
		room.checkPointPos = new Vector2(26f, 2f);
		room.teleblockPos = new Vector2(12f, 2f);
		room.spawnEffect = Effect("roomSpawn");

		//the hub's boss doors: door i enters the fight of level i once the level is beaten or its boss met; level 6's fights are Lvl6Fight0 and Lvl6Fight1 only
		for (int i = 0; i < bossDoorColors.Length; i++) {
			// Blue runs from 100 to 105, one distinct colour per door. The byte cast holds while
			// there are at most 156 doors.
			bossDoorColors[i] = new Color32(0, 50, (byte)(100 + i), 255);
			DoorBlockDataScript bossDoor = Door("bossDoor" + i, bossDoorColors[i]);
			bossDoor.boss = true;
			bossDoor.level = i;
		}

		//a colour capsule is a pick-up block: its prefab's name is the key that saves it as collected
		colorCapsule = Graphic("Color0");
		// The cast holds because PickUp added a T, here ColorCapsuleScript.
		ColorCapsuleScript capsule = (ColorCapsuleScript)PickUp<ColorCapsuleScript>(colorCapsule, 0.6f);
		capsule.colorCollectedPrefab = Indicator<IndicatorScript>("ColorCollected");
		BlockDataScript capsuleBlock = Block("capsule", new Color32(255, 200, 200, 255));
		capsuleBlock.isPickUp = true;
		// This replaces the graphic that Block made with the capsule itself.
		capsuleBlock.prefab = colorCapsule;
		AddBlocks(capsuleBlock);
	}
}
