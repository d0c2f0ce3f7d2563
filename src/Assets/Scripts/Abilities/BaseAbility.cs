/*
 * Base component for abilities that are attached to a creature and driven by its controller or AI
 * brain. AttachTo caches the owner's control, motion, creature and dynamic-object components and
 * registers the ability, and Detach undoes that in the opposite order. Activation checks join a
 * button with a direction rule given as a string, in held or new-press and normal or bypass forms.
 * Subclasses override UpdateAbility, HitlagAnim and StopAbility, while the AI side picks abilities
 * by usage and distance, presses their button and steers the move axis while they run.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaseAbility : MonoBehaviour
{
		/// <summary>
		/// Inspector data telling the AI when to pick this ability and how to steer it.
		/// </summary>
		[System.Serializable]
		public class AIUsage
		{
			public enum Use
			{
					ATTACK,
					ESCAPE,
					RETURN_TO_STAGE,
					CLIMB,
					DEFENCE,
			}
			
			public bool useDecisional = true;
			public bool useSituational = true;
			
			
			public Use[] use = new Use[1];
			
			/// <summary>
			/// Distance band read by SituationalFit (ends inclusive) and InRange (ends exclusive).
			/// </summary>
			public float approxMax;
			
			public float approxMin;
			
			/// <summary>
			/// Written by AIActivateFor and read by AIUse, so steering keeps the purpose that
			/// started the ability.
			/// </summary>
			[HideInInspector]
			public Use usedFor;
			
			public bool aimForTarget;
			public float deviation;
			
			public MainDirection situationalDir;
		}

    /// <summary>
    /// Checked in MeetsRequirements; OnceInAir blocks the ability once onceInAirUsed is true, a
    /// flag this class only reads.
    /// </summary>
    public enum Usability
    {
			worksAnyway,
			onlyOnGround,
			onlyInAir,
			OnceInAir,
    }

    protected GameObject owner;

    [HideInInspector]
    public ControlScript ctrl;
    [HideInInspector]
    public MotionScript motion;
    [HideInInspector]
    public CreatureScript creature;
    [HideInInspector]
    public DynamicObject dynamicObject;
		
		public Button button = Button.attack;
    public string dirButton;
    public bool alwaysUpdate;

    public GameObject ability3DGraphic;
    public bool specialAbility;
    public Texture specialAbilityIcon;
    public int SASlotNum;
    public int abilitySlotNum;

    public Aim aim;
    protected Vector2 direction;
    public Usability usability;
    public AIUsage usageAI;	

    [HideInInspector]
    public bool onceInAirUsed;
		
		[HideInInspector]
		public bool isBeingUsed;
		
		[HideInInspector]
		public Transform partTransform;
		[HideInInspector]
		public BodyPartScript bodypart;


	//here is what the ability does
	public string description;	
	
    [HideInInspector]
    public bool canAirMove;
    public bool isSafeToAttackWithNearEdge = true;

    [HideInInspector]
    public bool paused;
    protected float pausedFor = 0f;


    /// <summary>
    /// -1 means no slot; Detach and AttachTo test against it.
    /// </summary>
    void Awake()
    {
        SASlotNum = -1;
        abilitySlotNum = -1;
    }

    public virtual void UpdateAbility()
    {

    }
		
		public virtual void HitlagAnim(float duration)
		{

		}
		
		/// <summary>
		/// Clears any remaining freeze time as well as the pause flag.
		/// </summary>
		public virtual void UnHitlagAnim()
		{
			motion.anim.UnHitlagAnim();
			paused = false;
			pausedFor = 0;
		}

    /// <summary>
    /// The button must be held, unless it is Button.none, in which case only the direction rule
    /// counts. The rules are: "" needs a neutral stick, "any" accepts any stick, "front" and "back"
    /// compare the stick's x sign with the facing, and "up" and "down" use the y sign. Facing x = 1
    /// with stick x = -0.3 passes "back" and fails "front". An unknown string always fails.
    /// </summary>
    public bool GetButton()
    {
				if (button != Button.none && !ctrl.GetButton(button))
            return false;

        switch (dirButton)
        {
				case "":
            return (ctrl.GetMoveAxis().x == 0f && ctrl.GetMoveAxis().y == 0f);
				case "any":
            return true;
				case "front":
            return ((ctrl.GetMoveAxis().x > 0f && motion.GetFaceDirection().x > 0f) || (ctrl.GetMoveAxis().x < 0f && motion.GetFaceDirection().x < 0f));
				case "back":
            return ((ctrl.GetMoveAxis().x < 0f && motion.GetFaceDirection().x > 0f) || (ctrl.GetMoveAxis().x > 0f && motion.GetFaceDirection().x < 0f));
				case "up":
            return (ctrl.GetMoveAxis().y > 0f);
				case "down":
            return (ctrl.GetMoveAxis().y < 0f);
        }

        return false;
    }

    /// <summary>
    /// Same rules as GetButton, but reads the bypass inputs; AtkStringAbilityScript polls these
    /// after StartAtk calls ctrl.CloseInput.
    /// </summary>
    public bool GetButtonBypass()
    {
				if (button != Button.none && !ctrl.GetButtonBypass(button))
            return false;

        switch (dirButton)
        {
				case "":
            return (ctrl.GetMoveAxisBypass().x == 0f && ctrl.GetMoveAxisBypass().y == 0f);
				case "any":
            return true;
				case "front":
            return ((ctrl.GetMoveAxisBypass().x > 0f && motion.GetFaceDirection().x > 0f) || (ctrl.GetMoveAxisBypass().x < 0f && motion.GetFaceDirection().x < 0f));
				case "back":
            return ((ctrl.GetMoveAxisBypass().x < 0f && motion.GetFaceDirection().x > 0f) || (ctrl.GetMoveAxisBypass().x > 0f && motion.GetFaceDirection().x < 0f));
				case "up":
            return (ctrl.GetMoveAxisBypass().y > 0f);
				case "down":
            return (ctrl.GetMoveAxisBypass().y < 0f);
        }

        return false;
    }

    /// <summary>
    /// Same rules, but the button must be newly pressed; the stick only needs to be in position at
    /// that moment.
    /// </summary>
    public bool GetNewButton()
    {
				if (button != Button.none && !ctrl.GetNewButton(button))
            return false;

        switch (dirButton)
        {
				case "":
            return (ctrl.GetMoveAxis().x == 0f && ctrl.GetMoveAxis().y == 0f);
				case "any":
            return true;
				case "front":
            return ((ctrl.GetMoveAxis().x > 0f && motion.GetFaceDirection().x > 0f) || (ctrl.GetMoveAxis().x < 0f && motion.GetFaceDirection().x < 0f));
				case "back":
            return ((ctrl.GetMoveAxis().x < 0f && motion.GetFaceDirection().x > 0f) || (ctrl.GetMoveAxis().x > 0f && motion.GetFaceDirection().x < 0f));
				case "up":
            return (ctrl.GetMoveAxis().y > 0f);
				case "down":
            return (ctrl.GetMoveAxis().y < 0f);
        }

        return false;
    }
		
    /// <summary>
    /// Bypass form of GetNewButton, used for presses while the ability has input closed.
    /// </summary>
    public bool NewButtonBypass()
    {
				if (button != Button.none && !ctrl.GetNewButtonBypass(button))
            return false;

        switch (dirButton)
        {
				case "":
            return (ctrl.GetMoveAxisBypass().x == 0f && ctrl.GetMoveAxisBypass().y == 0f);
				case "any":
            return true;
				case "front":
            return ((ctrl.GetMoveAxisBypass().x > 0f && motion.GetFaceDirection().x > 0f) || (ctrl.GetMoveAxisBypass().x < 0f && motion.GetFaceDirection().x < 0f));
				case "back":
            return ((ctrl.GetMoveAxisBypass().x < 0f && motion.GetFaceDirection().x > 0f) || (ctrl.GetMoveAxisBypass().x > 0f && motion.GetFaceDirection().x < 0f));
				case "up":
            return (ctrl.GetMoveAxisBypass().y > 0f);
				case "down":
            return (ctrl.GetMoveAxisBypass().y < 0f);
        }

        return false;
    }

    /// <summary>
    /// The SA slot is freed before the creature reference is cleared, because freeing it needs that
    /// reference.
    /// </summary>
    public virtual void Detach()
    {
        creature.abilities.Remove(this);
        if (specialAbility && SASlotNum != -1)
            creature.FreeSASlot(SASlotNum);

        SASlotNum = -1;
        abilitySlotNum = -1;

        owner = null;

        transform.parent = null;

        ctrl = null;
        motion = null;
        creature = null;
        dynamicObject = null;

        enabled = false;
    }

    public virtual void AttachedInit(GameObject _owner)
    {
        owner = _owner;

        transform.parent = _owner.transform;
        ctrl = _owner.GetComponent<ControlScript>();
        motion = _owner.GetComponent<MotionScript>();
        creature = _owner.GetComponent<CreatureScript>();
        dynamicObject = _owner.GetComponent<DynamicObject>();

        enabled = true;
    }

    /// <summary>
    /// AttachedInit must run first because it sets creature; the index returned by abilities.Add
    /// becomes abilitySlotNum and links the SA slot.
    /// </summary>
    public virtual void AttachTo(GameObject _owner, int SASlot)
    {
        AttachedInit(_owner);

        abilitySlotNum = creature.abilities.Add(this);

        if (specialAbility && SASlot != -1)
            creature.SetSASlot(abilitySlotNum, SASlot);
    }

    public virtual void StopAbility()
    {
				// Restores the normal animation speed only if a freeze was still running.
				if (pausedFor > 0f)
				{
					UnHitlagAnim();
				}
		
				paused = false;
				pausedFor = 0f;
				
				StopAllCoroutines();
				
				isBeingUsed = false;
				
				motion.anim.ReturnToMotionBasedAnim();
				
				ctrl.OpenInput();
    }

    public virtual bool MeetsRequirements()
    {
        // A time scale of zero blocks every ability.
        if (Time.timeScale == 0f)
            return false;

				if (usability == Usability.onlyOnGround && !motion.onGround)
            return false;

				if (usability == Usability.onlyInAir && motion.onGround)
            return false;

				if (usability == Usability.OnceInAir && onceInAirUsed)
            return false;

        return true;
    }

    public void DirectionToAim()
    {
				// "four" uses the normalized stick, or the facing when the stick is neutral.
				// "hori" and "front" set only x, and "vert" sets only y (up when neutral), so the
				// other component keeps its previous value. Any other aim leaves direction
				// unchanged.
				if (aim == Aim.four)
				{
	        direction = ctrl.GetMoveAxisBypass().normalized;
					if (direction == Vector2.zero)
						direction = motion.faceDirection;
				}
        else
				if (aim == Aim.hori)
				{
	        direction.x = ctrl.GetMoveAxisBypass().normalized.x;
					if (direction.x == 0f)
						direction.x = motion.faceDirection.x;
				}
        else
				if (aim == Aim.front)
            direction.x = motion.faceDirection.x;
        else
				if (aim == Aim.vert)
				{
            direction.y = ctrl.GetMoveAxisBypass().normalized.y;
					if (direction.y == 0f)
						direction.y = 1f;
				}
    }

    public virtual bool SituationalFit(Transform target)
    {
        Vector2 pos = target.transform.position;
        Vector2 myPos = motion.tf.position;
				Bounds bounds = motion.b;
				
				float dist = (myPos-pos).magnitude;
				// A target outside the distance band never fits.
				if (dist > usageAI.approxMax || dist < usageAI.approxMin)
					return false;
				
				MainDirection dir = usageAI.situationalDir;
				
				// The target must lie past the edge of the owner's bounds, not just past its
				// center: with x = 0, extents.x = 0.5 and facing right, a target at x = 0.4 fails
				// FRONT. Other directions fit once the distance passes.
				if (dir == MainDirection.UP)
				{
						return pos.y > myPos.y + bounds.extents.y;
				}
				else
				if (dir == MainDirection.DOWN)
				{
						return pos.y < myPos.y - bounds.extents.y;
				}
				else
				if (dir == MainDirection.FRONT)
				{
						if (motion.faceDirection.x > 0f)
						{
								return pos.x > myPos.x + bounds.extents.x;
						}
						else
						{
								return pos.x < myPos.x - bounds.extents.x;
						}
				}
				else
				if (dir == MainDirection.BACK)
				{
						if (motion.faceDirection.x > 0f)
						{
								return pos.x < myPos.x - bounds.extents.x;
						}
						else
						{
								return pos.x > myPos.x + bounds.extents.x;
						}
				}
				
				return true;
    }
		
		public bool InRange(float distance)
		{
				// A negative distance always counts as in range.
				if (distance < 0f)
					return true;
				
				return (distance < usageAI.approxMax && distance > usageAI.approxMin);
		}

    /// <summary>
    /// A used OnceInAir ability is refused for every purpose.
    /// </summary>
    public bool AICanUseFor(AIUsage.Use forThis)
    {
			if (usability == Usability.OnceInAir && onceInAirUsed)
				return false;

			for (int i = 0; i < usageAI.use.Length; i++)
			{
					if (forThis == usageAI.use[i])
							return true;
			}
				
			return false;
    }

    public virtual bool AIUse(AIBrainCapScript brain)
    {
        if (!isBeingUsed)
            return false;

        AI(brain, usageAI.usedFor, false);

        return true;
    }
	
    public virtual void AIActivateFor(AIBrainCapScript ai, AIUsage.Use forThis)
    {
        // Does nothing while the ability runs, so the button is not pressed again and usedFor is
        // not overwritten.
        if (isBeingUsed)//is already activated
            return;

				if (SASlotNum != -1)
					creature.SetActiveSASlot(SASlotNum); //SAS abilities
		
        AI(ai, forThis, true);
		
        ai.SetNewButton(button, 1f);
        usageAI.usedFor = forThis;
    }
		
		/// <summary>
		/// activate is true on the first call from AIActivateFor and false on later calls from
		/// AIUse.
		/// </summary>
		private void AI(AIBrainCapScript ai, AIUsage.Use forThis, bool activate)
		{
				if (usageAI.aimForTarget && ai.target != null)
				{
						Vector2 dir = (ai.target.position - motion.tf.position).normalized;
						
						// Each component gets uniform noise in [-deviation/2, deviation/2]; with
						// 0.4 that is ±0.2 before renormalizing.
						dir += new Vector2(-usageAI.deviation*0.5f + Random.value*usageAI.deviation, -usageAI.deviation*0.5f + Random.value*usageAI.deviation);
						dir = dir.normalized;

						{
								// These purposes replace the aimed direction, so the deviation
								// only affects other purposes.
								if (forThis == AIUsage.Use.ESCAPE)
								{
										dir = (motion.tf.position - ai.target.position).normalized;
								}
								else
								if (forThis == AIUsage.Use.RETURN_TO_STAGE)
								{
									// The brain's stayAliveAdvice is preferred when it is nonzero;
									// otherwise the AI heads for the level's horizontal middle.
									if (ai.stayAliveAdvice != Vector2.zero)
									{
										dir = ai.stayAliveAdvice.normalized;
									}
									else
									{
										int middleX = (int)(LevelScript.Instance.sizeX*0.5f);
										
										if (middleX > motion.tf.position.x)
											dir.x = 0.5f;
										else
											dir.x = -0.5f;
										
										// Stops climbing within 10 units of the level's top edge.
										if (motion.tf.position.y > LevelScript.Instance.sizeY - 10)
											dir.y = 0f;
										else
										dir.y = 0.5f;
									}
								}
								else
								if (forThis == AIUsage.Use.CLIMB)
								{
										dir = Vector3.up;
								}

								ai.SetMoveAxis(dir);
						}
				}
				else
				{
						if (!activate && forThis == BaseAbility.AIUsage.Use.ATTACK)
						{
								if (!motion.lvl.IsAboveGround(motion.tf.position))
								{
									ai.SetMoveAxis(new Vector2(motion.tf.position.x > motion.lvl.sizeX/2 ? -1 : 1, 0f));
								}
						}


						// Holds the stick in the direction dirButton requires, so GetButton checks
						// keep passing while the AI drives.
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
		}
}
