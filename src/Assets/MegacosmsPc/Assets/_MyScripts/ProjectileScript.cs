/*
 * Moving hit box. Start sets speed, owner camera and facing, and optionally creates a homing
 * trigger and a repeating exhaust coroutine. Update, unless hitlag has paused it, steers toward
 * the target (homing) or the owner's move input (controlled), accelerates up to maxSpeed, moves,
 * scans tiles, and ends after duration. OnTriggerEnter applies damage, knockback and body part
 * damage directly according to faction relation. Reflect hands the projectile to the reflecting
 * object.
 */
using UnityEngine;
using System.Collections;

public class ProjectileScript : HitBoxScript {
	/// <summary>
	/// When true, a non-reflected creature hit ends the projectile.
	/// </summary>
	public bool destroyOnCreatureHit = true;
	public bool homing;
	public float homingAfter;
	public float targetingRange;
	public float startSpeed;
	public float acc;
	public float maxSpeed;
	public float rotateSpeed;
	public bool hitLagProjectile;
	public bool controlled;
	[HideInInspector]
	public Vector3 direction;
	[HideInInspector]
	public Transform target;
	private Vector3 directionToTarget;
	private float speed;
	private HomingTriggerScript homingTrigger;
	private ControlScript ctrl;
	public GameObject exhaustEffect;
	public Transform exhaustPos;
	public float exhaustInterval;
	
	// Use this for initialization
	void Start () {
		speed = startSpeed;
		if (controlled) {
			// Controlled projectiles read the owner's ControlScript, so owner must already be set
			// here.
			ctrl = owner.GetComponent<ControlScript>();
		}
		if (owner != null) {
			camNum = owner.GetComponent<CreatureScript>().camNum;
		} else {
			camNum = -1;
		}
		if (homing) {
			StartHoming();
		}
		// direction must be set by the spawner before Start, since facing is taken from it.
		tf.rotation = Quaternion.LookRotation (direction);
		
		if (exhaustEffect) {
			StartCoroutine(CreateExhaustEffect());
		}
		if (exhaustPos)
		{
			exhaustPos.animation["burn"].speed = 1.5f;
		}
	}
	
	void StartHoming ()
	{
		// Builds a child trigger sphere of radius targetingRange on the Vision layer; the
		// kinematic Rigidbody lets it receive trigger events while it moves with the projectile.
		SphereCollider sc = new GameObject("homingRange").AddComponent<SphereCollider>();
		sc.transform.position = tf.position;
		sc.transform.parent = tf;
		sc.isTrigger = true;
		sc.radius = targetingRange;
		Rigidbody rb = sc.gameObject.AddComponent<Rigidbody>();
		rb.useGravity = false;
		rb.isKinematic = true;
		homingTrigger = sc.gameObject.AddComponent<HomingTriggerScript>();
		homingTrigger.projectile = this;
		homingTrigger.gameObject.layer = LayerMask.NameToLayer("Vision");
	}
	
	// Update is called once per frame
	void Update () {		
		
		//hitlag
		if (pausedFor > 0) {
			pausedFor -= Time.deltaTime;
			// Clamped to 0 so movement resumes on the next frame.
			if (pausedFor < 0) {
				pausedFor = 0;
			}
		} else {
		
			if (homing) {			
				if (target != null) {
					directionToTarget = (target.position - tf.position).normalized;
					// Turns at most rotateSpeed radians per second toward the target, with z
					// zeroed to stay in the plane.
					direction = Vector3.RotateTowards(direction, directionToTarget, rotateSpeed * Time.deltaTime, direction.magnitude);
					direction.z = 0;
				}
			} else if (controlled) {
				Vector3 dir = (Vector3)ctrl.GetMoveAxisBypass().normalized;
				if (dir != Vector3.zero) {
					// Turns only while input is held; otherwise the projectile keeps flying
					// straight.
					direction = Vector3.RotateTowards(direction, dir, rotateSpeed * Time.deltaTime, direction.magnitude);											
				}
				direction.z = 0;
			}
			speed += acc * Time.deltaTime;
			if (speed > maxSpeed) {
				speed = maxSpeed;
			}
					
			tf.position += direction.normalized * speed * Time.deltaTime;
			
			HitLvlCheck();
			
			lifeTime += Time.deltaTime;
			// Unlike the base class, a negative duration has no permanent case here: lifeTime
			// passes it on the first moving frame.
			if (lifeTime >= duration) {
				End();
			}
			
			tf.rotation = Quaternion.LookRotation (direction);
		}
	}
	
	public void Reflect (DynamicObject by)
	{
		// Reverses the projectile and reassigns it to the reflector, resetting lifetime and
		// target. A new homing trigger is made only if the old one has already destroyed itself.
		direction *= -1;
		faction = by.GetFaction();
		owner = by.gameObject;	
		if (controlled) {
			ctrl = owner.GetComponent<ControlScript>();
		}
		lifeTime = 0;
		target = null;
		if (homing && homingTrigger == null) {
			StartHoming ();
		}
	}

	/// <summary>
	/// Spawns an exhaust effect every exhaustInterval seconds by restarting itself.
	/// </summary>
	private IEnumerator CreateExhaustEffect ()
	{
		yield return new WaitForSeconds(exhaustInterval);
		Instantiate(exhaustEffect, exhaustPos.position, Random.rotation);
		StartCoroutine(CreateExhaustEffect());
	}
	
	public override void OnTriggerEnter (Collider other)
	{	
		if (other.gameObject.layer == LayerMask.NameToLayer ("HitBoxes")) {
			if (other.gameObject.activeInHierarchy) {
				CompareHits (other.GetComponent<HitBoxScript> ());
			}
		} else if (other.gameObject.layer == LayerMask.NameToLayer ("HurtBoxes")) {
			DynamicObject hittedObject = other.transform.parent.GetComponent<PartSegmentScript>().dynamicObject;
			if (hittedObject == null) {
				return;
			}
			if (!hittedObject.gameObject.activeInHierarchy) {
				return;
			}
			
			if (hittedObject.gameObject == owner && dontHitOwner) {
				return;
			}
			
			// Shield pierce matters only against a shielding object, and it also cancels
			// reflection.
			bool ignoreShieldAndReflect = hittedObject.shielding && shieldPierce;
			bool reflect = hittedObject.reflecting && !ignoreShieldAndReflect;
			BodyPartScript hittedBodyPart = other.transform.parent.GetComponent<PartSegmentScript>().bp;
			
			// A non-reflected hit records the projectile in isBeingHitBy, so each object is
			// processed once; reflected hits skip this so the projectile can hit again after
			// turning back.
			if (!reflect) {
				if (!hittedObject.IsAlreadyBeingHitBy(gameObject)) {
					ArrayUtilities.AddToGameObjectArray(gameObject, ref hittedObject.isBeingHitBy);					
				} else {
					return;
				}
			}

			if (hittedObject.unHittable) {
				return;
			}
			
			
			// Renegades ignore faction: damage, knockback, then reflect or end.
			if (renegade) {
				ignoreShieldAndReflect = DoDamage(hittedObject, ignoreShieldAndReflect);
				DoKnockback(hittedObject, ignoreShieldAndReflect);
				if (reflect) {
					Reflect(hittedObject);
				} else {
					if (destroyOnCreatureHit) {
						End();
					}
				}
				return;
			}
			
			
			
			int faction = this.faction;
			int hittedFaction = hittedObject.GetFaction();	
			FactionRelation rel = GameHandler.Instance.GetFactionRelation (faction, hittedFaction);						
						
			switch (rel) {
			// Cuddly targets are unaffected; friendly ones get only knockback, plus a shield break
			// when pierced; cautious and hostile ones get damage, knockback and body part damage.
			case FactionRelation.cuddly:
				return;
			case FactionRelation.friendly:
				if (hitLagProjectile) {
					pausedFor = hitLagDuration;
				}
				if (ignoreShieldAndReflect) {
					hittedObject.creature.shieldAbility.BreakShield();
				}
			
				DoKnockback(hittedObject, ignoreShieldAndReflect);
				if (reflect) {
					Reflect(hittedObject);
				} else {
					if (destroyOnCreatureHit) {
						End();
					}
				}
				break;
			case FactionRelation.cautious:
				if (hitLagProjectile) {
					pausedFor = hitLagDuration;
				}
				ignoreShieldAndReflect = DoDamage(hittedObject, ignoreShieldAndReflect);
				DoKnockback(hittedObject, ignoreShieldAndReflect);
				if (reflect) {
					Reflect(hittedObject);
				} else {
					if (destroyOnCreatureHit) {
						End();
					}
				}
				// This still runs after End, because End only deactivates the object now and
				// destroys it later.
				if (hittedBodyPart) {
					hittedObject.creature.DamagePart(hittedBodyPart.partSpot, DmgAmount());
				}
				break;
			case FactionRelation.hostile:
				if (hitLagProjectile) {
					pausedFor = hitLagDuration;
				}
				ignoreShieldAndReflect = DoDamage(hittedObject, ignoreShieldAndReflect);
				DoKnockback(hittedObject, ignoreShieldAndReflect);
				if (reflect) {
					Reflect(hittedObject);
				} else {
					if (destroyOnCreatureHit) {
						End();
					}
				}
				if (hittedBodyPart) {
					hittedObject.creature.DamagePart(hittedBodyPart.partSpot, DmgAmount());
				}
				break;
			}
		}
	}
	
	public void SetTarget (GameObject _target)
	{
		target = _target.transform;	
	}
}
