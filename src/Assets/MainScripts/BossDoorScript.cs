/*
 * On its first update it sets door blocks into the level for every stage already passed, and for
 * the current stage once the boss has been met, then destroys itself.
 */
using UnityEngine;

public class BossDoorScript : MonoBehaviour {

	public Vector2[] doorPos;
	public Color32[] doorColors;

	void Update () {
		LevelScript lvl = LevelScript.Instance;
		GameHandler game = GameHandler.Instance;
		for (int i = 0; i < doorPos.Length && i <= game.GetGameProgress(); i++) {
			if (i < game.GetGameProgress() || SaveScript.LoadBossEncountered()) {
				Vector2 pos = Translate(doorPos[i]);
				lvl.SetBlockFromColor((int)pos.x, (int)pos.y, doorColors[i]);
			}
		}
		
		Destroy(gameObject);
	}

	Vector2 Translate(Vector2 coords) {
		// Flips y so doorPos rows count from the top: with sizeY 20, y 0 becomes 19.
		coords.y = LevelScript.Instance.sizeY - coords.y - 1;
		return coords;
	}

}
