/*
 * Runs a dash as a small state machine. It is in START while the DashStart coroutine locks motion
 * for the startup time and picks a direction, DASH while velocity is driven for dashDuration and
 * timed hitboxes fire, END for endDuration of follow-through, and NONE after StopAbility.
 * UpdateAbility advances the timers each frame and freezes them during hitlag. Interval effects
 * spawn repeatedly while the state matches their inState. Those effects, along with hitboxes and
 * attached effects parented to this transform, are destroyed when the dash ends or stops. Fall
 * speed, broadcasts and land effects changed for the dash are restored in DashEndStart or
 * StopAbility.
 */
using System;
using System.Collections;
using UnityEngine;

public class DashAbilityScript : BaseAbility
{
	public enum State
	{
		NONE,
		START,
		DASH,
		END
	}

	[Serializable]
	public class IntervalEffect
	{
		/// <summary>
		/// How an interval effect is placed: random full rotation at the body, random yaw at the
		/// feet, or parented to the animated body with random yaw.
		/// </summary>
		public enum EffectCreation
		{
			RANDOM_ROT,
			FEET_ALIGNED_RANDOM_ROT,
			ROTATION_ALIGNED_ATTACHED
		}

		public GameObject effect;

		public float interval;

		public IntervalEffect.EffectCreation effectCreation;

		public DashAbilityScript.State inState;
	}

	public enum TurnBodyTo
	{
		NONE,
		VELOCITY,
		DIRECTION
	}

	public string preAnimName;

	public string animName;

	public string postAnimName;

	public float startUpDuration;

	public float dashDuration;

	public float endDuration;

	public bool holdPosAtEnd;

	public bool canControlSpeed;

	public float controlAcc;

	public float distance;

	public bool teleport;

	public float followThrough;

	public bool keepSpeed;

	public bool effectedByGravity;

	public bool effectedByGravityAtEnd = true;

	/// <summary>
	/// A negative value replaces the motion's max falling speed during the dash; zero or above
	/// leaves it unchanged, and the old value is kept in originalFallSpeed.
	/// </summary>
	public float setDashFallSpeed;

	private float originalFallSpeed;

	public float rotSpeed;

	public bool turnFaceDirection;

	public HitBoxCreationSettings[] hitBoxes;

	public bool hitboxInDashDirection;

	/// <summary>
	/// One countdown per entry of hitBoxes; -1 marks one that has already fired, so each hitbox
	/// spawns once per dash.
	/// </summary>
	private float[] hitBoxTimers;

	/// <summary>
	/// Countdown for the current state: dashDuration in DASH, endDuration in END.
	/// </summary>
	private float dashTimer;

	public Clip sound;

	public Clip startSound;

	public GameObject startEffect;

	public bool scaleAnimToDuration;

	public DashAbilityScript.IntervalEffect[] intervalEffects;

	private GameObject[] intervalEffectObj;

	/// <summary>
	/// Dash speed, distance / dashDuration, reapplied every frame when keepSpeed is set.
	/// </summary>
	private float speed;

	public DashAbilityScript.TurnBodyTo turnBodyTo;

	private DashAbilityScript.State state;

	public override void UpdateAbility()
	{
		if (this.GetNewButton() && base.MeetsRequirements() && !this.isBeingUsed)
		{
			base.StartCoroutine(this.DashStart());
		}
		// During START the DashStart coroutine owns the motion, so nothing here runs until Dash
		// switches the state to DASH.
		if (this.isBeingUsed && this.state != DashAbilityScript.State.START)
		{
			if (this.turnBodyTo == DashAbilityScript.TurnBodyTo.DIRECTION)
			{
				this.motion.anim.RotBody(this.direction);
			}
			else if (this.turnBodyTo == DashAbilityScript.TurnBodyTo.VELOCITY)
			{
				if (this.motion.GetVelocity() == Vector2.zero)
				{
					this.motion.anim.RotBody(this.direction);
				}
				else
				{
					this.motion.anim.RotBody(this.motion.GetVelocity());
				}
			}
			// While hitlag is active every timer is frozen; when it runs out the animation resumes
			// and ticking picks up on the next frame.
			if (this.pausedFor > 0f)
			{
				this.pausedFor -= Time.deltaTime;
				if (this.pausedFor <= 0f)
				{
					this.pausedFor = 0f;
					base.UnHitlagAnim();
				}
			}
			else
			{
				this.dashTimer -= Time.deltaTime;
				if (this.state == DashAbilityScript.State.DASH)
				{
					for (int i = 0; i < this.hitBoxTimers.Length; i++)
					{
						if (this.hitBoxTimers[i] >= 0f)
						{
							this.hitBoxTimers[i] -= Time.deltaTime;
							if (this.hitBoxTimers[i] <= 0f)
							{
								this.CreateHitBox(i);
								this.hitBoxTimers[i] = -1f;
							}
						}
					}
					if (this.dashTimer <= 0f)
					{
						this.DashEndStart();
					}
				}
				else if (this.state == DashAbilityScript.State.END)
				{
					if (this.dashTimer <= 0f)
					{
						this.StopAbility();
					}
				}
				if (this.state == DashAbilityScript.State.DASH)
				{
					Vector2 moveAxisBypass = this.ctrl.GetMoveAxisBypass();
					if (moveAxisBypass != Vector2.zero && this.rotSpeed > 0f)
					{
						this.TurnTo(moveAxisBypass);
					}
					// keepSpeed overrides any outside change to velocity each frame;
					// canControlSpeed is used only when keepSpeed is off.
					if (this.keepSpeed)
					{
						this.motion.SetVelocity(this.speed * this.direction);
					}
					else if (this.canControlSpeed)
					{
						this.ControlSpeed();
					}
				}
			}
		}
	}

	/// <summary>
	/// Horizontal input flips the dash direction, controlAcc per second is added that way, and
	/// horizontal speed is capped at distance / dashDuration; with distance 10 and dashDuration 0.5
	/// the cap is 20 units per second either way.
	/// </summary>
	private void ControlSpeed()
	{
		Vector3 velocity = this.motion.GetVelocity();
		if (this.ctrl.GetMoveAxisBypass().x > 0f)
		{
			this.direction.x = 1f;
		}
		if (this.ctrl.GetMoveAxisBypass().x < 0f)
		{
			this.direction.x = -1f;
		}
		if (this.direction.x > 0f)
		{
			this.motion.AddToVelocity(Vector3.right * this.controlAcc * Time.deltaTime);
			if (velocity.x > this.distance / this.dashDuration)
			{
				velocity.x = this.distance / this.dashDuration;
				this.motion.SetVelocity(velocity);
			}
		}
		else if (this.direction.x < 0f)
		{
			this.motion.AddToVelocity(Vector3.left * this.controlAcc * Time.deltaTime);
			if (velocity.x < -(this.distance / this.dashDuration))
			{
				velocity.x = -(this.distance / this.dashDuration);
				this.motion.SetVelocity(velocity);
			}
		}
	}

	/// <summary>
	/// Angles are measured clockwise from up, so (0,1) is 0 and (1,0) is 90 degrees. Direction
	/// turns at most rotSpeed degrees per second and the current speed is redirected along it; with
	/// rotSpeed 180 and a 0.1 s frame, turning from up toward right reaches 18 degrees, direction
	/// about (0.309, 0.951).
	/// </summary>
	private void TurnTo(Vector2 aim)
	{
		float angle = Mathf.Atan2(this.direction.x, this.direction.y) * 57.29578f;
		float aimAngle = Mathf.Atan2(aim.x, aim.y) * 57.29578f;
		angle = Mathf.MoveTowardsAngle(angle, aimAngle, this.rotSpeed * Time.deltaTime);
		this.direction.x = Mathf.Sin(angle * Mathf.Deg2Rad);
		this.direction.y = Mathf.Cos(angle * Mathf.Deg2Rad);
		this.motion.SetVelocity(this.motion.GetVelocity().magnitude * this.direction);
	}

	public IEnumerator DashStart()
	{
		this.ctrl.CloseInput();
		this.onceInAirUsed = true;
		this.isBeingUsed = true;
		this.state = DashAbilityScript.State.START;
		this.dashTimer = 0f;
		if (this.setDashFallSpeed < 0f)
		{
			this.originalFallSpeed = this.motion.m.maxFallingSpeed;
			this.motion.m.maxFallingSpeed = this.setDashFallSpeed;
		}
		GameHandler.Instance.PlayClip(this.startSound, true);
		if (this.startEffect != null)
		{
			GameObject effect = (GameObject)UnityEngine.Object.Instantiate(this.startEffect, new Vector3(base.transform.position.x, base.transform.position.y, 0f), this.startEffect.transform.localRotation);
			// The effect follows the dasher unless it has an EffectHolderScript with attach turned
			// off.
			if (effect.GetComponent<EffectHolderScript>() == null || effect.GetComponent<EffectHolderScript>().attach)
			{
				effect.transform.parent = base.transform;
			}
		}
		if (this.preAnimName != string.Empty)
		{
			this.motion.anim.PlayAbilityAnim(this.preAnimName);
		}
		for (int i = 0; i < this.intervalEffects.Length; i++)
		{
			if (this.intervalEffects[i].inState == this.state)
			{
				base.StartCoroutine(this.CreateIntervalEffect(i));
			}
		}
		// Motion stays locked for the whole startup; the direction is then rebuilt from input
		// according to aim, and an aim value not handled below leaves it zero, giving the dash no
		// velocity.
		this.motion.LockMotion(true);
		yield return new WaitForSeconds(this.startUpDuration);
		this.motion.LockMotion(false);
		this.direction = Vector2.zero;
		switch (this.aim)
		{
		case Aim.straight:
			this.direction = this.ctrl.GetMoveAxisBypass();
			// With no stick input the dash goes the way the body faces.
			if (this.direction == Vector2.zero)
			{
				this.direction = this.motion.faceDirection;
			}
			break;
		case Aim.hori:
			if (this.ctrl.GetMoveAxisBypass().x > 0f)
			{
				this.direction.x = 1f;
			}
			else if (this.ctrl.GetMoveAxisBypass().x < 0f)
			{
				this.direction.x = -1f;
			}
			else
			{
				this.direction.x = this.motion.faceDirection.x;
			}
			break;
		case Aim.front:
			this.direction.x = this.motion.faceDirection.x;
			break;
		case Aim.vert:
			if (this.ctrl.GetMoveAxisBypass().y > 0f)
			{
				this.direction.y = 1f;
			}
			else if (this.ctrl.GetMoveAxisBypass().y < 0f)
			{
				this.direction.y = -1f;
			}
			else
			{
				// Vertical aim with no input defaults to upward.
				this.direction.y = 1f;
			}
			break;
		case Aim.diaDown:
			if (this.ctrl.GetMoveAxisBypass().x > 0f)
			{
				this.direction.x = 1f;
			}
			else if (this.ctrl.GetMoveAxisBypass().x < 0f)
			{
				this.direction.x = -1f;
			}
			else
			{
				this.direction.x = this.motion.faceDirection.x;
			}
			this.direction.y = -1f;
			break;
		}
		if (this.turnFaceDirection)
		{
			this.motion.SetFaceDirection(this.direction);
			this.motion.anim.QuickTurn();
		}
		// Normalizing keeps speed equal on diagonals: diaDown (1, -1) becomes about (0.707,
		// -0.707).
		this.direction.Normalize();
		if (this.teleport)
		{
			this.dynamicObject.unHittable = true;
			this.creature.HideAllBodyParts(true);
		}
		this.Dash(this.direction);
		GameHandler.Instance.PlayClip(this.sound, true);
		yield break;
	}

	/// <summary>
	/// Enters DASH. It resets the state timer and hitbox timers, sets velocity to speed along
	/// direction, and turns off broadcasts, land effects, acceleration and deceleration.
	/// dashDuration must be above zero because speed is distance / dashDuration, for example 8 /
	/// 0.4 = 20 units per second.
	/// </summary>
	public void Dash(Vector2 direction)
	{
		this.state = DashAbilityScript.State.DASH;
		this.dashTimer = this.dashDuration;
		if (this.animName != string.Empty)
		{
			if (this.scaleAnimToDuration)
			{
				AbilityAnimMessage abilityAnimMessage = new AbilityAnimMessage();
				abilityAnimMessage.animName = this.animName;
				abilityAnimMessage.duration = this.dashDuration;
				// The ability is ended by the state timers in UpdateAbility, not by the end of
				// this animation.
				abilityAnimMessage.dontEndAbilityAtEndAnim = true;
				this.motion.anim.PlayAbilityAnim(abilityAnimMessage);
			}
			else
			{
				this.motion.anim.PlayAbilityAnim(this.animName);
			}
		}
		this.motion.createLandEffects = false;
		this.hitBoxTimers = new float[this.hitBoxes.Length];
		for (int i = 0; i < this.hitBoxes.Length; i++)
		{
			this.hitBoxTimers[i] = this.hitBoxes[i].createHitBoxAfter;
		}
		if (this.turnBodyTo == DashAbilityScript.TurnBodyTo.DIRECTION)
		{
			this.motion.anim.RotBody(direction);
		}
		else if (this.turnBodyTo == DashAbilityScript.TurnBodyTo.VELOCITY)
		{
			if (this.motion.GetVelocity() == Vector2.zero)
			{
				this.motion.anim.RotBody(direction);
			}
			else
			{
				this.motion.anim.RotBody(this.motion.GetVelocity());
			}
		}
		for (int j = 0; j < this.intervalEffects.Length; j++)
		{
			if (this.intervalEffects[j].inState == this.state)
			{
				base.StartCoroutine(this.CreateIntervalEffect(j));
			}
		}
		this.motion.doMotionBroadcasts = false;
		this.speed = this.distance / this.dashDuration;
		this.motion.SetVelocity(this.speed * direction);
		if (!this.effectedByGravity)
		{
			this.motion.SetIgnoreGravity(true);
		}
		else
		{
			this.motion.SetIgnoreGravity(false);
		}
		this.motion.SetAllowAcc(false);
		this.motion.SetAllowDeAcc(false);
	}

	/// <summary>
	/// Self-rescheduling loop: it spawns one effect if the state still matches, waits interval
	/// seconds, and starts a fresh copy only if the state still matches, so the chain ends at the
	/// first state change. Spawned objects are recorded in intervalEffectObj so the end of the dash
	/// can destroy them.
	/// </summary>
	private IEnumerator CreateIntervalEffect(int num)
	{
		if (this.state == this.intervalEffects[num].inState)
		{
			GameObject effectObj = null;
			switch (this.intervalEffects[num].effectCreation)
			{
			case DashAbilityScript.IntervalEffect.EffectCreation.RANDOM_ROT:
				effectObj = (GameObject)UnityEngine.Object.Instantiate(this.intervalEffects[num].effect, this.motion.tf.position, UnityEngine.Random.rotation);
				break;
			case DashAbilityScript.IntervalEffect.EffectCreation.FEET_ALIGNED_RANDOM_ROT:
				// Shifted down by the collider's half height so the effect sits at the feet.
				effectObj = (GameObject)UnityEngine.Object.Instantiate(this.intervalEffects[num].effect, this.motion.tf.position - new Vector3(0f, this.motion.c.bounds.extents.y, 0f), Quaternion.Euler(0f, UnityEngine.Random.Range(0, 360), 0f));
				break;
			case DashAbilityScript.IntervalEffect.EffectCreation.ROTATION_ALIGNED_ATTACHED:
				effectObj = (GameObject)UnityEngine.Object.Instantiate(this.intervalEffects[num].effect, this.motion.tf.position + this.intervalEffects[num].effect.transform.localPosition, this.motion.anim.GetRotation());
				effectObj.transform.parent = this.motion.anim.tf;
				effectObj.transform.localRotation = Quaternion.Euler(new Vector3(effectObj.transform.localRotation.eulerAngles.x, UnityEngine.Random.Range(0, 360), effectObj.transform.localRotation.eulerAngles.z));
				break;
			}
			ArrayUtilities.AddToGameObjectArray(effectObj, ref this.intervalEffectObj);
		}
		yield return new WaitForSeconds(this.intervalEffects[num].interval);
		if (this.state == this.intervalEffects[num].inState)
		{
			base.StartCoroutine(this.CreateIntervalEffect(num));
		}
		yield break;
	}

	private IEnumerator Teleport(Vector2 direction)
	{
		this.state = DashAbilityScript.State.DASH;
		this.motion.doMotionBroadcasts = false;
		this.dynamicObject.unHittable = true;
		this.creature.HideAllBodyParts(true);
		this.motion.LockMotion(true);
		yield return new WaitForSeconds(this.dashDuration);
		for (int i = 0; i < this.intervalEffects.Length; i++)
		{
			if (this.intervalEffects[i].inState == this.state)
			{
				base.StartCoroutine(this.CreateIntervalEffect(i));
			}
		}
		this.motion.LockMotion(false);
		Vector2 teleportPos = this.motion.tf.position + (Vector3)(this.distance * direction);
		Vector2 toStart = (Vector2)this.motion.tf.position - teleportPos;
		LevelScript.RayInfo rayInfo = new LevelScript.RayInfo();
		LevelScript.Instance.TeleRayCast(teleportPos, toStart.normalized, toStart.magnitude, this.motion, ref rayInfo);
		this.dynamicObject.unHittable = false;
		this.creature.HideAllBodyParts(false);
		this.DashEndStart();
		yield break;
	}

	/// <summary>
	/// Enters END. Child objects of this transform, the hitboxes and attached effects, are
	/// destroyed first. With endDuration 0 the ability stops at once and none of the END setup
	/// runs.
	/// </summary>
	public void DashEndStart()
	{
		foreach (Transform t in base.transform)
		{
			UnityEngine.Object.Destroy(t.gameObject);
		}
		if (this.endDuration == 0f)
		{
			this.StopAbility();
			return;
		}
		this.motion.createLandEffects = true;
		this.state = DashAbilityScript.State.END;
		this.dashTimer = this.endDuration;
		if (this.setDashFallSpeed < 0f)
		{
			this.motion.m.maxFallingSpeed = this.originalFallSpeed;
		}
		if (this.teleport)
		{
			this.dynamicObject.unHittable = false;
			this.creature.HideAllBodyParts(false);
		}
		if (this.intervalEffectObj != null)
		{
			GameObject[] array = this.intervalEffectObj;
			for (int i = 0; i < array.Length; i++)
			{
				GameObject effectObj = array[i];
				if (effectObj != null)
				{
					UnityEngine.Object.Destroy(effectObj);
				}
			}
			this.intervalEffectObj = new GameObject[0];
		}
		for (int j = 0; j < this.intervalEffects.Length; j++)
		{
			if (this.intervalEffects[j].inState == this.state)
			{
				base.StartCoroutine(this.CreateIntervalEffect(j));
			}
		}
		if (this.postAnimName != string.Empty)
		{
			this.motion.anim.PlayAbilityAnim(this.postAnimName);
		}
		float dashSpeed = this.distance / this.dashDuration;
		if (this.holdPosAtEnd)
		{
			this.motion.LockMotion(true);
		}
		else
		{
			this.motion.LockMotion(false);
			if (!this.effectedByGravityAtEnd)
			{
				this.motion.SetIgnoreGravity(true);
				this.motion.SetAllowDeAcc(false);
			}
			// Without holdPosAtEnd the dash carries on at dashSpeed times followThrough along the
			// current velocity, so dashSpeed 20 and followThrough 0.5 give 10 units per second; a
			// zero velocity stays zero.
			this.motion.SetVelocity(dashSpeed * this.followThrough * this.motion.GetVelocity().normalized);
		}
		// A teleporting dash also fires its first hitbox when the dash ends.
		if (this.teleport && this.hitBoxes.Length > 0)
		{
			this.CreateHitBox(0);
		}
	}

	public override void StopAbility()
	{
		// With holdPosAtEnd, motion stayed locked through END, so the follow-through velocity is
		// applied only here.
		if (this.holdPosAtEnd)
		{
			this.motion.SetVelocity(this.speed * this.followThrough * this.motion.GetVelocity().normalized);
		}
		this.dynamicObject.unHittable = false;
		this.creature.HideAllBodyParts(false);
		this.motion.LockMotion(false);
		this.motion.doMotionBroadcasts = true;
		this.motion.anim.CorrectRotation();
		this.motion.HandleMovementBroadcasts();
		this.motion.anim.ReturnToMotionBasedAnim();
		if (this.setDashFallSpeed < 0f)
		{
			this.motion.m.maxFallingSpeed = this.originalFallSpeed;
		}
		this.motion.createLandEffects = true;
		// Leaving the dash states also ends any interval effect loops at their next check.
		this.state = DashAbilityScript.State.NONE;
		if (this.intervalEffectObj != null)
		{
			GameObject[] array = this.intervalEffectObj;
			for (int i = 0; i < array.Length; i++)
			{
				GameObject effectObj = array[i];
				if (effectObj != null)
				{
					UnityEngine.Object.Destroy(effectObj);
				}
			}
		}
		this.intervalEffectObj = new GameObject[0];
		foreach (Transform t in base.transform)
		{
			UnityEngine.Object.Destroy(t.gameObject);
		}
		this.intervalEffectObj = new GameObject[0];
		base.StopAbility();
	}

	public void CreateHitBox(int num)
	{
		HitBoxCreationSettings hitBoxCreationSettings = this.hitBoxes[num];
		GameObject hitBoxObj = (GameObject)UnityEngine.Object.Instantiate(hitBoxCreationSettings.hitBox, this.owner.transform.position, Quaternion.identity);
		HitBoxScript hitBox = hitBoxObj.GetComponent<HitBoxScript>();
		hitBox.owner = this.owner;
		hitBox.fromAbility = this;
		if (this.hitboxInDashDirection)
		{
			// Vector3.Angle returns 0 to 180 measured from up; a leftward dash is mirrored, so
			// direction (-1, 0) gives 90 and then 270.
			float hitAngle = Vector3.Angle(Vector3.up, this.direction);
			if (this.direction.x < 0f)
			{
				hitAngle = 360f - hitAngle;
			}
			hitBox.hitAngle = hitAngle;
			// The offset keeps only its length and is laid along the dash direction.
			hitBoxObj.transform.position += (Vector3)(hitBoxCreationSettings.offset.magnitude * this.direction);
		}
		else
		{
			Vector3 offset = new Vector3(hitBoxCreationSettings.offset.x, hitBoxCreationSettings.offset.y, 0f);
			if (this.motion.faceDirection.x < 0f)
			{
				offset.x *= -1f;
			}
			hitBoxObj.transform.position += offset;
		}
		hitBox.faction = this.owner.GetComponent<DynamicObject>().GetFaction();
		// Parented so DashEndStart and StopAbility destroy it and HitlagAnim can reach it.
		hitBoxObj.transform.parent = base.transform;
		if (hitBoxCreationSettings.effect != null)
		{
			GameObject effect = (GameObject)UnityEngine.Object.Instantiate(hitBoxCreationSettings.effect, base.transform.position, hitBoxCreationSettings.effect.transform.localRotation);
			if (effect.GetComponent<EffectHolderScript>() == null || effect.GetComponent<EffectHolderScript>().attach)
			{
				effect.transform.parent = base.transform;
			}
		}
	}

	/// <summary>
	/// Freezes the dash for duration seconds: UpdateAbility counts pausedFor down, and each child
	/// hitbox gets the same pause.
	/// </summary>
	public override void HitlagAnim(float duration)
	{
		if (this.isBeingUsed)
		{
			this.motion.anim.HitlagAnim();
			this.paused = true;
			this.pausedFor = duration;
			foreach (Transform t in base.transform)
			{
				if (t.GetComponent<HitBoxScript>() != null)
				{
					t.GetComponent<HitBoxScript>().pausedFor = this.pausedFor;
				}
			}
		}
	}
}
