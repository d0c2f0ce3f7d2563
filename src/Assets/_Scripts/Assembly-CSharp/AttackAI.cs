/*
 * Runs a cycle for closing in on and attacking one target. It picks an attack ability and moves
 * into that ability's distance ring through a RingPositioningAI. It then waits a random time
 * facing the target, fires the ability and picks again. SetState records the state and also
 * performs that state's entry work, so every transition goes through it. Action can pre-empt the
 * cycle with a situational ability, and it ends the whole behaviour when the target is gone or has
 * been out of sight too long.
 */
using UnityEngine;

public class AttackAI : AI
{
	public enum State
	{
		GOING = 0,
		WAITING = 1,
		EXECUTE = 2
	}

	private int decidedAtk;

	private bool situationalActivated;

	private float timer;

	private float time;

	private float instinctTimer;

	private float situationalTimer;

	[HideInInspector]
	public State state;

	public AttackAI(AIBrainCapScript brainCap)
	{
		// Starting in GOING picks the first attack at once; if no ability is usable, finished is
		// set immediately.
		SetState(brainCap, State.GOING);
	}

	public void SetState(AIBrainCapScript brainCap, State setState)
	{
		state = setState;
		timer = 0f;
		switch (setState)
		{
		case State.GOING:
			decidedAtk = brainCap.PickAbility(BaseAbility.AIUsage.Use.ATTACK);
			if (decidedAtk >= 0)
			{
				// The ring's minimum and maximum distances come from the chosen ability.
				subAI = new RingPositioningAI(brainCap, brainCap.GetAbilityRingMin(decidedAtk), brainCap.GetAbilityRingMax(decidedAtk));
			}
			else
			{
				finished = true;
			}
			timer = 0f;
			// The approach gets 6 seconds before a fresh pick and a new ring.
			time = 6f;
			break;
		case State.WAITING:
			timer = 0f;
			// The wait length is drawn from the brain's waitTimeMin to waitTimeMax range.
			time = Random.Range(brainCap.waitTimeMin, brainCap.waitTimeMax);
			break;
		case State.EXECUTE:
			// With no ability decided, entering EXECUTE restarts the approach instead.
			if (decidedAtk < 0)
			{
				SetState(brainCap, State.GOING);
			}
			else
			{
				brainCap.ActivateAbility(decidedAtk, BaseAbility.AIUsage.Use.ATTACK);
			}
			break;
		}
	}

	public override void Action(AIBrainCapScript brainCap)
	{
		if (brainCap.target == null || finished)
		{
			finished = true;
			return;
		}
		// Each tick, with probability situationalChance, a situational ability may fire and skip
		// the rest of the tick, including Instinct.
		if (Random.value < brainCap.situationalChance)
		{
			int num = brainCap.CheckSituationalUse(BaseAbility.AIUsage.Use.ATTACK, brainCap.target);
			if (num != -1 && brainCap.canDoAbility(num))
			{
				brainCap.ActivateAbility(num, BaseAbility.AIUsage.Use.ATTACK);
				return;
			}
		}
		switch (state)
		{
		case State.GOING:
			if (!subAI.finished)
			{
				subAI.Action(brainCap);
				// Scaled by timeScale, so slowed time stretches the approach. For example, an
				// interval of 0.2 at timeScale 0.5 adds 0.1, so the 6 s limit is reached after 60
				// ticks.
				timer += brainCap.updateAIInterval * Time.timeScale;
				if (timer >= time)
				{
					SetState(brainCap, State.GOING);
				}
			}
			else
			{
				SetState(brainCap, State.WAITING);
			}
			break;
		case State.WAITING:
			// Turns toward the target only while on the ground.
			if (brainCap.motion.onGround)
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
			timer += brainCap.updateAIInterval * Time.timeScale;
			if (timer >= time)
			{
				SetState(brainCap, State.EXECUTE);
			}
			break;
		case State.EXECUTE:
			// Waits until usingAbility returns to -1 before picking the next attack.
			if (brainCap.usingAbility == -1)
			{
				SetState(brainCap, State.GOING);
			}
			break;
		}
		Instinct(brainCap);
	}

	private void Instinct(AIBrainCapScript brainCap)
	{
		// Seeing the target resets the memory timer. While unseen, it gives up when the target is
		// beyond instinctRange or has been unseen longer than instinctTime; this timer is not
		// scaled by timeScale.
		if (brainCap.vision.CreatureIsInSight(brainCap.target))
		{
			instinctTimer = 0f;
			return;
		}
		instinctTimer += brainCap.updateAIInterval;
		if ((brainCap.target.position - brainCap.tf.position).magnitude > brainCap.vision.instinctRange || instinctTimer > brainCap.vision.instinctTime)
		{
			finished = true;
		}
	}
}
