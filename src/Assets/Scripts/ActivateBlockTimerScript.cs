/*
 * Adds speed per second to progress, and at one activates block x, y once and removes only this
 * component; for example, speed 2 fires after half a second.
 */
using UnityEngine;

public class ActivateBlockTimerScript : MonoBehaviour {

	public int x;
	public int y;
	public float speed = 1f;
	float progress;

	void Update() {
		progress += Time.deltaTime * speed;
		if (progress >= 1f) {
			LevelScript.Instance.ActivateBlock(x, y);
			Destroy(this);
		}
	}
}
