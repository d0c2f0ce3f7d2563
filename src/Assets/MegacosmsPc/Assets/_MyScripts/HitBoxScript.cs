/*
 * Attack volume that damages level blocks it overlaps, clashes with other hit boxes, and queues
 * hurt-box contacts for the inherited hit handling. Each frame, Update grows the scale and scans
 * the grid tiles under the collider: a circle scan for sphere colliders, a rectangle scan
 * otherwise. It then counts lifetime unless hitlag has paused it, and hands the queued
 * PotentialHits to HitCrossRoad before clearing the queue. blocksAlreadyChecked keeps a tile from
 * being passed to CheckBlock twice during the box's life. End optionally spawns the explode hit
 * box, then deactivates and destroys the object.
 */
using UnityEngine;
using System.Collections.Generic;

public class HitBoxScript : BaseHit
{

	/// <summary>
	/// Any negative value never expires; otherwise End is called once lifeTime reaches it.
	/// </summary>
	public float duration; //-1 is permanent
	[HideInInspector]
	public float pausedFor = 0;
	[HideInInspector]
	public float lifeTime = 0;
	public float scale = 0;
	public GameObject internalEffect;
	public bool destroyOnBlockHit;
	[HideInInspector]
	public Vector2[] blocksAlreadyChecked;
	private Vector3 originalScale;
	protected SphereCollider sphere;
	public GameObject explodeHitBox;
	public GameObject explodeEffect;
	protected LevelScript lvl;		
	public Clip explodeSound;
	public bool shakeBlocks;
	
	/// <summary>
	/// Hurt-box contacts from OnTriggerEnter, resolved and cleared in the next Update.
	/// </summary>
	private List<PotentialHit> potentialHits = new List<PotentialHit> ();
	
	public void Awake ()
	{
		originalScale = transform.localScale;		
		sphere = GetComponent<SphereCollider> ();
		tf = transform;
		c = collider;
		lvl = LevelScript.Instance;
		// Without a level there are no blocks to test, so the hit box removes itself.
		if (lvl == null) {
			Destroy(gameObject);
		}
		if (instaShake) {
			CameraController.Instance.ShakeAllInRange(cameraShake, transform.position);
		}
	}
	
	void Start ()
	{
		GameHandler.Instance.PlayClip(startSound, true);
		if (owner) {
			camNum = owner.GetComponent<CreatureScript> ().camNum;
		} else {
			camNum = -1;
		}
		if (GetComponent<BoxCollider> () != null) {
			// Box colliders get a z scale of 10, deepening their trigger volume along z.
			tf.localScale = new Vector3 (tf.localScale.x, tf.localScale.y, 10);
		}
	}
	
	protected virtual void HitLvlCheck ()
	{
		if (sphere == null) {
			HitLvlRectangleCheck();
			return;
		}
		// The radius in world units uses only the x scale. The loops step by 1 from -r to r and
		// clamp the last step to exactly r, so r = 2.3 visits -2.3, -1.3, -0.3, 0.7, 1.7, 2.3.
		float checkRadius = sphere.radius * tf.localScale.x;
		Vector2 radiusVector;
		radiusVector.x = -checkRadius;			
		do {
			radiusVector.y = -checkRadius;
			do {
				//vector with int components
				Vector2 intRadiusVector;
				intRadiusVector.x = (int)radiusVector.x;
				intRadiusVector.y = (int)radiusVector.y;
				// The circle test uses the offset truncated toward zero. With r = 2.3, the corner
				// sample (-2.3, -2.3) becomes (-2, -2), whose magnitude is about 2.83, so it is
				// skipped.
				if (intRadiusVector.magnitude <= checkRadius) {
					// Adding 0.5 before the int cast rounds positive coordinates to the nearest
					// tile.
					int hitX = (int)(transform.position.x + radiusVector.x + 0.5f);
					int hitY = (int)(transform.position.y + radiusVector.y + 0.5f);	
					if (!ArrayUtilities.Vector2ArrayContains (new Vector2 (hitX, hitY), ref blocksAlreadyChecked)) {
						CheckBlock (hitX, hitY);
					}
					ArrayUtilities.AddToVector2Array (new Vector2 (hitX, hitY), ref blocksAlreadyChecked);	
				}
				if (radiusVector.y == checkRadius) {
					break;
				}
				radiusVector.y ++;
				if (radiusVector.y > checkRadius) {
					radiusVector.y = checkRadius;
				}
			} while (true);
			if (radiusVector.x == checkRadius) {
				break;
			}
			radiusVector.x ++;
			if (radiusVector.x > checkRadius) {
				radiusVector.x = checkRadius;
			}
		} while (true);
	}
	
	
	/// <summary>
	/// Walks the collider bounds from the lower-left corner in 1-unit steps and clamps the final
	/// step to the full size; a size of 2.5 samples offsets 0, 1, 2 and 2.5.
	/// </summary>
	public void HitLvlRectangleCheck () //more effective
	{
		Vector3 pos = tf.position;
		Bounds bounds = c.bounds;
		
		float x = 0;
		float y = 0;
		
		do {
			int hitX = (int)(pos.x - bounds.extents.x + x + 0.5f);
			y = 0;
			do {
				int hitY = (int)(pos.y - bounds.extents.y + y + 0.5f);
				if (!ArrayUtilities.Vector2ArrayContains (new Vector2 (hitX, hitY), ref blocksAlreadyChecked)) {
					CheckBlock (hitX, hitY);
				}
				ArrayUtilities.AddToVector2Array (new Vector2 (hitX, hitY), ref blocksAlreadyChecked);	
				if (y == bounds.size.y) {
					break;
				}
				y ++;
				if (y > bounds.size.y) {
					y = bounds.size.y;
				}
			} while (true);
			if (x == bounds.size.x) {
				break;
			}
			x ++;
			if (x > bounds.size.x) {
				x = bounds.size.x;
			}
		} while (true);
	}
	
	/// <summary>
	/// A tile outside the level always ends the hit box, while a solid tile ends it only when
	/// destroyOnBlockHit is set. HitBlocks runs first, so that last tile is still damaged before
	/// End.
	/// </summary>
	public void CheckBlock (int x, int y)
	{
		bool stop = false;
		if (lvl.IsLegal (x, y)) {			
			if (lvl.GetSolidBlock (x, y)) {				
				if (destroyOnBlockHit) {
					stop = true;
				}
			}
		} else {
			stop = true;
		}
		
		HitBlocks (x, y);
		
		if (stop) {
			End ();
		}
	}
	
	public virtual bool HitBlocks (int x, int y)
	{
		if (x <= 0 || x >= lvl.sizeX - 1 || y <= 0 || y >= lvl.sizeY - 1) {
			return false;
		}
		
		if (shakeBlocks)
		{
			// Shake strength shrinks as the box grows: 3 at original scale, 1.5 at double scale.
			lvl.GiveBlockShake(x, y, originalScale.x / tf.localScale.x * 3);		
		}
		
		// Blocks damagable by anything are hit even when doesNotHitBlocks is set. Only breakable
		// ones take damage, rounded by adding 0.5 before truncating, so 2.5 gives 3.
		if (lvl.GetBlockDamagableByAnything (x, y) || !doesNotHitBlocks) {
			if (lvl.GetBlockIsBreakable (x, y)) {
				lvl.DamageBlock (x, y, (int)(damage + 0.5f));
				if (!instaShake) {
					CameraShake(camNum);
				}
				GameHandler.Instance.PlayClip(hitSound, true);
				//hitlag
				if (ownerRecievesHitLag && owner) {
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
				return true;
			}
		} 
		return false;
	}
	
	void Update ()
	{		
		// Grows before the tile scan so the scan uses this frame's size.
		tf.localScale += Vector3.one * scale;
		
		HitLvlCheck ();
		
		if (pausedFor > 0) {
			pausedFor -= Time.deltaTime;
		} else {
			
			lifeTime += Time.deltaTime;
			if (duration >= 0 && lifeTime >= duration) {
				End ();
			}
		}
		// Contacts are delivered here, after the block scan and lifetime check, rather than inside
		// OnTriggerEnter.
		foreach (PotentialHit ph in potentialHits) {
			HitCrossRoad(ph.bodyPart, ph.hitObject);		
		}
		potentialHits.Clear();
	}

	
	public virtual void OnTriggerEnter (Collider other)
	{	
		if (other.gameObject.layer == LayerMask.NameToLayer ("HitBoxes")) {
			if (other.gameObject.activeInHierarchy) {
				CompareHits (other.GetComponent<HitBoxScript> ());
			}
		} else if (other.gameObject.layer == LayerMask.NameToLayer ("HurtBoxes")) {
			// Hurt boxes sit under a PartSegmentScript, which names the owning dynamic object and
			// the body part.
			DynamicObject hittedObject = other.transform.parent.GetComponent<PartSegmentScript>().dynamicObject;
			if (hittedObject == null) {
				return;
			}
			// A non-renegade box never hits its own owner.
			if (!renegade && owner && hittedObject == owner.GetComponent<DynamicObject> ()) {
				return;
			}
			if (!hittedObject.gameObject.activeInHierarchy) {
				return;
			}
			
			potentialHits.Add(new PotentialHit(other.transform.parent.GetComponent<PartSegmentScript>().bp, hittedObject));
		}
	}
	
	public void CompareHits (HitBoxScript otherBox)
	{
		// There is no clash if either box opts out of hitting creatures or hit boxes.
		if (doesNotHitCreatures || otherBox.doesNotHitCreatures || doesNotHitHitBoxes || otherBox.doesNotHitHitBoxes) {
			return;
		}
		if (!renegade && owner && otherBox.owner == owner) {	//the owner does not hit itself
			return;
		}
		if (renegade && otherBox.renegade) {	//renegades can't hit each other
			return;
		}
		int faction = this.faction;
		int otherFaction = otherBox.faction;	
		FactionRelation rel = GameHandler.Instance.GetFactionRelation (faction, otherFaction);					
		
		// The box with less damage is ended, and its ability is stopped unless it is a projectile;
		// with equal damage both end. For example, 5 against 3 ends only the 3 box.
		if (rel == FactionRelation.hostile || rel == FactionRelation.cautious || renegade) {		
			if (otherBox.damage < damage) {
				GameHandler.Instance.PlayClip(Clip.ATTACKSCLASH);
				if (otherBox.fromAbility != null) {
					if (otherBox.fromAbility.isBeingUsed && !otherBox.GetComponent<ProjectileScript>()) {
						otherBox.fromAbility.StopAbility();
					}
				}
				otherBox.End ();
			} else if (otherBox.damage > damage) {
				GameHandler.Instance.PlayClip(Clip.ATTACKSCLASH);
				if (fromAbility != null) {
					if (fromAbility.isBeingUsed && !GetComponent<ProjectileScript>()) {
						fromAbility.StopAbility();
					}
				}
				End ();
			} else {
				GameHandler.Instance.PlayClip(Clip.ATTACKSCLASH);
				if (otherBox.fromAbility != null) {
					if (otherBox.fromAbility.isBeingUsed && !otherBox.GetComponent<ProjectileScript>()) {
						otherBox.fromAbility.StopAbility();
					}
				}
				if (fromAbility != null) {
					if (fromAbility.isBeingUsed && !GetComponent<ProjectileScript>()) {
						fromAbility.StopAbility();
					}
				}
				otherBox.End ();
				End ();	
			}
		}		
	}

	public void Explode ()
	{
		HitBoxScript hb = ((GameObject)Instantiate (explodeHitBox, tf.position, Quaternion.identity)).GetComponent<HitBoxScript> ();
		hb.faction = faction;
		if (owner) {
			hb.owner = owner;
		}
		hb.fromAbility = fromAbility;
		GameHandler.Instance.PlayClip(explodeSound);
		// Cleared so a later End does not spawn a second explosion.
		explodeHitBox = null;
		if (explodeEffect != null) {
			Instantiate (explodeEffect, tf.position, Quaternion.identity);
		}
	}
	
	public void End ()
	{
		if (explodeHitBox != null) {
			Explode ();
		}
		// Destroy takes effect at the end of the frame, so deactivating first stops the object
		// from taking further part in this frame.
		gameObject.SetActive (false);	
		Destroy (gameObject);
	}
	
	/// <summary>
	/// One queued hurt-box contact: the body part hit and its dynamic object.
	/// </summary>
	public class PotentialHit
	{
		public BodyPartScript bodyPart;
		public DynamicObject hitObject;
	
		public PotentialHit(BodyPartScript bp, DynamicObject dynamic)
		{
			bodyPart = bp;
			hitObject = dynamic;
		}
	}
}
