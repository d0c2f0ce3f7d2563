/*
 * Patrols a ground enemy back and forth. It walks in one direction until there is a wall or a drop
 * ahead, then waits two seconds, turning away from a wall on one side, then reverses. Action
 * dispatches on state to the virtual state methods, which subclasses override, and the state,
 * timer and direction fields are shared with them. Whenever a hostile is visible while patrolling
 * or waiting, LookForEnemy targets the nearest one and switches to ATTACK. ATTACK faces the target
 * and fires a normal ability after a delay.
 */
using UnityEngine;

public class GroundBaddieAI : AI
{
	protected enum State
	{
		ATTACK = 0,
		WAIT = 1,
		LURK = 2
	}

	protected State state;

	protected float timer;

	/// <summary>
	/// Sign of horizontal movement, passed to SetHoriAxis and to the wall and floor probes.
	/// </summary>
	protected int direction = 1;

	public GroundBaddieAI(AIBrainCapScript brainCap)
	{
		state = State.LURK;
		// The cast truncates, so 0.5 becomes 0, which falls back to 1.
		direction = (int)brainCap.motion.faceDirection.x;
		if (direction == 0)
		{
			direction = 1;
		}
	}

	protected virtual void Attack(AIBrainCapScript brainCap)
	{
		// Only normal abilities are used, and the state returns to LURK whether or not one was
		// found.
		int num = brainCap.PickAbility(BaseAbility.AIUsage.Use.ATTACK, AIBrainCapScript.AllowAbility.ONLY_NORMAL);
		if (num >= 0)
		{
			brainCap.ActivateAbility(num, BaseAbility.AIUsage.Use.ATTACK);
		}
		state = State.LURK;
	}

	public virtual void LurkState(AIBrainCapScript brainCap)
	{
		// Stops at a wall ahead, or when IsFloor finds no floor at offset (direction, -1).
		if (IsWall(brainCap, direction) || !IsFloor(brainCap, direction, -1f))
		{
			state = State.WAIT;
			timer = 0f;
		}
		else
		{
			brainCap.SetHoriAxis(direction);
		}
		LookForEnemy(brainCap);
	}

	public virtual void AttackState(AIBrainCapScript brainCap)
	{
		Transform closest = brainCap.vision.GetClosest(FactionRelation.hostile);
		if (closest != null && closest != brainCap.target)
		{
			brainCap.target = closest;
		}
		// Turns only while on the ground, so an airborne enemy keeps its facing.
		if (brainCap.motion.onGround && brainCap.target != null)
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
		timer += brainCap.updateAIInterval;
		// The 1.5 s is counted from LookForEnemy's timer reset.
		if (timer > 1.5f)
		{
			Attack(brainCap);
		}
	}

	public virtual void WaitState(AIBrainCapScript brainCap)
	{
		if (brainCap.motion.onGround)
		{
			bool wallLeft = IsWall(brainCap, -1f);
			bool wallRight = IsWall(brainCap, 1f);
			// Turns away only when exactly one side has a wall.
			if (wallLeft ^ wallRight)
			{
				if (wallRight)
				{
					brainCap.motion.faceDirection.x = -1f;
				}
				else if (wallLeft)
				{
					brainCap.motion.faceDirection.x = 1f;
				}
			}
		}
		timer += brainCap.updateAIInterval;
		if (timer > 2f)
		{
			direction *= -1;
			state = State.LURK;
		}
		LookForEnemy(brainCap);
	}

	public override void Action(AIBrainCapScript brainCap)
	{
		switch (state)
		{
		case State.LURK:
			LurkState(brainCap);
			break;
		case State.ATTACK:
			AttackState(brainCap);
			break;
		case State.WAIT:
			WaitState(brainCap);
			break;
		}
	}

	protected void LookForEnemy(AIBrainCapScript brainCap)
	{
		// Called at the end of LurkState and WaitState, so a sighting overrides any state set
		// earlier in the same tick.
		if (brainCap.vision.numHostiles > 0)
		{
			brainCap.target = brainCap.vision.GetClosest(FactionRelation.hostile);
			state = State.ATTACK;
			timer = 0f;
		}
	}
}
