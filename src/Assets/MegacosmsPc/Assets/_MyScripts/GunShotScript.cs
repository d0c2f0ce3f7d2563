/*
 * Fires an instant hitscan shot from this object's position. The direction is jittered on x and y,
 * and a level ray cast finds the first blocking tile within range. A physics ray cast, limited to
 * that distance, then collects creatures and hit boxes in front of the block. Hit boxes on the ray
 * that carry an explode hit box are ended, shootable dynamic objects are passed to the inherited
 * HitCrossRoad, and a reached block gets a spark and possibly damage. shotDirection and hitPos are
 * kept in fields so the CreateEffect and HitDirection overrides below can read them.
 */
using UnityEngine;

public class GunShotScript : BaseHit
{
	public float		range;
	public float		startOffset;
	public float		deviation;
	private Vector3 shotDirection;
	public GameObject	muzzleEffect;
	public float		muzzleOffset;
	public GameObject	bulletHitSpark;
	public GameObject	bulletHitSparkMegac;
	private Vector3 hitPos;
	
	public void Shot (Vector3 direction)
	{		
		LevelScript lvl = LevelScript.Instance;
		
		// Each of x and y gets an offset in [-deviation/2, deviation/2) before normalizing, so
		// deviation 0.2 adds between -0.1 and 0.1 per axis; the offset's z is 0.
		shotDirection = (direction + new Vector3 (-deviation * 0.5f + Random.value * deviation, -deviation * 0.5f + Random.value * deviation, 0)).normalized;
		// The start point uses the un-jittered direction, and its z is forced to 0 so both rays
		// run in the level plane.
		Vector3 startPos = transform.position + startOffset * direction;
		startPos.z = 0;
		
		if (muzzleEffect != null) {
			GameObject muzzleOb = (GameObject)Instantiate (muzzleEffect, startPos + muzzleOffset * direction, Quaternion.LookRotation (Vector3.forward, direction));
			muzzleOb.transform.parent = owner.transform;
			// Rolls the muzzle flash randomly around its x axis so repeated shots do not look
			// identical.
			muzzleOb.transform.rotation = Quaternion.Euler (Random.Range (0, 360), muzzleOb.transform.rotation.eulerAngles.y, muzzleOb.transform.rotation.eulerAngles.z);
		}
		


		
		if (instaShake) {
			CameraController.Instance.ShakeAllInRange(cameraShake, startPos);
		}
		
		bool blockHit;
		
		LevelScript.RayInfo blockRayInfo = new LevelScript.RayInfo ();
		// ShotRayCast returns false when a block stops the ray, so blockHit is its negation. The
		// filled-in distance becomes the physics ray length below, so creatures behind the block
		// are not reached.
		blockHit = !lvl.ShotRayCast (startPos, shotDirection, range, ref blockRayInfo);

		int mask = (1 << LayerMask.NameToLayer ("Creatures")) | (1 << LayerMask.NameToLayer ("HitBoxes"));
		RaycastHit[] rayHits = Physics.RaycastAll (startPos, shotDirection, blockRayInfo.distance, mask);
		for (int i = 0; i < rayHits.Length; i++) {
			HitBoxScript hitBox = rayHits [i].collider.GetComponent<HitBoxScript> ();
			// Hit boxes on the ray are never damaged; only those with an explode hit box are
			// ended, and End then spawns their explosion.
			if (hitBox != null) {				
				if (hitBox.explodeHitBox != null) {
					hitBox.End ();
				}
			} else {			
				DynamicObject rayHitDynamic = rayHits [i].collider.GetComponent<DynamicObject> ();
				if (rayHitDynamic != null && !rayHitDynamic.unshootable) {
					// Set before HitCrossRoad so the spark in CreateEffect appears at the ray
					// contact point, not at the object's position.
					hitPos = rayHits [i].point;
					HitCrossRoad (null, rayHitDynamic);
				}
			}
		}
		
		if (blockHit) {
			if (bulletHitSpark != null) {	
				GameObject spark = (GameObject)Instantiate (bulletHitSpark, blockRayInfo.hitPoint, Quaternion.LookRotation (shotDirection));
				spark.transform.rotation = Quaternion.Euler (spark.transform.rotation.eulerAngles.x, spark.transform.rotation.eulerAngles.y, Random.Range (0, 360));
			}
			// A block is damaged if it is breakable and this shot may hit blocks, or if it is
			// damagable by anything regardless of doesNotHitBlocks; edge tiles are never damaged.
			if ((!doesNotHitBlocks && lvl.GetBlockIsBreakable (blockRayInfo.hitBlockX, blockRayInfo.hitBlockY)) || lvl.GetBlockDamagableByAnything (blockRayInfo.hitBlockX, blockRayInfo.hitBlockY)) {
				if (!lvl.IsEdge (blockRayInfo.hitBlockX, blockRayInfo.hitBlockY)) {	
					// Truncates to int with a floor of 1: damage 0.4 gives 1, and 2.7 gives 2.
					int blockDmg = (int)damage;
					if (damage < 1.0f) {
						blockDmg = 1;
					}
					lvl.DamageBlock (blockRayInfo.hitBlockX, blockRayInfo.hitBlockY, blockDmg);
				}
			}
		}		
	}
	
	protected override void CreateEffect (Vector3 hitPosition)
	{
		if (bulletHitSparkMegac != null) {	
			// Uses the stored ray contact point rather than the hitPosition argument.
			GameObject spark = (GameObject)Instantiate (bulletHitSparkMegac, hitPos, Quaternion.LookRotation (shotDirection));
			spark.transform.rotation = Quaternion.Euler (spark.transform.rotation.eulerAngles.x, spark.transform.rotation.eulerAngles.y, Random.Range (0, 360));
		}
		base.CreateEffect(hitPosition);
	}
	
	protected override Vector3 HitDirection (DynamicObject hitObject)
	{
		return shotDirection;
	}

	protected override Vector3 HitPosition (DynamicObject hitObject)
	{
		return hitObject.transform.position;
	}
}
