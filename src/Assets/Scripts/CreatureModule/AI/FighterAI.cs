/*
 * Runs a fighter that switches between attack, spacing and defensive sub-behaviours held in subAI,
 * each with its own random time limit. Every Action first judges whether the fighter and the
 * closest hostile player are safely above ground. It then runs StayingAlive, which covers pit
 * avoidance, dodging projectiles, reacting to repeated hits and capping horizontal speed. Only
 * while above ground does it advance the state timer and the sub-behaviour. The map centre, taken
 * from the level width, is the direction used both to escape pits and to brake.
 */
using UnityEngine;

public class FighterAI : AI
{

    public enum State { ATTACK, SPACING, DEFENSIVE }

    int center;

    bool aboveGround;
    bool targetAboveGround;

    //ledge ai variables
    bool decidedLedgeAI;
    int decidedAtk;

    public State state;
    private float stateTimer;

    private float dodgeTimer;

    private AI situationalAI;

    public FighterAI(AIBrainCapScript brainCap)
    {
        // Half the level width, truncated: a width of 41 gives column 20.
        center = (int)(LevelScript.Instance.sizeX * 0.5f);

        //set default state based on whether there is a target
        brainCap.target = GameHandler.Instance.GetClosestHostilePlayer(brainCap.tf.position, brainCap.dynamic.GetFaction());
        if (brainCap.target)
        {
            SetState(State.ATTACK, brainCap);
        }
        else
        {
            SetState(State.DEFENSIVE, brainCap);
        }
    }

    public void SetState(State s, AIBrainCapScript brainCap)
    {
        switch (s)
        {
            case State.ATTACK:
                subAI = new AttackAI(brainCap);
                // Integer Random.Range excludes the maximum, so ATTACK lasts 5 to 9 and the other
                // states 1 or 2. The timer is counted down by updateAIInterval on each Action.
                stateTimer = Random.Range(5, 10);
                break;
            case State.SPACING:
                subAI = new SpacingAI(brainCap, brainCap.target);
                stateTimer = Random.Range(1, 3);
                break;
            case State.DEFENSIVE:
                subAI = new DefensiveAI(brainCap);
                stateTimer = Random.Range(1, 3);
                break;
        }
        state = s;
    }

    public override void Action(AIBrainCapScript brainCap)
    {
        // Above ground means more than 7 units from a horizontal edge and either over ground or at
        // a safe height. The same test is applied to the target, using positions offset by 0.5
        // before truncation.
        aboveGround = DistanceToHorEdge(brainCap.tf) > 7 && (IsAboveGround(brainCap.motion) || IsOnSafeHeight(brainCap));
        brainCap.target = GameHandler.Instance.GetClosestHostilePlayer(brainCap.tf.position, brainCap.dynamic.GetFaction());
        if (brainCap.target != null)
        {
            targetAboveGround = DistanceToHorEdge(brainCap.target) > 7 && (IsAboveGround(brainCap.target.GetComponent<MotionScript>()) || OnSafeHeight((int)(brainCap.target.position.x + 0.5f), (int)(brainCap.target.position.y + 0.5f), brainCap));
        }
        else
        {
            targetAboveGround = false;
        }

        StayingAlive(brainCap);
        if (aboveGround)
        {

            //switch States
            if (!targetAboveGround && state == State.ATTACK)
            {
                // States are ordered ATTACK, SPACING, DEFENSIVE, so Range(1, 3) picks SPACING or
                // DEFENSIVE when the target is off safe ground.
                SetState((State)Random.Range(1, 3), brainCap);
            }

            stateTimer -= brainCap.updateAIInterval;
            if (stateTimer <= 0)
            {
                //no attack on ground
                if (!targetAboveGround)
                {
                    // Re-entering the current state just restarts its sub-behaviour and timer.
                    SetState(state, brainCap);
                }
                else
                {
                    State next = (State)Random.Range(0, 3);
                    // A repeat is rerolled only once, so the same state can still come back.
                    if (next == state)
                    {
                        next = (State)Random.Range(0, 3);
                    }
                    SetState(next, brainCap);
                }
            }

            subAI.Action(brainCap);
            if (subAI.finished)
            {
                if (!targetAboveGround)
                    SetState(State.DEFENSIVE, brainCap);
                else SetState(State.ATTACK, brainCap);
            }
        }
    }

    void StayingAlive(AIBrainCapScript brainCap)
    {
        if (!aboveGround)
        {
            // Off safe ground, pit avoidance toward the centre takes over and the hit count is
            // dropped.
            AvoidPits(brainCap, center, targetAboveGround);
            brainCap.hitsRecieved = 0;
        }
        else
        {
            Transform proj = brainCap.ProjectileClose();
            // After a dodge, dodgeTimer blocks new dodges until 0.6 has been counted down in
            // updateAIInterval steps.
            if (dodgeTimer > 0)
            {
                dodgeTimer -= brainCap.updateAIInterval;
            }
            else if (proj)
            {
                // A projectile above the creature always draws a defence attempt; otherwise it is
                // a coin flip between defence and a jump.
                if (Random.value > .5f || proj.position.y > brainCap.tf.position.y)
                {
                    int num = brainCap.PickAbility(BaseAbility.AIUsage.Use.DEFENCE);
                    if (num != -1 && brainCap.canDoAbility(num))
                    {
                        brainCap.ActivateAbility(num, BaseAbility.AIUsage.Use.DEFENCE);
                    }
                }
                else
                {
                    brainCap.SetNewButton(Button.jump, 1.0f);
                }
                brainCap.hitsRecieved = 0;
                dodgeTimer = 0.6f;
            }

            //if hit a lot but the projectile check didn't catch it
            if (brainCap.hitsRecieved > brainCap.hitsMax)
            {
                // The threshold is rerolled each time it is exceeded. A defence ability is tried
                // 60% of the time, otherwise a jump.
                brainCap.hitsRecieved = 0;
                brainCap.hitsMax = Random.Range(brainCap.hitToleranceBeforeShield, brainCap.hitToleranceBeforeShield + 3);

                if (Random.value > .4f)
                {
                    int num = brainCap.PickAbility(BaseAbility.AIUsage.Use.DEFENCE);
                    if (num != -1 && brainCap.canDoAbility(num))
                    {					
                        brainCap.ActivateAbility(num, BaseAbility.AIUsage.Use.DEFENCE);
                    }
                }
                else
                {
                    brainCap.SetNewButton(Button.jump, 1.0f);
                }
            }

            //limit horizontal speed
            if (Mathf.Abs(brainCap.motion.GetVelocity().x) > brainCap.motion.m.GetMaxMoveSpeed() + 8)
            {
                // Above max move speed + 8, the creature steers toward the centre, e.g. pressing
                // left when it is to the right of it.
                if (brainCap.tf.position.x > center)
                {
                    brainCap.SetHoriAxis(-1);
                }
                else
                {
                    brainCap.SetHoriAxis(1);
                }
            }
        }

        //mid-air-jump
        if (brainCap.motion.GetMotionState() == MotionState.jumping)
        {
            // Jump stays held for as long as the motion state is jumping.
            brainCap.SetButton(Button.jump, 1);
        }
    }
}
