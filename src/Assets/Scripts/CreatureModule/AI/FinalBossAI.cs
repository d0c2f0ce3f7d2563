/*
 * Runs the final boss as a timed state machine. IDLE leads to CHASE, and CHASE walks toward the
 * closest hostile player between x 49 and 100 until it is within the chosen attack's maximum ring.
 * ATTACK then faces the target, fires that ability and returns to IDLE. GETANGRY, RESTORE and DIE
 * fire a fixed ability on their first Action, and a separate crawl timer fires ability 5 when the
 * target stays more than 20 units away. decidedAtk carries the attack chosen in CHASE into ATTACK.
 */
using UnityEngine;

public class FinalBossAI : AI
{
    private float crawlTimer;

    public enum State { IDLE, ATTACK, GETANGRY, CHASE, RESTORE, DIE}
    private State state;
    private float stateTimer;
    private int decidedAtk;

    public FinalBossAI(AIBrainCapScript brainCap) {
        SetState(State.IDLE, brainCap);
    }

    public override void Action(AIBrainCapScript brainCap)
    {
        brainCap.target = GameHandler.Instance.GetClosestHostilePlayer(brainCap.tf.position, brainCap.dynamic.GetFaction());
        if(!brainCap.target) {
            return;
        }

        if((brainCap.target.position - brainCap.tf.position).magnitude > 20) {
            // Adds the frame time on each Action while the target is more than 20 units away, and
            // once the sum passes 5, Crawl fires and resets it. The sum is not reset when the
            // target comes closer.
            crawlTimer += Time.deltaTime;
            if(crawlTimer > 5) {
                Crawl(brainCap);
            }
        }

        switch(state) {
            case State.RESTORE:
                // SetState sets the timer to exactly 1, and it is only decremented after this
                // switch, so the ability fires on the first Action in the state.
                if(stateTimer == 1) {
                    brainCap.ActivateAbility(6, BaseAbility.AIUsage.Use.DEFENCE);
                }
                break;
            case State.IDLE: break;
            case State.ATTACK: break;
            case State.DIE:
                if(stateTimer == 1) {
                    brainCap.ActivateAbility(4, BaseAbility.AIUsage.Use.DEFENCE);
                }
                break;
            case State.GETANGRY:
                if(stateTimer == 1) {
                    brainCap.ActivateAbility(6, BaseAbility.AIUsage.Use.DEFENCE);
                }
                break;
            case State.CHASE:
                if(brainCap.motion.LeftWallTouch() || brainCap.motion.RightWallTouch()) {
                    // Touching a wall triggers attack 0 or 1, since integer Range excludes 2.
                    brainCap.ActivateAbility(Random.Range(0, 2), BaseAbility.AIUsage.Use.ATTACK);
                }
                else {
                    if(brainCap.target.position.x > brainCap.tf.position.x) {
                        // Movement is limited to x between 49 and 100. At a bound, with the target
                        // more than 15 units away, ability 2 becomes the planned attack.
                        if(brainCap.tf.position.x < 100) {
                            brainCap.SetMoveAxis(Vector2.right);
                        }
                        else if((brainCap.target.position - brainCap.tf.position).magnitude > 15) {
                            decidedAtk = 2;
                        }
                    }
                    else {
                        if(brainCap.tf.position.x > 49) {
                            brainCap.SetMoveAxis(Vector2.right * -1);
                        }
                        else if((brainCap.target.position - brainCap.tf.position).magnitude > 15) {
                            decidedAtk = 2;
                        }
                    }
                    
                    // Entering ATTACK fires decidedAtk immediately from SetState.
                    if((brainCap.tf.position - brainCap.target.position).magnitude < brainCap.GetAbilityRingMax(decidedAtk)) {
                        SetState(State.ATTACK, brainCap);   
                    }
                }
                break;
        }

        stateTimer -= Time.deltaTime;
        if(stateTimer <= 0) {
            switch(state) {
                case State.IDLE:
                    SetState(State.CHASE, brainCap);
                    break;
                case State.ATTACK:
                    SetState(State.IDLE, brainCap);
                    break;
                case State.GETANGRY:
                    SetState(State.CHASE, brainCap);
                    break;
                // RESTORE does not leave on its own; its timer keeps falling below zero.
                case State.RESTORE: break;
                // An expired chase re-enters CHASE, which picks a new decidedAtk.
                case State.CHASE: 
                case State.DIE:
                    SetState(State.CHASE, brainCap);
                    break;
            }
        }
    }

    public void Crawl(AIBrainCapScript brainCap) {
        crawlTimer = 0;
        brainCap.ActivateAbility(5, BaseAbility.AIUsage.Use.DEFENCE);
    }

    public void SetState(State set, AIBrainCapScript brainCap)
    {
        switch(set) {
            case State.IDLE:
                stateTimer = .8f;
                break;
            case State.ATTACK:
                if(brainCap.target.position.x > brainCap.tf.position.x) {
                    brainCap.motion.SetFaceDirection(Vector2.right);
                }
                else {
                    brainCap.motion.SetFaceDirection(Vector2.right * -1);
                }

                brainCap.ActivateAbility(decidedAtk, BaseAbility.AIUsage.Use.ATTACK);
                stateTimer = 1;
                break;
            case State.CHASE:
                stateTimer = 5;

                //decide if will use ability to position self
                if(Random.value > 0.75f && brainCap.GetComponent<FinalBossCreatureScript>().progress >= 2) {
                    decidedAtk = 3;
                }

                //decide if should use movement instead
                else if((brainCap.tf.position - brainCap.target.position).magnitude < brainCap.GetAbilityRingMax(1)) {
                    decidedAtk = Random.Range(0, 2);
                }
                else {
                    decidedAtk = Random.Range(0, 3);
                }
                break;
            case State.DIE:
                // Dying also mutes the music.
                MusicHandlerScript.Instance.MuteMusic(true);
                stateTimer = 1;
                break;
            case State.GETANGRY:
                stateTimer = 1.0f;
                break;
            case State.RESTORE:
                stateTimer = 1.0f;
                break;
        }

        state = set;
    }
}
