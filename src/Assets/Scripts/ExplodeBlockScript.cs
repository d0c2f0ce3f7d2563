/*
 * Shakes block x, y every frame while shake is set, then after timer seconds (1.5 by default)
 * destroys the block and removes itself.
 */
using UnityEngine;

public class ExplodeBlockScript : MonoBehaviour {

	public int x;
	public int y;
	public bool shake = true;
	public float timer = 1.5f;

	void Update() {
		if (shake) {
			LevelScript.Instance.GiveBlockShake(x, y, 0.08f);
		}
		timer -= Time.deltaTime;
		if (timer <= 0) {
			LevelScript.Instance.DestroyBlock(x, y);
			Destroy(this);
		}
	}
}
