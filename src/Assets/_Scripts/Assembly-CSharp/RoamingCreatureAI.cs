/*
 * Adds attack and flee modes on top of LurkAI's wander-and-drool cycle. While lurking, it runs the
 * base cycle and attacks the nearest visible hostile. While attacking, it runs an AttackAI and
 * restarts it when a different hostile becomes closest. When an attack or flee ends, it returns to
 * lurking with a fresh walk target. When not above ground, it avoids pits relative to its start
 * position and forces attack mode.
 */
using UnityEngine;

public class RoamingCreatureAI : LurkAI
{
	private enum State
	{
		ATTACK = 0,
		LURK = 1,
		FLEE = 2
	}

	private State state;

	private float lurkDrooltime;

	private float lurkMoveLength;

	public RoamingCreatureAI(AIBrainCapScript creature, float _moveLength, float _droolTime)
		: base(creature, _moveLength, _droolTime)
	{
		state = State.LURK;
	}

	private void Attack(AIBrainCapScript brainCap)
	{
		state = State.ATTACK;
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
		// A new AttackAI restarts the pick-and-approach cycle for the current target.
		subAI = new AttackAI(brainCap);
	}

	/// <summary>
	/// Keeps away from the given transform through SpacingAI; lurking resumes once SpacingAI
	/// finishes.
	/// </summary>
	private void Flee(AIBrainCapScript brainCap, Transform from)
	{
		state = State.FLEE;
		brainCap.target = from;
		subAI = new SpacingAI(brainCap, from);
	}

	private void Lurk(AIBrainCapScript creature)
	{
		state = State.LURK;
		ResetLurk(creature);
	}

	public override void Action(AIBrainCapScript brainCap)
	{
		// While not above ground, AvoidPits is applied toward startPos, attack mode is entered
		// once, and the state switch is skipped.
		if (!IsAboveGround(brainCap.motion))
		{
			AvoidPits(brainCap, brainCap.startPos, true);
			if (state != State.ATTACK)
			{
				Attack(brainCap);
			}
			subAI.Action(brainCap);
			return;
		}
		switch (state)
		{
		case State.LURK:
		{
			base.Action(brainCap);
			if (brainCap.vision.numHostiles > 0)
			{
				// Targets the nearest hostile after the lurk step has run.
				brainCap.target = brainCap.vision.GetClosest(FactionRelation.hostile);
				Attack(brainCap);
			}
			break;
		}
		case State.ATTACK:
		{
			subAI.Action(brainCap);
			if (subAI.finished)
			{
				Lurk(brainCap);
			}
			else
			{
				Transform closest = brainCap.vision.GetClosest(FactionRelation.hostile);
				// A different closest hostile replaces the target and restarts AttackAI,
				// discarding its progress.
				if (closest != null && closest != brainCap.target)
				{
					brainCap.target = closest;
					Attack(brainCap);
				}
			}
			break;
		}
		case State.FLEE:
		{
			subAI.Action(brainCap);
			if (subAI.finished)
			{
				Lurk(brainCap);
			}
			break;
		}
		}
	}
}
