/*
 * Base component for anything that lands a hit on a creature. Subclasses call HitCrossRoad on
 * contact; it filters out invalid and repeat targets, then chooses a response from the faction
 * relation between this hit's faction and the target's. DoDamage settles shields and reports
 * whether one broke, and DoKnockback then sends a MotionHit to the target's "GiveHit" coroutine
 * and, when ownerRecievesHitLag is set, freezes the owner through its "Lock" coroutine and the
 * ability's HitlagAnim. owner, fromAbility and faction are hidden fields that the spawning ability
 * fills right after Instantiate, and Start reads owner to choose the camera to shake.
 */
using UnityEngine;

/// <summary>
/// Value handed to the target's "GiveHit" coroutine: freeze time in seconds, velocity to apply,
/// whether to stun, and whether a shield was broken.
/// </summary>
public struct MotionHit
{
    public float hitLagDuration;
    public Vector3 hitVelocity;
    public bool hitStun;
    public bool shieldBreak;
    public MotionHit(float _hitLagDuration, Vector3 _hitVelocity, bool _hitStun, bool _shieldBreak)
    {
        this.hitLagDuration = _hitLagDuration;
        this.hitVelocity = _hitVelocity;
        this.hitStun = _hitStun;
        this.shieldBreak = _shieldBreak;
    }
}

public class BaseHit : MonoBehaviour
{
	
	/// <summary>
	/// When true, the owner is locked for the same lag the target receives, so both sides freeze
	/// together.
	/// </summary>
	public bool ownerRecievesHitLag = true;
	
	public float damage;
	public float hitLagDuration;

    /// <summary>
    /// HITANGLE mirrors hitAngle when the target is left of the owner's left edge,
    /// HITANGLE_FROMSELF mirrors it relative to this object, HITANGLE_NOFLIP never mirrors, and
    /// OUTWARD ignores the angle and pushes straight away from this object.
    /// </summary>
    public enum HitDirType
    {
        HITANGLE, HITANGLE_FROMSELF, HITANGLE_NOFLIP, OUTWARD
    }

	
	public HitDirType hitDirType;
	public float hitAngle;
	public float hitPower;
	/// <summary>
	/// Multiplied by the target's accumulated damage in DoKnockback, so knockback grows as the
	/// target gets more worn down.
	/// </summary>
	public float hitScalingPower;
	
    public bool hitStuns = true;
    public bool shieldPierce;
    public bool doesNotHitBlocks;
    public bool doesNotHitCreatures;
    public bool doesNotHitHitBoxes;
	public GameObject hitEffect;

	public Clip hitSound=Clip.RANDOMHIT;
	public Clip startSound;
	
	public CameraShakes cameraShake;
	public bool instaShake=false;
	
	/// <summary>
	/// Skips the faction check, so the hit damages any target that passes the owner and enabled
	/// filters.
	/// </summary>
	public bool renegade=false;
	
	
	public bool dontHitOwner = true;
	
	/// <summary>
	/// Read by SpecialAtkAbilityScript.MeetsRequirements to block reuse while the last hit it
	/// created still exists.
	/// </summary>
	public bool singleOneAtTime=false;
	
	bool effectCreated=false;
	
	[HideInInspector]
	public BaseAbility fromAbility;
	[HideInInspector]
	public int faction;
	[HideInInspector]
	public GameObject owner;
	
	
	protected Transform tf;
	protected Collider c;

	public GameObject diseaseToGive;
	
	public bool hitEffectOnRecipient;

    /// <summary>
    /// Stays -1 when there is no owner.
    /// </summary>
    protected int camNum = -1;


    public void Awake()
    {
		tf = this.transform;
		c = collider;
	}

    void Start()
    {
		// Requires owner, when set, to carry a CreatureScript.
		GameHandler.Instance.PlayClip(startSound, true);
        if (owner)
        {
		    camNum = owner.GetComponent<CreatureScript>().camNum;
        }
        else
        {
            camNum = -1;
        }
	}
    protected void HitCrossRoad(BodyPartScript bodyPart, DynamicObject hitObject)
    {
        // && binds tighter than ||, so the owner is skipped only when owner exists, is the target,
        // and dontHitOwner is set; the other terms reject every disabled or inactive target.
        if (doesNotHitCreatures || (owner && hitObject.gameObject == owner && dontHitOwner || !hitObject.enabled || !hitObject.gameObject.activeInHierarchy))
        {
			return;
        }
		
        // Marking the target in isBeingHitBy makes one hit object affect a given target only once.
        // The mark is set before the unHittable check, so unhittable targets get marked too.
        if (!hitObject.IsAlreadyBeingHitBy(gameObject))
        {
            ArrayUtilities.AddToGameObjectArray(gameObject, ref hitObject.isBeingHitBy);
        }
        else
        {
            return;
        }
        if (hitObject.unHittable)
        {
			return;
		}
        
      
	    // Starts true only for a piercing hit on a shielding target; DoDamage may still turn it
	    // true when the shield runs out.
	    bool shieldBroke = hitObject.shielding && shieldPierce;
        
        
        if (renegade)
        {
			shieldBroke=DoDamage(hitObject, shieldBroke);
			DoKnockback(hitObject, shieldBroke);


            if (bodyPart)
            {
				hitObject.creature.DamagePart(bodyPart.partSpot, DmgAmount());
			}
			
			return;
		}
		
		
        int f1= faction;
        int f2 = hitObject.GetFaction();
        FactionRelation fr = GameHandler.Instance.GetFactionRelation(f1, f2);
		
		
        switch(fr)
        {
			
		    // No effect at all, though the target stays marked as hit.
		    case FactionRelation.cuddly: 
			    return;
			    
		    // Allies take no damage, but a piercing hit still breaks their shield and knocks them
		    // back.
		    case FactionRelation.friendly: 
			    if(shieldBroke)
					hitObject.creature.shieldAbility.BreakShield();
				DoKnockback(hitObject, shieldBroke);
				
			    break;
			    
			    
		    case FactionRelation.cautious: 
				// Turns the two factions hostile, so later hits between them take the hostile
				// branch. Needs a non-null owner with a DynamicObject.
				ChangeFactionAttitude(owner.GetComponent<DynamicObject>(), hitObject, FactionRelation.hostile);
                shieldBroke = DoDamage(hitObject, shieldBroke);
                DoKnockback(hitObject, shieldBroke);
                if (bodyPart)
                {
					hitObject.creature.DamagePart(bodyPart.partSpot, DmgAmount());
				}
			    break;
		    case FactionRelation.hostile: 
                shieldBroke = DoDamage(hitObject, shieldBroke);
                DoKnockback(hitObject, shieldBroke);
                if (bodyPart)
                {
			        hitObject.creature.DamagePart(bodyPart.partSpot, DmgAmount());
                }
				
			    break;
			    
        }
    }

    protected void CameraShake(int num)
    {
        if (cameraShake == CameraShakes.NONE)
        {
			return;
		}
		
		CameraController.Instance.Shake(cameraShake, num);
	}

    private void ChangeFactionAttitude(DynamicObject _thisGuy, DynamicObject _andThisGuy, FactionRelation _fRelation)
    {
		GameHandler.Instance.SetFactionRelation(_thisGuy.GetFaction(), _andThisGuy.GetFaction(), _fRelation);
		
	}
	
	
    /// <summary>
    /// Builds a unit vector from hitAngle measured from straight up toward +x: 0° points up, 90°
    /// right, and 45° gives (0.707, 0.707).
    /// </summary>
    protected virtual Vector3 HitDirection(DynamicObject hitObject)
    {
        Vector3 hitDir = Vector3.zero;
        hitDir.x = Mathf.Sin(hitAngle * Mathf.Deg2Rad);
        hitDir.y = Mathf.Cos(hitAngle * Mathf.Deg2Rad);

        switch(hitDirType)
        {
            case HitDirType.HITANGLE:
                if (owner)
                {
                    // Only targets past the owner's left bound edge are mirrored; targets within
                    // the owner's width are still pushed toward +x.
                    if (hitObject.transform.position.x < owner.transform.position.x - owner.GetComponent<MotionScript>().b.extents.x)
                    {
					    hitDir.x*=-1;
				    }
			    }
			    break;
		    case HitDirType.HITANGLE_FROMSELF:
			    if(hitObject.transform.position.x<transform.position.x){
					hitDir.x*=-1;
				}
			    break;
		    case HitDirType.HITANGLE_NOFLIP:
			    break;
		    case HitDirType.OUTWARD:
			    hitDir = (hitObject.transform.position-transform.position).normalized;
			    break;
	    }
	    return hitDir;
    }

    protected virtual Vector3 HitPosition(DynamicObject hitObject)
    {
        return collider.transform.position;
    }

    protected void DoShieldHit(DynamicObject hitObject)
    {
        if (ownerRecievesHitLag)
        {
			fromAbility.HitlagAnim(hitLagDuration);
            // Stopping before starting makes a new lag replace any running "Lock" rather than run
            // alongside it.
            owner.GetComponent<MotionScript>().StopCoroutine("Lock");
            owner.GetComponent<MotionScript>().StartCoroutine("Lock", hitLagDuration);
		}
	    // A blocked hit gives no knockback, only owner lag and the target's shield effect.
	    Vector3 consPos = HitPosition(hitObject);

        if (hitObject.shieldEffect != null)
        {
		    Instantiate(hitObject.shieldEffect, consPos, hitObject.shieldEffect.transform.localRotation);
        }
    }

    protected void DoKnockback(DynamicObject hitObject, bool shieldBroke)
    {
		CreatureScript hitCreature = hitObject.GetComponent<CreatureScript>();

        // A broken shield sends a zero-velocity, non-stunning MotionHit with the shieldBreak flag
        // set instead of normal knockback.
        if (shieldBroke)
        {
            if (hitCreature.gameObject.activeInHierarchy)
            {
                hitCreature.motion.StopCoroutine("GiveHit");
                hitCreature.motion.StartCoroutine("GiveHit", new MotionHit(hitLagDuration, Vector3.zero, false, shieldBroke));
			}
			if(ownerRecievesHitLag){
				fromAbility.HitlagAnim(hitLagDuration);
                owner.GetComponent<MotionScript>().StopCoroutine("Lock");
                owner.GetComponent<MotionScript>().StartCoroutine("Lock", hitLagDuration);
			}
			return;
		}
		
		if(hitObject.shielding)
        {
			DoShieldHit(hitObject);
			return;
		}
		
		if(hitEffectOnRecipient && hitObject.pushable)
        {
			CreateEffect(hitObject.transform.position);
		}else
        {
			CreateEffect(HitPosition(hitObject));
		}
		
		Vector3 hitDir = HitDirection(hitObject);

        if (hitObject.stunnable)
        {
            hitCreature.StopAllAbilities();
        }
		
		
		// Example: hitPower 10, hitScalingPower 0.5, target damage 40, handicap 2 gives 10 +
		// 0.5·40·1.2 = 34.
		float force = hitPower + hitScalingPower*hitObject.GetDamage()*(1f+hitObject.handicap*0.1f);
		
		float realLag = hitLagDuration;
		
		
		
		// Strong hits on stunnable targets lengthen lag by 0.003 s per unit of force above 25.
		// With force 34 and hitLagDuration 0.1 this gives 0.127. The 0.4 cap also clamps a larger
		// base hitLagDuration.
		if(ownerRecievesHitLag && hitObject.stunnable && force>25){
			realLag+=0.003f*(force-25);
		}
		if(realLag>0.4f){
			realLag=0.4f;
		}
		
		
		
		MotionHit mh = new MotionHit(realLag, (hitDir*force), hitStuns, shieldBroke);



        // Unity cannot start a coroutine on an inactive object, so the target is only sent the hit
        // while active.
        if (hitCreature.gameObject.activeInHierarchy)
        {
            hitCreature.motion.StopCoroutine("GiveHit");
            hitCreature.motion.StartCoroutine("GiveHit", mh);
		}
		if(ownerRecievesHitLag){
			fromAbility.HitlagAnim(realLag);
            owner.GetComponent<MotionScript>().StopCoroutine("Lock");
            owner.GetComponent<MotionScript>().StartCoroutine("Lock", realLag);
		}
		

	
	}

    virtual protected void CreateEffect(Vector3 hitPosition)
    {
        if (hitEffect != null)
        {
		    Instantiate(hitEffect, hitPosition, hitEffect.transform.localRotation);
        }
	}

    /// <summary>
    /// Returns whether the shield counts as broken after this hit, which DoKnockback uses to choose
    /// between a break, a block or normal knockback.
    /// </summary>
    protected bool DoDamage(DynamicObject hitObject, bool shieldBroke)
    {
        if (shieldBroke)
        {
            Dmg(hitObject);
			hitObject.creature.shieldAbility.BreakShield();
			GameHandler.Instance.PlayClip(hitSound, true);
			if(!instaShake)
            {
				CameraShake(camNum);
                CameraShake(hitObject.creature.camNum);
			}
		}
        else
        {
            if (hitObject.shielding)
            {
				GameHandler.Instance.PlayClip(Clip.SHIELDBLOCK);
				
				// A shield takes 10% of damage, so damage 20 costs it 2. If that empties it, the
				// full damage lands and true is returned.
				hitObject.HitShield(damage*0.1f);
                if (!hitObject.shielding)
                {
                    Dmg(hitObject);
				}
				return !hitObject.shielding;
            }
            else
            {
                // Indestructible targets get no sound, damage, disease or shake.
                if(!hitObject.indestructible)
                {
				    GameHandler.Instance.PlayClip(hitSound, true);

                    if(diseaseToGive){
						GiveDisease(hitObject);
					}
                    Dmg(hitObject);
					if (!instaShake)
                    {
						CameraShake(camNum);
                        CameraShake(hitObject.creature.camNum);
					}
				}
						
            }
		}
		
		return shieldBroke;
	}

    private void Dmg(DynamicObject hitObject)
    {
        DamageType dType = DamageType.STANDARD;

        // Hits without an ability, and hits from special abilities, deal SPECIAL damage.
        if (!fromAbility || fromAbility.specialAbility)
        {
			dType = DamageType.SPECIAL;
        }

        hitObject.GiveDamage(DmgAmount(), dType);
    }

    protected float DmgAmount()
    {
        // Only non-special abilities add the owner's extraDamage: damage 10 with extraDamage 3
        // deals 13.
        if (fromAbility && !fromAbility.specialAbility)
        {
			return damage + fromAbility.dynamicObject.extraDamage;
        }
		return damage;
	}

    void GiveDisease(DynamicObject _hitObject)
    {
	    if (_hitObject.unHittable)
        {
            return;
        }
	  
	
		DiseaseAbilityScript disease = diseaseToGive.GetComponent<DiseaseAbilityScript>();
	    // A target that already has this disease type has that instance refreshed: lifeTime resets
	    // and duration, damage and tick are copied from the prefab, so a second copy is never
	    // stacked.
	    DiseaseAbilityScript sickness = _hitObject.creature.HasDisease(disease.diseaseType);
	
	    if (sickness == null)
        {
		    BaseAbility diseaseAbility = ((GameObject)Instantiate(diseaseToGive, transform.position, Quaternion.identity)).GetComponent<BaseAbility>();
		    diseaseAbility.AttachTo(_hitObject.creature.gameObject, -1);
		    diseaseAbility.transform.parent = _hitObject.creature.gameObject.transform;
		    diseaseAbility.transform.localPosition = Vector3.zero;
        }
        else
        {
            sickness.lifeTime = 0;
            sickness.duration = disease.duration;
            sickness.damage = disease.damage;
            sickness.tick = disease.tick;
        }
	
    }
}
