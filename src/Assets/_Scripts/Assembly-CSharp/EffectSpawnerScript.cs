/*
 * Repeatedly spawns an effect at a random offset around this object with a random rotation,
 * waiting minInterval to maxInterval seconds between attempts. Spawning is skipped depending on
 * camera distance.
 */
using System.Collections;
using UnityEngine;

public class EffectSpawnerScript : MonoBehaviour
{
	public GameObject Effect;

	public float extent = 0.5f;

	public float extentZ = 0.6f;

	public float minInterval = 0.5f;

	public float maxInterval = 1f;

	private Transform tf;

	private GameHandler gameHandler;

	private void Start()
	{
		tf = base.transform;
		gameHandler = GameHandler.Instance;
		StartCoroutine(Spawn());
	}

	private IEnumerator Spawn()
	{
		// Skips the spawn when IsPositionDistanceAwayFromAnyCamera reports true for 50 units; the
		// wait and the next cycle still happen.
		if (!gameHandler.IsPositionDistanceAwayFromAnyCamera(tf.position, 50f))
		{
			Vector3 position = tf.position;
			position.x += Random.Range(0f - extent, extent);
			position.y += Random.Range(0f - extent, extent);
			position.z += Random.Range(0f - extentZ, extentZ);
			Object.Instantiate(Effect, position, Random.rotation);
		}
		yield return new WaitForSeconds(Random.Range(minInterval, maxInterval));
		// Each cycle starts a new coroutine, so the loop continues until the object is destroyed.
		StartCoroutine(Spawn());
	}
}
