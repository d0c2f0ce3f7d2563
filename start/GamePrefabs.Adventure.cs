using System;
using UnityEngine;

// The adventure's prefabs: the level-complete screen and its reward, the text boxes that dialogs are shown in, the intro's story teller, the colour capsule.
public static partial class GamePrefabs {

	public static GameObject levelComplete;
	public static GameObject levelReward;
	public static GameObject textBox;
	public static GameObject introTeller;
	public static GameObject colorCapsule;

	static T TextBox<T>(string name) where T : TextBoxScript {
		GameObject go = Host.NewPrefab(name);
		T box = go.AddComponent<T>();
		box.text = Text("text", go);
		box.textShadow = Text("textShadow", go);
		box.dialogData = go.AddComponent<DialogDataScript>();
		box.dialogData.textSpeed = 0.03f;
		return box;
	}

	static void BuildAdventure() {
		levelReward = Part("drillArm", BoneType.ARM, 12);
		Host.RegisterResource("Parts/BodyParts/drillArm", levelReward);

		levelComplete = Host.NewPrefab("LevelComplete");
		LevelCompleteGUIScript complete = levelComplete.AddComponent<LevelCompleteGUIScript>();
		complete.partName = Text("partName", levelComplete);
		complete.partNameShadow = Text("partNameShadow", levelComplete);
		complete.levelName = Text("levelName", levelComplete);
		complete.levelNameShadow = Text("levelNameShadow", levelComplete);
		complete.levelComplete = Text("levelComplete", levelComplete);
		complete.levelCompleteShadow = Text("levelCompleteShadow", levelComplete);
		complete.partRotator = Prefab("partRotator", levelComplete).transform;
		complete.emblemHolder = Prefab("emblemHolder", levelComplete).transform;
		complete.OK = Prefab("OK", levelComplete);
		complete.OK.AddComponent<TextMesh>().text = "attack or jump: continue";

		textBox = TextBox<TextBoxScript>("TextBox").gameObject;
		introTeller = TextBox<IntroStoryTellerScript>("IntroStoryTeller").gameObject;

		//a colour capsule is a pick-up block: its prefab's name is the key that saves it as collected
		colorCapsule = Graphic("Color0");
		ColorCapsuleScript capsule = (ColorCapsuleScript)PickUp<ColorCapsuleScript>(colorCapsule, 0.6f);
		capsule.colorCollectedPrefab = Indicator<IndicatorScript>("ColorCollected");
		BlockDataScript capsuleBlock = Block("capsule", new Color32(255, 200, 200, 255));
		capsuleBlock.isPickUp = true;
		capsuleBlock.prefab = colorCapsule;
		AddBlocks(capsuleBlock);
	}
}
