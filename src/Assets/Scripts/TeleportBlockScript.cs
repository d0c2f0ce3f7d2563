/*
 * Moves a transform to targetPos in X and Y and keeps its Z.
 */
using UnityEngine;

public class TeleportBlockScript : MonoBehaviour {

	public Vector2 targetPos;

	public void Teleport(Transform t) {
		t.position = new Vector3(targetPos.x, targetPos.y, t.position.z);
	}
}
