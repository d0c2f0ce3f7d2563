/*
 * Holds position and attacks the closest hostile without moving toward it. Each tick it asks
 * GameHandler for the nearest hostile and may fire a situational ability. Otherwise it picks an
 * attack for the current distance, fires it, and waits for that ability to end before choosing
 * again. It does nothing while no hostile exists.
 */
using UnityEngine;

public class DefensiveAI : AI
{
	public enum State
	{
		WAITING = 0,
		EXECUTE = 1
	}

	private int decidedAtk;

	private float situationalTimer;

	[HideInInspector]
	public State state;

	public DefensiveAI(AIBrainCapScript brainCap)
	{
		SetState(brainCap, State.WAITING);
	}

	/// <summary>
	/// Entering EXECUTE activates decidedAtk immediately, so decidedAtk must hold a valid index;
	/// WAITING has no entry work.
	/// </summary>
	public void SetState(AIBrainCapScript brainCap, State setState)
	{
		state = setState;
		switch (setState)
		{
		case State.EXECUTE:
			brainCap.ActivateAbility(decidedAtk, BaseAbility.AIUsage.Use.ATTACK);
			break;
		case State.WAITING:
			break;
		}
	}

	public override void Action(AIBrainCapScript brainCap)
	{
		Transform closestHostile = GameHandler.Instance.GetClosestHostile(brainCap.tf.position, brainCap.dynamic.GetFaction());
		if (closestHostile == null)
		{
			return;
		}
		if (Random.value < brainCap.situationalChance)
		{
			int num = brainCap.CheckSituationalUse(BaseAbility.AIUsage.Use.ATTACK, closestHostile);
			if (num != -1 && brainCap.canDoAbility(num))
			{
				brainCap.ActivateAbility(num, BaseAbility.AIUsage.Use.ATTACK);
				return;
			}
		}
		switch (state)
		{
		case State.WAITING:
			// The distance is passed so the pick can suit the range. A negative result keeps the
			// state at WAITING and retries on the next tick.
			decidedAtk = brainCap.PickAbility(BaseAbility.AIUsage.Use.ATTACK, AIBrainCapScript.AllowAbility.ALL, (closestHostile.position - brainCap.tf.position).magnitude);
			if (brainCap.motion.onGround)
			{
				if (brainCap.tf.position.x > closestHostile.position.x)
				{
					brainCap.motion.faceDirection.x = -1f;
				}
				else
				{
					brainCap.motion.faceDirection.x = 1f;
				}
			}
			if (decidedAtk >= 0)
			{
				SetState(brainCap, State.EXECUTE);
			}
			break;
		case State.EXECUTE:
			if (brainCap.usingAbility == -1)
			{
				SetState(brainCap, State.WAITING);
			}
			break;
		}
	}
}
