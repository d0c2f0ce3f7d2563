using UnityEngine;

/// <summary>
/// Walks horizontally to an x point. The direction is fixed when the point is set, so overshooting
/// still counts as arriving.
/// </summary>
public class MoveToXPointAI : AI
{
    private int going;
    private float target;

    public MoveToXPointAI(AIBrainCapScript creature, float point)
    {
        target = point;
        if (creature.tf.position.x < target)
        {
            going = 1;
        }
        else
        {
            going = -1;
        }
    }

    public override void Action(AIBrainCapScript brainCap)
    {
        //moved to proper point?
        if ((going == 1 && brainCap.tf.position.x >= target) || (going == -1 && brainCap.tf.position.x <= target))
        {
            finished = true;
        }
        else
        {
            //is there wall or a pit?
            if (IsWall(brainCap, going))
            {
                //wall - try to hop over it
                if (!IsWallScalable(brainCap, going))
                {
                    //wall is nonscalable, theres no more
                    if (IsFloor(brainCap, 0.0f))
                    {
                        // An unscalable wall ends the move while on the floor, without marking it
                        // failed. In the air this tick just skips moving.
                        finished = true;
                    }
                    return; //any more checks not needed
                }
                else
                     GetUp(brainCap);
            }

            // Looks 2.5 units ahead and stops rather than walking into a pit too deep to climb
            // back from.
            if (!IsFloor(brainCap, going * 2.5f) && IsCliffTooHigh(brainCap, going * 2.5f))
            {
                //one space way is pit, no moving that way
                finished = true;
                return; //any more checks not needed
            }

            brainCap.SetHoriAxis(going);
        }
    }

    /// <summary>
    /// Recomputes the direction only. finished is left as it was.
    /// </summary>
    public void SetPoint(AIBrainCapScript brainCap, float point)
    {
        target = point;
        if (brainCap.tf.position.x < target)
        {
            going = 1;
        }
        else
        {
            going = -1;
        }
    }
}
