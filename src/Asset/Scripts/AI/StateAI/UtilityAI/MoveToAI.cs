/*
 * Steers toward the target until it is within approxMax in straight-line distance. When walls or
 * ceilings block the way it hands control to a BackTraceUpAI or BackTraceDownAI child and forwards
 * Action until that child sets finished. Failure of a child only ends the detour, not this
 * behaviour.
 */
using UnityEngine;

public class MoveToTargetAI : AI
{
	private float approxMax;
	private bool backTracing;

	public MoveToTargetAI(float _approxMax)
	{
		approxMax = _approxMax;
	}

	public override void Action(AIBrainCapScript brainCap)
	{
		Transform target = brainCap.target;
	    Vector3 targetPos = target.position;
		if ((brainCap.tf.position - targetPos).magnitude <= approxMax) 
		{
			finished = true;
			return;
		}
		if (backTracing) {
			subAI.Action(brainCap);
			if (subAI.finished) {
				subAI = null;
				backTracing = false;
			}
		} else {
			int direction = -1;
			if (targetPos.x > brainCap.tf.position.x) {
					direction = 1;
			}
			brainCap.SetHoriAxis(direction);
			
			// A wall ahead, or being neither over safe ground nor above ground, triggers a jump;
			// an unclimbable wall also starts a detour back the other way.
			if (IsWall(brainCap, direction) || (!IsOnSafeHeight(brainCap) && !IsAboveGround(brainCap.motion))) {
				GetUp(brainCap);
				if (!IsWallScalable(brainCap, direction, brainCap.motion.b.extents.y + 1, true)) {
					subAI = new BackTraceUpAI(-direction);
					backTracing = true;
				}
			}

			// This can replace a child created just above. A ceiling overhead with the target
			// straight above starts an upward detour in a random direction; on a platform with the
			// target straight below, the creature holds jump instead of detouring.
			if (GetTargetY (brainCap, target) == AI.Y.ABOVE) {
				if (IsBlock(brainCap, 0, brainCap.motion.b.extents.y + 1) && GetTargetX (brainCap, target) == AI.X.SAME) {
					int dir = 1;
					if (Random.value > 0.5f) {
						dir = -1;
					}	
					subAI = new BackTraceUpAI(dir);
					backTracing = true;
				} else if (Mathf.Abs (brainCap.tf.position.x - targetPos.x) < Mathf.Abs (brainCap.tf.position.y - targetPos.y)) {
					GetUp (brainCap);
				}
			} else if (brainCap.motion.onGround && GetTargetY (brainCap, target) == AI.Y.BELOW) {
				if (GetTargetX (brainCap, target) == AI.X.SAME) {
					if (brainCap.motion.onGround && !IsPlatform (brainCap, 0, -1)) {
						int dir = 1;
						if (Random.value > 0.5f) {
							dir = -1;
						}
						subAI = new BackTraceDownAI (dir);
						backTracing = true;
					} else {
						if (brainCap.motion.LeftWallTouch ()) {
							brainCap.SetHoriAxis (-1);
						} else if(brainCap.motion.RightWallTouch())
						{
							brainCap.SetHoriAxis (1);
						}
						brainCap.SetButton (Button.jump, 1);
					}
				} else {
					GetDown (brainCap);
				}
			}
		}
	}
}
