/*
 * Trigger child of a homing projectile that, about every 0.1 seconds, looks for a hostile dynamic
 * object inside its sphere with a clear line of sight through the level. It sets that object's
 * transform as the projectile's target, then destroys itself.
 */
using UnityEngine;

public class HomingTriggerScript : MonoBehaviour {
	
	[HideInInspector]
	public ProjectileScript projectile;
	
	private bool targetAquired = false;
	private bool check;
	private float timer = 0;

	void Update () {
		timer += Time.deltaTime;
		// check is true only on the frame the timer passes 0.1 s, so OnTriggerStay does real work
		// about ten times a second.
		if (timer > 0.1f) {
			check = true;
			timer = 0;
		} else {
			check = false;
		}
	}
	
	void OnTriggerStay (Collider c)
	{
		if (targetAquired) {
			return;
		}
		
		if (!check) {
			return;
		}
		
		DynamicObject d = c.GetComponent<DynamicObject> ();
		if (d != null && d.gameObject != projectile.owner) {
			//check if faction is okay
			if (GameHandler.Instance.GetFactionRelation(projectile.faction, d.GetFaction()) == FactionRelation.hostile) {
				Vector2 dir = (Vector2)(c.transform.position - collider.transform.position);
				LevelScript.RayInfo ri = new LevelScript.RayInfo();
				LevelScript.Instance.SightRayCast(collider.transform.position, dir.normalized, GetComponent<SphereCollider>().radius, ref ri);
				// Sight counts as clear when the level ray reaches at least as far as the object's
				// centre.
				if (ri.distance >= dir.magnitude) {
					projectile.target = c.transform;
					targetAquired = true;
					Destroy (gameObject);
				}
			}
		}
	}
}
