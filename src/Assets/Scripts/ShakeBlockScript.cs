/*
 * Jitters the local position randomly in XY while intensity falls linearly to zero over exactly
 * one second, whatever its start value, then restores the start position and removes itself.
 */
using UnityEngine;

public class ShakeBlockScript : MonoBehaviour {

	public float intensity = 0.1f;
	Vector3 startPos;
	float startIntensity;

	void Start() {
		startPos = transform.localPosition;
		startIntensity = intensity;
	}

	void Update() {
		intensity -= startIntensity * Time.deltaTime;
		if (intensity <= 0) {
			transform.localPosition = startPos;
			Destroy(this);
			return;
		}
		transform.localPosition = startPos + (Vector3)(Random.insideUnitCircle * intensity);
	}
}
