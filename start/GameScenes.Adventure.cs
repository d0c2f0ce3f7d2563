/*
 * Gives every adventure scene the level complete prefab, the reward and the reward material, then
 * adds scene objects chosen by the first name test that matches. Hub-2 and Hub-1 are checked
 * before the general Hub prefix, so only the other hubs get boss doors, a shop keeper and a
 * talker. The talkers are set to faction 1. Stages load one shared level image and the special
 * creatures, and fights load their own image.
 */
using System;
using UnityEngine;

// What the adventure's scenes add to a level scene: the intro's story teller, the hubs' boss doors, talker and shop, the stages' closed room and camera trigger, the fights' arena and the level complete.
public static partial class GameScenes {

	static void BuildLevelAdventure(LevelScript lvl, string name) {
		lvl.levelCompletePrefab = GamePrefabs.levelComplete;
		lvl.levelReward = GamePrefabs.levelReward;
		lvl.levelRewardMat = GamePrefabs.blankMat;
		if (name == "Hub-2") {
			UnityEngine.Object.Instantiate(GamePrefabs.introTeller);
		}
		else if (name.StartsWith("Hub-1")) {
			((GameObject)UnityEngine.Object.Instantiate(GamePrefabs.tutorialTalker, new Vector3(10f, 2.3f, 0f), Quaternion.identity)).GetComponent<DynamicObject>().SetFaction(1);
		}
		else if (name.StartsWith("Hub")) {
			BossDoorScript doors = new GameObject("BossDoors").AddComponent<BossDoorScript>();
			doors.doorColors = GamePrefabs.bossDoorColors;
			doors.doorPos = new Vector2[doors.doorColors.Length];
			for (int i = 0; i < doors.doorPos.Length; i++) {
				// The doors sit in a row at y 13, two units apart from x 16; three colours give x
				// 16, 18 and 20.
				doors.doorPos[i] = new Vector2(16 + 2 * i, 13);
			}
			((GameObject)UnityEngine.Object.Instantiate(GamePrefabs.shopKeeper, new Vector3(11f, 2.3f, 0f), Quaternion.identity)).GetComponent<DynamicObject>().SetFaction(1);
			((GameObject)UnityEngine.Object.Instantiate(GamePrefabs.talker, new Vector3(2f, 2.3f, 0f), Quaternion.identity)).GetComponent<DynamicObject>().SetFaction(1);
		}
		else if (name.Contains("Stage")) {
			lvl.source = (Texture2D)Resources.Load("Levels/Stage");
			lvl.specialCreatures = GamePrefabs.levelCreatures;
			UnityEngine.Object.Instantiate(GamePrefabs.closedRoom, new Vector3(28f, 3f, 0f), Quaternion.identity);
			GameObject cameraTrigger = new GameObject("CameraTrigger");
			cameraTrigger.transform.position = new Vector3(8f, 3f, 0f);
			// The camera trigger is a 4 by 4 trigger box at x 8 that sets the camera's distance to
			// -8.
			BoxCollider box = cameraTrigger.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(4f, 4f, 1f);
			cameraTrigger.AddComponent<CameraTriggerScript>().distanceZ = -8f;
		}
		else if (name.Contains("Fight")) {
			// Lvl6 fights load Fight6, and all other fights load the shared Fight image.
			lvl.source = (Texture2D)Resources.Load(name.StartsWith("Lvl6") ? "Levels/Fight6" : "Levels/Fight");
		}
	}
}
