/*
 * Idle pause that counts AI intervals and marks itself finished after a randomized duration.
 */
using UnityEngine;

public class DroolAI : AI
{
	private float droolTime;

	private float droolTimer;

	public DroolAI(AIBrainCapScript creature, float _droolTime)
	{
		// The duration falls between half and one and a half times the given time; for example, 4
		// gives 2 to 6 seconds.
		droolTime = _droolTime * 0.5f + Random.value * _droolTime;
	}

	public override void Action(AIBrainCapScript creature)
	{
		droolTimer += creature.updateAIInterval;
		if (droolTimer >= droolTime)
		{
			finished = true;
		}
	}
}
