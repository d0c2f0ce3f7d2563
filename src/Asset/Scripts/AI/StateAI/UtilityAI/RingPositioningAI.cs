/*
 * Keeps the creature between ringMin and ringMax from its target by running one child at a time:
 * MoveInDirectionAI when too close, MoveToTargetAI when too far. The constructor makes the first
 * choice, so subAI is set whenever finished is false.
 */
using UnityEngine;

public class RingPositioningAI : AI
{
	private float ringMin;
	private float ringMax;

	public RingPositioningAI(AIBrainCapScript brainCap, float _ringMin, float _ringMax)
	{
		ringMin = _ringMin;
		ringMax = _ringMax;
		float dist = (brainCap.target.position - brainCap.tf.position).magnitude;
		if(dist <= ringMax)
		{
			if(dist >= ringMin)
			{
				finished = true;
			}
			else
			{
				subAI = new MoveInDirectionAI(brainCap, true, ringMin);
			}
		}
		else
		{
			subAI = new MoveToTargetAI(ringMax);
		}

	}

	public override void Action(AIBrainCapScript brainCap)
	{
		if(finished)
		{
			return;
		}

		subAI.Action(brainCap);

		if(subAI.failed)
		{
			finished = true;
			failed = true;
		}

		else if(subAI.finished)
		{
			// A finished child triggers a new distance check, which can swap in a different child.
			float dist = (brainCap.target.position - brainCap.tf.position).magnitude;
			if(dist <= ringMax)
			{
				if(dist >= ringMin)
				{
					finished = true;
				}
				else
				{
					subAI = new MoveInDirectionAI(brainCap, true, ringMin);
				}
			}
			else
			{
				subAI = new MoveToTargetAI(ringMax);
			}
		}
	}
}
