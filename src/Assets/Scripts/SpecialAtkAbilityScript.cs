/*
 * Ability that plays a sequence of moves. Each move plays an animation, may spawn a visual effect
 * and self-knockback, and schedules its hit boxes by delay. UpdateAbility starts the sequence on a
 * new button press, counts down the current move's hit box timers, and advances to the next move
 * when nextMoveTimer runs out, stopping after the last one. CreateHit picks a creation path from
 * the component on the hit box prefab, and each created hit gets owner, fromAbility and faction
 * for BaseHit to resolve. HitlagAnim sets pausedFor, and while it is positive no timer advances.
 */
using UnityEngine;

public class SpecialAtkAbilityScript : BaseAbility {
	
    /// <summary>
    /// One step of the sequence. A duration of zero or less means the animation clip's own length
    /// is used.
    /// </summary>
    [System.Serializable]
    public class Move
    {
        public string animName;
        public float duration;
        public HitBoxCreationSettings[] hitBoxes;
        public GameObject visualEffect;
        public Vector2 effectOffset;
        public bool canStillAim;
        public bool turnEffectToAim;
        public Vector3 turnEffectToDirection;
        
        public float selfKnockback;
        

    }

    public Move[] moves;

    private BaseHit hit;
	
    
    
    protected float nextMoveTimer;
    
    
    /// <summary>
    /// One entry per hit box of the current move, holding its remaining delay; -1 marks one that
    /// has already fired.
    /// </summary>
    protected float[] hitBoxTimers;
	
    protected int nowAtMoveNum;

    public Clip sound;
    public Clip startSound;

    public bool canShootDown=false;
    public bool cloneCantUse=false;

    GameObject currentSpawner;

    public void Start()
    {
		canAirMove = true;
	}
	public override void UpdateAbility()
    {
	    if(MeetsRequirements() && !isBeingUsed && GetNewButton()){
		    StartAbility();
	    }
	    // The else-if means that during hit lag neither hit box nor move timers run, so a freeze
	    // delays the whole sequence.
	    if(pausedFor>0){
		    pausedFor -= Time.deltaTime;
		    if(pausedFor<=0f)
		    {
				pausedFor=0f;
				UnHitlagAnim();
		    }
	    }else
	    if(isBeingUsed){
				for(int i=0; i<hitBoxTimers.Length; i++)
				{
					if(hitBoxTimers[i]==-1)
						continue;
					
				    hitBoxTimers[i]-=Time.deltaTime;
				    if(hitBoxTimers[i]<=0){
					    CreateHit(nowAtMoveNum, i);
					    hitBoxTimers[i]=-1;
				    }
				}
		    	
			    if(nextMoveTimer>0){
				    nextMoveTimer-=Time.deltaTime;
				    if(nextMoveTimer<=0){
					    // Reaching the end of the last move ends the ability; otherwise the next
					    // move starts.
					    if(nowAtMoveNum+1 == moves.Length){
						    StopAbility();
					    }else{
						    StartMove(nowAtMoveNum+1);
					    }
				    }
				    
			    }
			    
		    
	    }
    }

    
    
	
	protected virtual void StartAbility(){
		DirectionToAim();
		motion.SetFaceDirection(direction);
		isBeingUsed=true;
		ctrl.CloseInput();
		
		GameHandler.Instance.PlayClip(startSound, true);
		
		StartMove(0);
  

		
		
	}
	public void StartMove(int num){
		
		nowAtMoveNum = num;
		
		if(moves[num].canStillAim){
			DirectionToAim();
		}

		// Rebuilt for every move. With createHitBoxAfter values 0 and 0.2, the first fires on the
		// next update and the second about 0.2 s later.
		hitBoxTimers = new float[moves[num].hitBoxes.Length];

        for (int headi = 0; headi < moves[num].hitBoxes.Length; headi++)
        {
		    hitBoxTimers[headi]=moves[num].hitBoxes[headi].createHitBoxAfter;
        }
			
		
		
		
		if(moves[num].visualEffect!=null){ // Own visual effect stuff
			
		    Vector3 effOffset = (Vector3)moves[num].effectOffset;
			// The effect is rotated 180° about y when facing right, and left unrotated with a
			// mirrored offset when facing left. It is placed at the owner's feet by subtracting
			// half the collider height.
			Quaternion quatter=Quaternion.Euler(0, 180, 0);
			if(direction.x<0){
				effOffset.x*=-1;
				quatter=Quaternion.Euler(0, 0, 0);
			}
			
			GameObject ob = Instantiate(moves[num].visualEffect, motion.tf.position-new Vector3(0, owner.collider.bounds.extents.y,0)+effOffset,   quatter  ) as GameObject;
			ob.transform.parent=motion.tf;
			
		}
		
		AbilityAnimMessage message;
		message = new AbilityAnimMessage();
		message.animName = moves[num].animName;
		message.duration = moves[num].duration;
		message.dontEndAbilityAtEndAnim = true;
		motion.anim.PlayAbilityAnim(message);
		if(message.duration <= 0)
			nextMoveTimer = motion.anim.animation[message.animName].length;
		else
			nextMoveTimer = message.duration;
		
		// Self-knockback pushes opposite to the aim and is doubled on the ground. With
		// selfKnockback 3 and direction (1,0), the ground adds (-6,0) and the air adds (-3,0).
		if(motion.onGround){
			motion.AddToVelocity(direction*-(moves[num].selfKnockback*2));
		}else{
			motion.AddToVelocity(direction*-(moves[num].selfKnockback));
		}
	}
	
	public virtual void CreateHit(int move, int num){
		GameHandler.Instance.PlayClip(sound, true);
		HitBoxCreationSettings moveScript = moves[move].hitBoxes[num];

        // The first matching component decides the path. A prefab matching none creates no hit,
        // but the sound and effect still play.
        if (moveScript.hitBox.GetComponent<GunShotScript>() != null)
		{
			ShootInstantShot(move, num);
        } else if (moveScript.hitBox.GetComponent<ProjectileScript>() != null)
        {
			ShootProjectile(move, num);
        } else if (moveScript.hitBox.GetComponent<HitBoxScript>() != null)
        {
			CreateHitBox(move, num);
        } else if (moveScript.hitBox.GetComponent<CreatureSpawnerScript>())
        {
			CreateCreatureSpawner(move, num);
        }
		

		
		
  
		Vector3 effectOffset = (Vector3)moveScript.offset;
		
		if(motion.faceDirection.x<0){
			effectOffset.x*=-1;
		}
			
		if(moveScript.effect!=null){
			
			GameObject ob;
			
			// turnEffectToAim points the effect's up axis along the aim. A fixed
			// turnEffectToDirection is mirrored in x when aiming left.
			if(moves[move].turnEffectToAim){
				
				ob = Instantiate(moveScript.effect, owner.transform.position+effectOffset, Quaternion.LookRotation(Vector3.forward, direction) ) as GameObject;
			}
            else if (moves[move].turnEffectToDirection != Vector3.zero)
			{
				Vector3 aim = moves[move].turnEffectToDirection;
                if (direction.x < 0)
                {
					aim.x *= -1;
				}
				ob = Instantiate(moveScript.effect, owner.transform.position + effectOffset, Quaternion.LookRotation(Vector3.forward, aim)) as GameObject;
			}
			else
			{
				ob = Instantiate(moveScript.effect, owner.transform.position+effectOffset, moveScript.effect.transform.localRotation ) as GameObject;
			}
			ob.transform.parent=owner.transform;
		}
		

	}

    public virtual void CreateCreatureSpawner(int move, int num)
    {
		HitBoxCreationSettings moveScript = moves[move].hitBoxes[num];
		Vector3 effectOffset = (Vector3)moveScript.offset;
		if(motion.faceDirection.x<0){
			effectOffset.x*=-1;
		}
		Vector3 pos = this.transform.position + effectOffset;

        // The grid cell comes from adding 0.5 and truncating. Nothing spawns outside the level or
        // inside a solid block.
        if (!LevelScript.Instance.IsLegal((int)(pos.x+0.5f), (int)(pos.y+0.5f)) || LevelScript.Instance.GetSolidBlock((int)(pos.x + 0.5f), (int)(pos.y + 0.5f)))
        {
			return;
        }
		
		// A single spawner is kept; later calls re-Activate it at the new position instead of
		// creating another.
		if(!currentSpawner){
			currentSpawner = Instantiate(moveScript.hitBox, this.transform.position, this.transform.rotation) as GameObject;
        }
        CreatureSpawnerScript hbs = currentSpawner.GetComponent<CreatureSpawnerScript>();
        hbs.Activate(owner, pos);
	}

	public void CreateHitBox(int move, int num){
		HitBoxCreationSettings moveScript = moves[move].hitBoxes[num];
		GameObject create = Instantiate(moveScript.hitBox, owner.transform.position, Quaternion.identity) as GameObject;
		HitBoxScript hbs = create.GetComponent<HitBoxScript>();
		Vector3 effectOffset = (Vector3)moveScript.offset;
		
		if(motion.faceDirection.x<0){
			effectOffset.x*=-1;
		}
		create.transform.position+=effectOffset;
		
		
		hbs.owner=owner;
		hbs.fromAbility=this;
		hbs.faction = owner.GetComponent<DynamicObject>().GetFaction();
		
		// Parenting to the ability lets HitlagAnim extend this hit box's duration and lets
		// StopAbility destroy it.
		create.transform.parent=transform;
		
		
		
		// Kept so MeetsRequirements can block reuse while this hit still exists.
		hit=hbs;
		
		if(hbs.internalEffect!=null && moves[move].turnEffectToAim){
			Transform t = hbs.internalEffect.transform;
			
			// Aiming left mirrors the internal effect by negating its local x scale and x
			// position.
			if(direction.x<0){
				t.localScale=new Vector3(t.localScale.x*-1, t.localScale.y, t.localScale.z);
				t.localPosition = new Vector3(t.localPosition.x*-1, t.localPosition.y, t.localPosition.z);
			}
		}
		
		
	}
	
	
	
    private void ShootInstantShot(int move, int num)
    {
		HitBoxCreationSettings moveScript = moves[move].hitBoxes[num];

		Vector3 pos = partTransform.position;
		
		
		
		pos +=(Vector3)moveScript.offset;
		pos.z=0;

		GameObject ob = Instantiate(moveScript.hitBox, pos, this.transform.rotation) as GameObject;
		ob.transform.parent = this.transform;
		GunShotScript shot =ob.GetComponent<GunShotScript>();
		shot.owner=owner;
		shot.fromAbility = this;
		shot.faction = owner.GetComponent<DynamicObject>().GetFaction();
		// Shot runs right away, after which the object is destroyed.
		shot.Shot(direction.normalized);
        Destroy(ob);
	}
	private void ShootProjectile(int move, int num)
    {

		
		
		HitBoxCreationSettings moveScript = moves[move].hitBoxes[num];

		Vector3 pos;
		
		if(partTransform){
			pos = partTransform.position;
		}else{
			pos = motion.tf.position;
		}
		
	
		Vector3 effectOffset = (Vector3)moveScript.offset;
	    if(direction.x<0){
		    effectOffset.x*=-1;
	    }
	    pos+=effectOffset;
		pos.z=0;
		GameObject ob = Instantiate(moveScript.hitBox, pos, moveScript.hitBox.transform.localRotation) as GameObject;
		ProjectileScript proj =ob.GetComponent<ProjectileScript>();
		Vector2 proj_direction = moveScript.projectileDirection;
		
		if(direction.x<0){
			proj_direction.x *=-1;
		}

        // Airborne with downward input forces y to -1, so (1,0) becomes (1,-1), normalized to
        // about (0.707,-0.707).
        if (canShootDown && !motion.onGround)
        {
            if (ctrl.GetMoveAxisBypass().y < 0)
            {
                proj_direction.y = -1;
            }
		}
		
		proj.faction = owner.GetComponent<DynamicObject>().GetFaction();
		proj.direction = proj_direction.normalized;
		proj.owner=owner;
		proj.fromAbility = this;
		
		// Projectiles are not parented to the ability, so StopAbility does not destroy them.
		hit=proj;
		
		
		if(proj.internalEffect!=null && moves[move].turnEffectToAim){
		
			Transform t = proj.internalEffect.transform;
			
			if(direction.x<0){
				t.localScale=new Vector3(t.localScale.x*-1, t.localScale.y, t.localScale.z);
				t.localPosition = new Vector3(t.localPosition.x*-1, t.localPosition.y, t.localPosition.z);
			}
			
		}
	}
	
	public override void HitlagAnim(float duration){
		if(isBeingUsed)
        {
		    motion.anim.PauseRotatingBodyPart(true);
		    motion.anim.HitlagAnim();
		    paused=true;
		    pausedFor=duration;

            // Child hit boxes get their duration extended by the pause, so they do not expire
            // during the freeze.
            foreach (Transform o in transform)
            {
			    if(o.GetComponent<HitBoxScript>()!=null){
				    o.GetComponent<HitBoxScript>().duration+=pausedFor;
			    }
            }
			
		}
		
	}
	public override bool AIUse(AIBrainCapScript brain) {
		if(!isBeingUsed)
			return false;
		// On the last move with every hit box fired, the AI is told true; otherwise the decision
		// falls to the base class.
		if(nowAtMoveNum>=moves.Length-1){
			bool proceed=true;
			for(int i=0; i<hitBoxTimers.Length; i++){
				if(hitBoxTimers[i]!=-1){
					proceed = false;
				}
			}
			if(proceed){
				return true;
			}
		}
		return base.AIUse(brain);
	}
    public override void UnHitlagAnim()
    {
	    motion.anim.PauseRotatingBodyPart(false);
		base.UnHitlagAnim();
	}

    public override void StopAbility() {
        
		
            // Destroys every child of this ability, including hit boxes made by CreateHitBox and
            // any instant shot still present.
            foreach (Transform o in transform)
            {
			    Destroy(o.gameObject);
            }
		
		
		base.StopAbility();
	}
    public override bool MeetsRequirements()
    {
        // Blocks use while a singleOneAtTime hit is alive, while a spawner exists, or for clones
        // when cloneCantUse is set.
        if (hit != null && hit.singleOneAtTime)
        {
		    return false;
	    }
        if (currentSpawner)
        {
			return false;
        }
		if(this.dynamicObject.clone && cloneCantUse){
			return false;
		}
		return base.MeetsRequirements();
    }
    public override void Detach()
    {
        // The spawner's minions are destroyed along with the ability.
        if(currentSpawner){
            currentSpawner.GetComponent<CreatureSpawnerScript>().DestroyMinions();
		}
		base.Detach();
    }
}
