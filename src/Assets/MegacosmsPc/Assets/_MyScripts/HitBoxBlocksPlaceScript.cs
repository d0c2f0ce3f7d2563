/*
 * Hit box variant that damages breakable blocks like its base, then paints each tile it checks
 * with blockData's color when the tile is legal, not solid, and either empty or breakable. When
 * keepBlocksFor is positive, the painted block gets an ExplodeBlockScript timer.
 */
using UnityEngine;

public class HitBoxBlocksPlaceScript : HitBoxScript {

	//this script handles hitboxes that set blocks to a certain color (and type) on collision

	public BlockDataScript blockData;
	public float keepBlocksFor = 20;
	
	public override bool HitBlocks(int x, int y)
	{
		// Border tiles (index 0 and size - 1) are never touched, so the level's outer frame stays
		// intact.
		if (x <= 0 || x >= lvl.sizeX - 1 || y <= 0 || y >= lvl.sizeY - 1) {
			return false;
		}
		
		bool returnBool = false;
		
		if (lvl.GetBlockDamagableByAnything (x, y) || !doesNotHitBlocks) {
			if (lvl.GetBlockIsBreakable(x, y)) {
				lvl.DamageBlock(x, y, (int)(damage + 0.5f));
				// Unlike the base, there is no hit sound, and the camera shakes only when
				// doesNotHitBlocks is false.
				if (!doesNotHitBlocks && !instaShake) {
					CameraShake(camNum);
				}
				
				//hitlag
				if (ownerRecievesHitLag) {
					if (!fromAbility.paused) {
						fromAbility.HitlagAnim(hitLagDuration);
					}
					owner.GetComponent<MotionScript>().StopCoroutine("Lock");
					owner.GetComponent<MotionScript>().StartCoroutine("Lock", hitLagDuration);
					
					ProjectileScript proj = GetComponent<ProjectileScript>();
					if (proj != null) {
						proj.pausedFor = hitLagDuration;
					}
				}
				returnBool = true;
			}
		}

		//create block
		if (lvl.IsLegal (x, y) && !lvl.GetSolidBlock (x, y)) {
			// Painting runs whether or not damage was dealt; the return value reports only whether
			// a block was damaged.
			if (lvl.GetBlockType (x, y) == 0 || lvl.GetBlockIsBreakable (x, y)) {
				lvl.SetBlockFromColor (x, y, blockData.color);		
				
				//keep blocks for a while if set
				if (keepBlocksFor > 0)
				{					
					ExplodeBlockScript explodeBlockScript = lvl.GetBlockObject(x, y).AddComponent<ExplodeBlockScript>();
					explodeBlockScript.x = x;
					explodeBlockScript.y = y;
					explodeBlockScript.shake = false;
					// The block's timer is keepBlocksFor seconds; with 0 or less, no timer script
					// is added at all.
					explodeBlockScript.timer = keepBlocksFor;
				}			
			}
		}
		return returnBool;
	}
}
