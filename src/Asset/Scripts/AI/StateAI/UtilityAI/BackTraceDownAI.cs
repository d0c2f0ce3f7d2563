/*
 * Walks in one direction along the floor looking for a two-cell gap under it, then turns back and
 * drops down. It fails when the ground 1.5 units ahead ends, or when an unclimbable wall blocks
 * the walk.
 */
using UnityEngine;

public class BackTraceDownAI : AI {
	private int direction;
	private int groundOpenBottom;
	private bool opening = false;
	private State state;
	public BackTraceDownAI(int dir)
	{
		direction = dir;
		state = State.LOOK_FOR_OPENING;
	}
	
	public override void Action(AIBrainCapScript brainCap)
	{
		// Checked before both states, so a pit ahead ends the behaviour with failure.
		if(!IsPointAboveGround(new Vector2( brainCap.tf.position.x+1.5f*direction, brainCap.tf.position.y-brainCap.motion.c.bounds.extents.y)))
		{
			finished = true;
			failed = true;
			return;
		}
		if (state == State.LOOK_FOR_OPENING) {
			// The switch happens once an opening was seen and the floor under the creature starts
			// below the recorded open row.
			if (opening && GetGroundStart (brainCap.motion) < groundOpenBottom) {
				state = State.MOVING_DOWN;
			} else {
				groundOpenBottom = GetGroundBottom (brainCap.motion);
				if (groundOpenBottom != 0) {
					if (!brainCap.lvl.GetSolidBlock ((int)(brainCap.tf.position.x + 0.5f), groundOpenBottom)) {
						if (!brainCap.lvl.GetSolidBlock ((int)(brainCap.tf.position.x + 0.5f), groundOpenBottom - 1)) {
							opening = true;
						}
					}
				} 
				if (IsWall (brainCap, direction)) {
					if (!IsWallScalable (brainCap, direction, brainCap.motion.b.extents.y + 1, true)) {
						finished = true;
						failed = true;
						return;
					}
					GetUp (brainCap);
				}
				brainCap.SetHoriAxis (direction);
			}
		} else if (state == State.MOVING_DOWN) {
			brainCap.SetHoriAxis (direction * -1);
			GetDown (brainCap);
			if (brainCap.tf.position.y <= groundOpenBottom) {
				finished = true;
			}
		}
	}

	private enum State {
		LOOK_FOR_OPENING,
		MOVING_DOWN
	}

}
