/*
 * Idles a creature by alternating two sub-behaviours: walking to a random nearby x position, then
 * drooling in place for a random time. Action always runs the current sub-behaviour first and
 * swaps to the other once it finishes. While drooling, it also turns away from a wall on just one
 * side.
 */
using UnityEngine;

public class LurkAI : AI
{
	private float moveLength;

	private float droolTime;

	private bool drooling;

	public LurkAI(AIBrainCapScript creature, float _moveLength, float _droolTime)
	{
		moveLength = _moveLength;
		droolTime = _droolTime;
		drooling = false;
		subAI = new MoveToXPointAI(creature, RandomPlaceAroundMe(creature));
	}

	protected void ResetLurk(AIBrainCapScript creature)
	{
		drooling = false;
		subAI = new MoveToXPointAI(creature, RandomPlaceAroundMe(creature));
	}

	public float RandomPlaceAroundMe(AIBrainCapScript creature)
	{
		// The distance is half to one and a half times moveLength; for example, 4 gives 2 to 6. It
		// goes left when the right side is not scalable; otherwise it goes left with even chance
		// if the left is scalable, and right if not.
		float offset = moveLength * 0.5f + Random.value * moveLength;
		if (!IsWallScalable(creature, 1f, 0f, false))
		{
			offset *= -1f;
		}
		else if (IsWallScalable(creature, -1f, 0f, false) && Random.value > 0.5f)
		{
			offset *= -1f;
		}
		return creature.tf.position.x + offset;
	}

	public override void Action(AIBrainCapScript creature)
	{
		subAI.Action(creature);
		if (drooling && creature.motion.onGround)
		{
			bool wallLeft = IsWall(creature, -1f);
			bool wallRight = IsWall(creature, 1f);
			if (wallLeft ^ wallRight)
			{
				if (wallRight)
				{
					creature.motion.faceDirection.x = -1f;
				}
				else if (wallLeft)
				{
					creature.motion.faceDirection.x = 1f;
				}
			}
		}
		if (!subAI.finished)
		{
			return;
		}
		if (drooling)
		{
			drooling = false;
			subAI = new MoveToXPointAI(creature, RandomPlaceAroundMe(creature));
		}
		else
		{
			drooling = true;
			subAI = new DroolAI(creature, droolTime);
		}
	}
}
