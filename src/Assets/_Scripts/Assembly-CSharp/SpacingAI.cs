/*
 * Backs away from a given transform by running a MoveInDirectionAI with a random integer from 8 to
 * 13. It finishes when stunned, when the target is gone, when the nearest hostile is within 4
 * units, when IsPointAboveGround fails 3 units toward the retreat side, or when the movement ends.
 */
using UnityEngine;

public class SpacingAI : AI
{
	public SpacingAI(AIBrainCapScript brainCap, Transform _from)
	{
		brainCap.target = _from;
		subAI = new MoveInDirectionAI(brainCap, true, Random.Range(8, 14));
	}

	public override void Action(AIBrainCapScript brainCap)
	{
		if (brainCap.IsStunned())
		{
			finished = true;
		}
		if (finished)
		{
			return;
		}
		if (brainCap.target == null || (GameHandler.Instance.GetClosestHostile(brainCap.tf.position, brainCap.dynamic.GetFaction()).position - brainCap.tf.position).magnitude < 4f)
		{
			finished = true;
			return;
		}
		// A target on the left means the retreat goes right, so the check is 3 units to the right;
		// the next check mirrors this.
		if (brainCap.target.position.x < brainCap.tf.position.x && !IsPointAboveGround(brainCap.tf.position + Vector3.right * 3f))
		{
			finished = true;
			return;
		}
		if (brainCap.target.position.x > brainCap.tf.position.x && !IsPointAboveGround(brainCap.tf.position + Vector3.left * 3f))
		{
			finished = true;
			return;
		}
		subAI.Action(brainCap);
		if (subAI.finished)
		{
			finished = true;
		}
	}
}
