/*
 * Runs a chain of melee attacks ("string"): a fresh press starts the first attack, and later
 * presses, each made inside the previous attack's continue window, start the next one. Each attack
 * starts timers for its hit boxes and an optional velocity push; UpdateAbility counts them down
 * and creates each one as its timer passes zero. Hitlag freezes all of these timers, and presses
 * made during it are remembered and replayed once the window opens. Ground friction and input are
 * changed for the whole chain, and StopAbility puts them back.
 */
using UnityEngine;


public class AtkStringAbilityScript : BaseAbility
{
	/// <summary>
	/// Settings for one attack in the chain; timings are in seconds of ability time (see
	/// DeltaTime).
	/// </summary>
	[System.Serializable]
	public class Atk
	{
		public string animName;
		public HitBoxCreationSettings[] hitBoxes;
		public Vector2 pushVelocity;
		public float doVelocityPushAfter = 0f;
		public bool doPushOnlyOnGround = false;
		public float stringCanContinueFrom;
	}

	/// <summary>
	/// Played in order; once the last entry has started, no further press can continue the chain.
	/// </summary>
	public Atk[] atkString;
		
	public GameObject startEffect;
	public Vector3 startEffectOffset;
		
	/// <summary>
	/// Index of the next attack to start, not the current one; StartAtk advances it and wraps it to
	/// 0 after the last entry.
	/// </summary>
	private int nowAtStringNum = 0;
	private float stringContinueTimer = 0f;
	private float[] hitBoxTimers;
	private float pushTimer = 0f;
	/// <summary>
	/// Set when a press arrives during hitlag or before the continue window opens, so the press is
	/// not lost.
	/// </summary>
	private bool buttonRemember = false;

    public Clip startSound;
		
		
		public bool reduceGroundFriction = false;

		public float canCancelFrom = 0f;
		public float canCancelTill = 0f;
		private float cancelTimer = 0f;
		private float oldFriction;
		
		public void Start()
		{
				canAirMove = true;
		}
		
    public override void UpdateAbility()
    {
				if (MeetsRequirements())
				{
					if (!isBeingUsed)
					{
						if (GetNewButton())
						{

							if (specialAbility)
							{
								DirectionToAim();
								motion.SetFaceDirection(direction);
							}
							else
								direction.x = motion.GetFaceDirection().x;
							
							nowAtStringNum = 0;
							cancelTimer = 0f;
							
							if (startEffect != null)
							{
								Vector3 mini = startEffectOffset;
								
								if (direction.x < 0)
									mini.x *= -1f;							
								
								GameObject punchEff = (GameObject) Object.Instantiate(startEffect, (motion.tf.position - new Vector3(0f, motion.c.bounds.extents.y))+mini, Quaternion.identity);
								punchEff.transform.parent = motion.tf;
							}
							
							GameHandler.Instance.PlayClip(startSound);
							
							StartAtk(0, false);
						}
						
						
						// Kept at zero while idle so AIUse and the remember-press check below
						// treat the chain as not continuable.
						stringContinueTimer = 0f;
					}
					else
					{
						
						if (pausedFor <= 0f)
						{
							cancelTimer += DeltaTime();
							
							// A canCancelFrom of zero or less turns cancelling off; both window
							// ends are exclusive.
							if (canCancelFrom > 0f)
							{
								if (cancelTimer > canCancelFrom && cancelTimer < canCancelTill)
								{
									if (ctrl.GetNewButtonBypass(button))
										StopAbility();
								}
							}
							
							// The window belongs to the attack that is playing, at index
							// nowAtStringNum - 1; at 0 the chain has wrapped or not started, so it
							// cannot continue.
							if (nowAtStringNum > 0 && atkString[nowAtStringNum - 1].stringCanContinueFrom > 0f)
							{
								stringContinueTimer += DeltaTime();
								
								if (stringContinueTimer >= atkString[nowAtStringNum - 1].stringCanContinueFrom)
								{
									if (NewButtonBypass() || buttonRemember)
									{
										StartAtk(nowAtStringNum, false);
										buttonRemember = false;
									}
								}
							}
						}
					}
				}
				
				
				// During hitlag only real Time.deltaTime is used, so the freeze length does not
				// depend on atkSpeed.
				if (isBeingUsed && pausedFor > 0f)
				{
					if (NewButtonBypass())
						buttonRemember = true;
			
					pausedFor -= Time.deltaTime;
					
					if (pausedFor <= 0f)
					{
						pausedFor = 0f;
						UnHitlagAnim();
					}
				}
				else
				{
					if (!isBeingUsed)
					{
						buttonRemember = false;
					}
					else
					{
						// Recovers the playing attack from the next-index counter; for a 3-attack
						// chain the counter is 0 after the third starts, which maps back to index
						// 2.
						int validStringNum = nowAtStringNum - 1;
						if (validStringNum < 0)
							validStringNum = atkString.Length-1;
						
						for (int i = 0; i < hitBoxTimers.Length; i++)
						{
							// Timers at zero or below are skipped, so each hit box is created
							// once, and a delay of 0 never creates it.
							if (hitBoxTimers[i] > 0f)
							{
								hitBoxTimers[i] -= DeltaTime();
							
								if (hitBoxTimers[i] <= 0f)
								{
									CreateHitBox(validStringNum, i);
								}
							}
						}
						
						
						
						
						
						if (pushTimer > 0f)
						{
							pushTimer -= DeltaTime();
							
							if (pushTimer <= 0f)
							{
								CreatePush(validStringNum);
							}
						}
						
						if (stringContinueTimer != 0f && NewButtonBypass())
							buttonRemember = true;
					}
				}
    }
		
		/// <summary>
		/// Normal abilities run faster with the owner's atkSpeed (1.5 makes a 0.3 s delay last 0.2
		/// s); special abilities ignore it.
		/// </summary>
		private float DeltaTime()
		{
			if (!specialAbility)
				return Time.deltaTime*dynamicObject.atkSpeed;
			
			return Time.deltaTime;
		}
		
		public override void HitlagAnim(float duration)
		{
			if (isBeingUsed)
			{
				motion.anim.HitlagAnim();
				
				paused = true;
				pausedFor = duration;
				
				// Children of this ability are the hit boxes parented in CreateHitBox, so they
				// freeze for the same time.
				foreach (Transform child in transform)
				{
					child.GetComponent<HitBoxScript>().pausedFor = pausedFor;
				}
			}
		}
		
    private void StartAtk(int stringNum, bool isCharged)
    {
				Atk at = atkString[stringNum];
			
				AbilityAnimMessage mesaage;
				mesaage = new AbilityAnimMessage();
				mesaage.animName = at.animName;
				mesaage.ability = this;
			
			
				if (!specialAbility)
				{
				// The animation is squeezed to match the faster timers: a 0.6 s clip at atkSpeed
				// 1.5 plays in 0.4 s.
				mesaage.duration = motion.anim.animation[at.animName].length / dynamicObject.atkSpeed;
				}
				
				motion.anim.PlayAbilityAnim(mesaage);
			
			
				// Replaces the previous attack's timers, so hit boxes of that attack that are
				// still pending are not created.
				hitBoxTimers = new float[at.hitBoxes.Length];
			
				for (int j = 0; j < at.hitBoxes.Length; j++)
				{
					hitBoxTimers[j] = at.hitBoxes[j].createHitBoxAfter;
				}

				pushTimer = at.doVelocityPushAfter;

				ctrl.CloseInput();
				
				isBeingUsed = true;
				stringContinueTimer = 0f;
				
				// Friction is saved only on the first attack; saving it later would store the
				// already reduced value. With 10, every attack runs at 3 until StopAbility
				// restores 10.
				if (reduceGroundFriction)
				{
					if (stringNum == 0)
						oldFriction = motion.m.groundFriction;
					motion.m.groundFriction = oldFriction * 0.3f;
				}
			
				nowAtStringNum++;
				if (nowAtStringNum >= atkString.Length)
					nowAtStringNum = 0;
    }
		
		public void CreateHitBox(int stringNum, int hitNum)
		{
			HitBoxCreationSettings sett = atkString[stringNum].hitBoxes[hitNum];
			
			// Hit box and effect are mirrored by direction.x, which UpdateAbility sets at the
			// start of the chain.
			GameObject hbox = (GameObject) Instantiate(sett.hitBox, motion.tf.position, Quaternion.identity);
			HitBoxScript hit = hbox.GetComponent<HitBoxScript>();
			
			
			Vector3 mini = new Vector3(sett.offset.x, sett.offset.y, 0f);
			if (direction.x < 0)
				mini.x *= -1f;
			
			hbox.transform.position += mini;
			
			hit.owner = owner;
			hit.fromAbility = this;

			if (!specialAbility)
			{
				hit.duration /= dynamicObject.atkSpeed;
			}


			hit.faction = owner.GetComponent<DynamicObject>().GetFaction();
			
			// Parenting makes the hit box follow hitlag pauses and get destroyed by StopAbility.
			hbox.transform.parent = transform;

				if (sett.effect!=null)
				{
					GameObject punchEff;
					
					// Spawned at the owner's feet; turned 180 degrees about Y when facing right,
					// unrotated when facing left.
					if (direction.x < 0)
						punchEff = (GameObject) Instantiate(sett.effect, motion.tf.position - new Vector3(0f, owner.collider.bounds.extents.y), Quaternion.identity);
					else
						punchEff = (GameObject) Instantiate(sett.effect, motion.tf.position - new Vector3(0f, owner.collider.bounds.extents.y), Quaternion.Euler(0, 180f, 0));
							
					punchEff.transform.parent = motion.tf;
				}
		}
		
		public void CreatePush(int stringNum)
		{
			// Skips the push only when it is ground-only and the owner is airborne.
			if ((atkString[stringNum].doPushOnlyOnGround && motion.onGround) || !atkString[stringNum].doPushOnlyOnGround)
			{
				Vector3 push = new Vector3(atkString[stringNum].pushVelocity.x, atkString[stringNum].pushVelocity.y, 0f);
						
				if (direction.x < 0)
					push.x *= -1;
						
				motion.SetVelocityWithRespect(push);
			}
		}
		
    public override void StopAbility()
    {
				// Removes hit boxes that still exist so they cannot hit after the chain ends.
				foreach (Transform child in transform)
				{
					Destroy(child.gameObject);
				}
				
				
				
				if (reduceGroundFriction)
				{
					motion.m.groundFriction = oldFriction;
				}
				
				
				hitBoxTimers = new float[0];
				
				pushTimer = 0f;

				buttonRemember = false;
				nowAtStringNum = 0;
				stringContinueTimer = 0f;
				
		ctrl.OpenInput();
				
				
				base.StopAbility();
    }
		
/// <summary>
/// Steers the AI while the chain runs, and presses the button once the continue window has started
/// counting, so the AI chains every attack that allows it.
/// </summary>
public override bool AIUse(AIBrainCapScript ai)
    {
				if (!isBeingUsed)
						return false;
				
				
				{
						if (usageAI.aimForTarget)
						{
								Vector2 dir;
								
								if (usageAI.usedFor == AIUsage.Use.ESCAPE)
								{
										dir = (motion.tf.position - ai.target.position).normalized;
								}
								else
								if (usageAI.usedFor == AIUsage.Use.RETURN_TO_STAGE)
								{
										int middleX = (int)(LevelScript.Instance.sizeX*0.5f);
										
										if (middleX > motion.tf.position.x)
											dir.x = 0.5f;
										else
											dir.x = -0.5f;
										
										dir.y = 0.5f;
								}
								else
								if (usageAI.usedFor == AIUsage.Use.CLIMB)
								{
										dir = Vector3.up;
								}
								else
									dir = (ai.target.position - motion.tf.position).normalized;
								
								ai.SetMoveAxis(dir);
						}
						else
						if (dirButton == "front")
						{
								ai.SetMoveAxis(new Vector2(motion.faceDirection.x, 0f));
						}
						else
						if (dirButton == "back")
						{
								ai.SetMoveAxis(new Vector2(motion.faceDirection.x*-1f, 0f));
						}
						else
						if (dirButton == "down")
						{
								ai.SetMoveAxis(new Vector2(0, -1));
						}
						else
						if (dirButton == "up")
						{
								ai.SetMoveAxis(new Vector2(0, 1));	
						}
						else
								ai.SetMoveAxis(Vector3.zero);
				}
				
				
				if (stringContinueTimer != 0f)
				{
					ai.SetNewButton(button, 1f);
				}
				
				return true;
    }
		
}


/// <summary>
/// Per-hit-box settings: prefab, offset for a right-facing owner (x is mirrored when facing left),
/// delay after the attack starts, and an optional effect.
/// </summary>
[System.Serializable]
public class HitBoxCreationSettings
{
	public GameObject hitBox;
	
	public Vector2 offset;
	
	public float createHitBoxAfter;
	
	public Vector2 projectileDirection = Vector2.right;

	public GameObject effect;
}
