using UnityEngine;

public class MoveInDirectionAI : AI
{
    private bool away;
    private int jumpAtCliff;
    private int wallLimit;
    float untilRange;

    public MoveInDirectionAI(AIBrainCapScript creature, bool _away, float _untilRange)
    {
        away = _away;
        untilRange = _untilRange;
    }

    public override void Action(AIBrainCapScript brainCap)
    {
        //get where i want to go - dependent on the target
        Transform target = brainCap.target;
        // Requires brainCap.target to be set. The vector points away from the target, or toward it
        // when not fleeing.
        Vector2 where = brainCap.tf.position - target.position;
        if (!away)
        {
            where = target.position - brainCap.tf.position;
        }

        //reaching goal?
        if (away && where.magnitude > untilRange || !away && where.magnitude < untilRange)
        {
            // && binds tighter than ||. Fleeing ends past untilRange, approaching ends inside it.
            finished = true;
            return; //any more checks not needed
        }

        where = where.normalized;

        //check for WALL and CLIFFS to horizontal
        int wantDir = 0;
        if (where.x > 0)
        {
            wantDir = 1;
        }
        else
        {
            // Zero x counts as left.
            wantDir = -1;
        }

        //Wall from going dir?
        if (IsWall(brainCap, wantDir))
        {
            //wall - try to hop over it
            if (!IsWallScalable(brainCap, wantDir, true))
            {
                //wall is nonscalable, theres no more
                if (IsFloor(brainCap, 0.0f))
                {
                    // Only an unscalable wall met while standing ends the move as failed. In the
                    // air the move carries on.
                    failed = true;
                    finished = true;
                    return; //any more checks not needed
                }
            }
            else
                 GetUp(brainCap);
        }

        //CLIFF only when not rising
        if (!IsFloor(brainCap, wantDir) && where.y >= 0 && IsCliffTooHigh(brainCap, wantDir))
        {
            // Hops a cliff ahead only when not heading downward.
            GetUp(brainCap);
        }
        if (where.y < 0)
        {
            GetDown(brainCap);
        }

        brainCap.SetHoriAxis(wantDir);
    }
}
