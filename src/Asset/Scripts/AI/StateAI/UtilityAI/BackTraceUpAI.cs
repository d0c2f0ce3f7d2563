/*
 * Mirror of the downward search: walks in one direction looking for a two-cell gap above the
 * ceiling, then turns back and jumps up through it. It fails on a pit ahead, on an unclimbable
 * wall, or when a block sits directly overhead while it is climbing.
 */
using UnityEngine;

public class BackTraceUpAI : AI {
	private int direction;
	private int ceilingOpenTop;
	private bool opening = false;
	private State state;
	public BackTraceUpAI(int dir)
	{
		direction = dir;
		state = State.LOOK_FOR_OPENING;
	}
	
	public override void Action(AIBrainCapScript brainCap)
	{
		if(!IsPointAboveGround(new Vector2( brainCap.tf.position.x+1.5f*direction, brainCap.tf.position.y-brainCap.motion.c.bounds.extents.y)))
		{
			finished = true;
			failed = true;
			return;
		}
		if (state == State.LOOK_FOR_OPENING) {
			// The switch happens once an opening was seen and the nearest ceiling above is higher
			// than the recorded open row.
			if (opening && GetCeilingStart (brainCap.motion) > ceilingOpenTop) {
				state = State.MOVING_UP;
			} else {
				ceilingOpenTop = GetCeilingTop (brainCap.motion);
				if (ceilingOpenTop != LevelScript.Instance.sizeY - 1) {
					if (!brainCap.lvl.GetSolidBlock ((int)(brainCap.tf.position.x + 0.5f), ceilingOpenTop)) {
						if (!brainCap.lvl.GetSolidBlock ((int)(brainCap.tf.position.x + 0.5f), ceilingOpenTop + 1)) {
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
		} else if (state == State.MOVING_UP) {
			brainCap.SetHoriAxis (direction * -1);
			GetUp (brainCap);
			// Reaching the opening's row finishes the behaviour.
			if (brainCap.tf.position.y >= ceilingOpenTop) {
				finished = true;
			} else if (IsBlock (brainCap, 0, brainCap.motion.b.extents.y + 1)) {
				failed = true;
				finished = true;
			}
		}
	}

	private enum State {
		LOOK_FOR_OPENING,
		MOVING_UP
	}
}
