using UnityEngine;

/// <summary>
/// Adds flat stat modifiers on attach and removes them on detach. GiveStats and TakeStats must stay
/// exact mirrors so stats return to their earlier values.
/// </summary>
public class StatAbilityScript : BaseAbility {
	public float addGroundSpeed;			// Amount to add to maximum ground speed
	public float addGroundControl;			// Amount to add to ground acceleration
	public float addAirSpeed;				// Amount to add to max speed in the air
	public float addAirControl;				// Amount to add to air acceleration
	public int addAirJumps;				// Amount to add to air jump amount
	public float addJumpVelocity;			// Amount ot add to JumpVelocity
	public float addShieldLife;			// Amount of life to add to shield
	public int addDamage;					// Amount of damage to extraDamage-variable
	public int addDefence;					// Amount of defence to minusDamage-variable
	public int addStabDamage;
	public float addWeight;				// Amount to add to maximum Falling Speed (which is basically Weight)

    public float addMovementSpeed;

    public float addAttackSpeed;

	public bool redPoisonImmunity=false; 	// Do we give redPoisonImmunity
	public bool negateShieldDamage=false; 	// Do we give negateShieldDamage


    public StatAbilityScript()
    {
		
	}

    public void GiveStats()
    {
		motion.m.maxMoveSpeed+= addGroundSpeed;
		motion.m.groundAcc+= addGroundControl;
		motion.m.maxAirMoveSpeed+= addAirSpeed;
		motion.m.airAcc+= addAirControl;
		motion.m.airJumpsAmount+= addAirJumps;
		motion.m.jumpStartVelocity+= addJumpVelocity;
		// Shield life changes through its setter rather than directly.
		dynamicObject.SetFullShieldLife(dynamicObject.GetFullShieldLife() + addShieldLife);
		dynamicObject.extraDamage += addDamage;
		dynamicObject.minusDamage += addDefence;
        dynamicObject.atkSpeed += addAttackSpeed;
		// Flags are only switched on here. TakeStats switches them off.
		if(redPoisonImmunity)
			dynamicObject.redPoisonImmunity = redPoisonImmunity;
		if(negateShieldDamage)
			dynamicObject.negateShieldDamage = negateShieldDamage;
		motion.m.maxFallingSpeed+= addWeight;
        motion.m.movementSpeedModifier += addMovementSpeed;
	}

    public void TakeStats()
    {
        motion.m.maxMoveSpeed -= addGroundSpeed;
		motion.m.groundAcc-= addGroundControl;
		motion.m.maxAirMoveSpeed-= addAirSpeed;
		motion.m.airAcc-= addAirControl;
		motion.m.airJumpsAmount-= addAirJumps;
		motion.m.jumpStartVelocity-= addJumpVelocity;
		dynamicObject.SetFullShieldLife(dynamicObject.GetFullShieldLife() - addShieldLife);
		dynamicObject.extraDamage -= addDamage;
		dynamicObject.minusDamage -= addDefence;
        dynamicObject.atkSpeed -= addAttackSpeed;
		if(dynamicObject.redPoisonImmunity && redPoisonImmunity)
			dynamicObject.redPoisonImmunity = false;
		if(dynamicObject.negateShieldDamage && negateShieldDamage)
			dynamicObject.negateShieldDamage = false;
		motion.m.maxFallingSpeed-= addWeight;
        motion.m.movementSpeedModifier -= addMovementSpeed;
	}

    public override void Detach()
    {
		if(!dynamicObject.dummy){
			// This condition must match the one in AttachedInit so stats are taken only where they
			// were given. Dummies never get them, and a non-human non-clone needs an
			// AIBrainCapScript.
			if(dynamicObject.human || dynamicObject.GetComponent<AIBrainCapScript>().aiType==AIBrainCapScript.AIType.FIGHTER || redPoisonImmunity || dynamicObject.clone){
				TakeStats();
			}
		}
        base.Detach();
    }
    public override void AttachedInit(GameObject _owner)
    {
		base.AttachedInit(_owner);
		if(dynamicObject.dummy){
			return;
		}
		if(dynamicObject.human || dynamicObject.GetComponent<AIBrainCapScript>().aiType==AIBrainCapScript.AIType.FIGHTER || redPoisonImmunity || dynamicObject.clone){
			GiveStats();
		}
		
	}
}
