/*
 * Runs a mini boss that keeps a hostile target for a while after losing sight of it, faces it, and
 * attacks on a random 1 to 2.5 timer. From more than 10 units away it fires ability 0 after a
 * further roll delay; up close it picks a normal attack.
 */
using UnityEngine;

public class MiniBossAI : AI
{
    protected float instinctTimer;
    protected float atkTimer;
    protected float rollTimer;

    public MiniBossAI(AIBrainCapScript brainCap)
    {
        StartTimer();
        instinctTimer = 5;
        rollTimer = Random.Range(0f, 2.5f);
    }

    private void StartTimer()
    {
        atkTimer = Random.Range(1.0f, 2.5f);
    }

    public override void Action(AIBrainCapScript brainCap)
    {
        if (!brainCap.vision.GetClosest(FactionRelation.hostile))
        {
            // The last target is kept until instinctTimer runs out; the timer is reset to 5 on
            // every sighting and counted down by updateAIInterval.
            instinctTimer -= brainCap.updateAIInterval;
            if(instinctTimer <= 0) {
                brainCap.target = null;
            }
        }
        else {
            brainCap.target = brainCap.vision.GetClosest(FactionRelation.hostile);
            instinctTimer = 5;
        }

        if (brainCap.target == null)
        {
            StartTimer();
            return;
        }

        //decide lookDirection
        if (brainCap.target.position.x > brainCap.tf.position.x)
        {
            brainCap.motion.SetFaceDirection(Vector2.right);
        }
        else
        {
            brainCap.motion.SetFaceDirection(Vector2.right * -1);
        }

        atkTimer -= brainCap.updateAIInterval;
        if (atkTimer <= 0)
        {
            //only continue rolling if not close
            if (Mathf.Abs(brainCap.target.position.x - brainCap.tf.position.x) > 10)
            {
                // The roll delay only counts down once atkTimer has expired; while atkTimer runs,
                // it is rerolled on each Action.
                rollTimer -= brainCap.updateAIInterval;
                if (rollTimer <= 0)
                {
                    brainCap.ActivateAbility(0, BaseAbility.AIUsage.Use.ATTACK);
                    StartTimer();
                }
            }
            else
            {
                int num = brainCap.PickAbility(BaseAbility.AIUsage.Use.ATTACK, AIBrainCapScript.AllowAbility.ONLY_NORMAL);
                if (num >= 0)
                {
                    brainCap.ActivateAbility(num, BaseAbility.AIUsage.Use.ATTACK);
                }
                // The attack timer restarts even when no normal attack qualified.
                StartTimer();
            }
        }
        else
        {
            rollTimer = Random.Range(.5f, 2.5f);
        }
    }

}
