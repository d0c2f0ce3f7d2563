/*
 * Drives a flying enemy through the patrol, wait and attack states it inherits from
 * GroundBaddieAI. Instead of checking for walls and floors, it checks for open air one and two
 * units ahead, and it tries to stay within a vertical band. The inherited Action dispatcher calls
 * each state method, and each one steers height through KeepHeight. LookForEnemy switches to
 * ATTACK as soon as a hostile is visible.
 */
using UnityEngine;

public class AirBaddieAI : GroundBaddieAI
{
	public AirBaddieAI(AIBrainCapScript brainCap)
		: base(brainCap)
	{
		// Repeats the base constructor's setup; a faceDirection.x of 0 falls back to moving right.
		state = State.LURK;
		direction = (int)brainCap.motion.faceDirection.x;
		if (direction == 0)
		{
			direction = 1;
		}
	}

	/// <summary>
	/// Pushes the vertical axis down within 2 units of a ceiling, up within 3 units of the ground,
	/// and down above 9. When both the ceiling and the ground are close, the ground rule's call is
	/// issued last.
	/// </summary>
	public void KeepHeight(AIBrainCapScript brainCap)
	{
		if (DistanceToCeiling(brainCap, 0, 0) < 2)
		{
			brainCap.SetVertAxis(-1f);
		}
		if (DistanceToGround(brainCap, 0, 0) < 3)
		{
			brainCap.SetVertAxis(1f);
		}
		else if (DistanceToGround(brainCap, 0, 0) > 9)
		{
			brainCap.SetVertAxis(-1f);
		}
	}

	public override void LurkState(AIBrainCapScript brainCap)
	{
		// Both cells ahead must be open air; otherwise the creature stops and waits, with the wait
		// timer reset.
		if (!IsAir(brainCap, direction) || !IsAir(brainCap, direction * 2))
		{
			state = State.WAIT;
			timer = 0f;
		}
		else
		{
			brainCap.SetHoriAxis(direction);
			brainCap.motion.SetFaceDirection(Vector2.right * direction);
		}
		KeepHeight(brainCap);
		LookForEnemy(brainCap);
	}

	public override void WaitState(AIBrainCapScript brainCap)
	{
		// Turns away only when exactly one side is blocked (XOR); with both sides or neither
		// blocked, facing is kept.
		bool blockedLeft = !IsAir(brainCap, -1f) || !IsAir(brainCap, -2f);
		bool blockedRight = !IsAir(brainCap, 1f) || !IsAir(brainCap, 2f);
		if (blockedLeft ^ blockedRight)
		{
			if (blockedRight)
			{
				brainCap.motion.faceDirection.x = -1f;
			}
			else if (blockedLeft)
			{
				brainCap.motion.faceDirection.x = 1f;
			}
		}
		KeepHeight(brainCap);
		timer += brainCap.updateAIInterval;
		// Once more than 2 seconds of AI intervals have passed, it reverses its patrol direction
		// and lurks again.
		if (timer > 2f)
		{
			direction *= -1;
			state = State.LURK;
		}
		LookForEnemy(brainCap);
	}

	public override void AttackState(AIBrainCapScript brainCap)
	{
		Transform closest = brainCap.vision.GetClosest(FactionRelation.hostile);
		if (closest != null && closest != brainCap.target)
		{
			brainCap.target = closest;
		}
		if (brainCap.target)
		{
			if (brainCap.tf.position.x > brainCap.target.position.x)
			{
				brainCap.motion.faceDirection.x = -1f;
			}
			else
			{
				brainCap.motion.faceDirection.x = 1f;
			}
		}
		KeepHeight(brainCap);
		timer += brainCap.updateAIInterval;
		// Attacks after 0.8 s, counted from the reset done by LookForEnemy on entering ATTACK.
		if (timer > 0.8f)
		{
			Attack(brainCap);
		}
	}

	protected override void Attack(AIBrainCapScript brainCap)
	{
		// Only special abilities are used. The state returns to WAIT without resetting the timer,
		// so the 2-second wait counts on from the attack delay.
		int num = brainCap.PickAbility(BaseAbility.AIUsage.Use.ATTACK, AIBrainCapScript.AllowAbility.ONLY_SPECIAL);
		if (num >= 0)
		{
			brainCap.ActivateAbility(num, BaseAbility.AIUsage.Use.ATTACK);
		}
		state = State.WAIT;
	}
}
