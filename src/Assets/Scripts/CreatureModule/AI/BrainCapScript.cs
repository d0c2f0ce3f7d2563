/*
 * Drives an AI-controlled creature by standing in for a player's controller. The AI objects write
 * button and axis values into a private input table, and the overridden ControlScript getters read
 * them back as if from a joystick. Update counts down a think interval; on each tick it refreshes
 * vision, clears held inputs and lets either a running ability or the current AI write new input.
 * Helper methods pick and vet abilities by usage, range, edge safety and special-slot rules,
 * returning an ability index or -1. Hit counts, short-lived escape advice from trigger zones and
 * the creature's start column are kept here for the AI objects to read.
 */
using UnityEngine;
using System.Collections;

public class AIBrainCapScript : ControlScript
{
    //serialized
    public VisionScript vision;
    [HideInInspector]
    public LevelScript lvl;
    private AI ai;
    [HideInInspector]
    public Transform target;

    public enum AIType { GROUND_BADDIE, AIR_BADDIE, ROAMING, FIGHTER, STAND_STILL, MINIBOSS, FINALBOSS }
    public AIType aiType = AIType.ROAMING;
    public enum AllowAbility { ONLY_SPECIAL, ONLY_NORMAL, ALL }
    public float specialAbilityChance = 1.0f;

    public float waitTimeMin;
    public float waitTimeMax;

    public float situationalChance;

    [HideInInspector]
    public int hitsRecieved;
    [HideInInspector]
    public int hitsMax;
    public int fleeWhenAloneAtDamage = 50;
    public int hitToleranceBeforeShield = 6;
    float countTillResetHits;

    public float updateAIInterval;
    private float updateAITimer;

    public int dialogNum;
    public Clip talkSound;

    [HideInInspector]
    public MotionScript motion;
    CreatureScript creature;
    [HideInInspector]
    public Transform tf;

    //deciding use
    [HideInInspector]
    public int usingAbility = -1;

    //ai regarding staying alive
    public Vector2 stayAliveAdvice;
    public float adviceDuration;

    [HideInInspector]
    public int startPos;

    void Awake()
    {
        // The DynamicObject is fetched in Awake so that Start can read its respawn flag and the AI
        // objects can read its faction.
        dynamic = GetComponent("DynamicObject") as DynamicObject;
    }

    void Start()
    {
        lvl = LevelScript.Instance;
        motion = GetComponent("MotionScript") as MotionScript;
        creature = GetComponent("CreatureScript") as CreatureScript;
        controlType = "AI";
        tf = transform;
        motion.tf = transform;
        // Rounds the spawn x to the nearest whole column for non-negative positions, e.g. 3.6 +
        // 0.5 = 4.1 becomes 4.
        startPos = (int)(tf.position.x + 0.5f);
        // A random phase between 0 and updateAIInterval staggers the first Think, so creatures
        // spawned on the same frame do not all think on the same frame.
        updateAITimer = Random.value * updateAIInterval;

        GameState state = GameHandler.Instance.GetGameState();
        // In the tournament lobby and ceremony the creature just gets a DroolAI and is not
        // registered as a player, whatever its aiType.
        if (state == GameState.TOURNAMENT_LOBBY || state == GameState.TOURNAMENT_CEREMONY)
        {
            SetAI(new DroolAI(this, 0));
        }
        else
        {
            ResetAI();

            //enemy respawns
            if (dynamic.respawn)
            {
                // Respawning enemies are registered with the game handler in every state except
                // those two.
                GameHandler.Instance.AddPlayer(gameObject);
            }
        }

        // Integer Random.Range excludes the maximum, so a tolerance of 6 gives a threshold of 6, 7
        // or 8 hits.
        hitsMax = Random.Range(hitToleranceBeforeShield, hitToleranceBeforeShield + 3);
    }

    // Changes which AI this brain runs, Returns the AI that was set
    public AI SetAI(AI _ai)
    {
        ai = _ai;
        return ai;
    }

    public AI GetAI()
    {
        return ai;
    }

    // Sets AI to default for current aiType, Returns AI that was set
    public AI ResetAI()
    {
        switch (aiType)
        {
            // ROAMING and FIGHTER assign their AI from a coroutine, so for these two types the
            // return value is still the AI that was set before the call, which may be null.
            case AIType.ROAMING:
                StartCoroutine(SetRoamAIAfter(1.5f));
                break;
            case AIType.FIGHTER:
                // Fighters act with no wait between decisions.
                waitTimeMin = 0;
                waitTimeMax = 0;
                StartCoroutine(StartFighterAI());
                break;
            case AIType.GROUND_BADDIE:
                SetAI(new GroundBaddieAI(this));
                break;
            case AIType.AIR_BADDIE:
                SetAI(new AirBaddieAI(this));
                break;
            case AIType.STAND_STILL:
                SetAI(new DroolAI(this, 0));
                break;
            case AIType.MINIBOSS:
                SetAI(new MiniBossAI(this));
                break;
            case AIType.FINALBOSS:
                SetAI(new FinalBossAI(this));
                break;
        }

        return ai;
    }

    // after x time, set to roaming AI, Returns AI to be set
    public IEnumerator SetRoamAIAfter(float after)
    {
        // Until the delay ends, ai keeps its previous value, so Think does nothing if that value
        // was null.
        yield return new WaitForSeconds(after);

        SetAI(new RoamingCreatureAI(this, 8.0f, 3.0f));
    }

    //needs to wait a frame otherwise opponent may not be spawned
    private IEnumerator StartFighterAI()
    {
        yield return new WaitForEndOfFrame();

        SetAI(new FighterAI(this));
    }

    void Update()
    {
        CtrlUpdate();
        // New-press flags are cleared right after CtrlUpdate has consumed them. Think runs later
        // in this same Update, so a SetNewButton made there survives into exactly one CtrlUpdate
        // on the next frame.
        ClearNewInputs(); //NEW


        // countTillResetHits starts at 0, so the first frame already resets it. Afterwards
        // hitsRecieved is zeroed every hitToleranceBeforeShield * 2 seconds, e.g. every 12 s for a
        // tolerance of 6.
        countTillResetHits -= Time.deltaTime;
        if (countTillResetHits < 0)
        {
            hitsRecieved = 0;
            countTillResetHits = hitToleranceBeforeShield * 2;
        }


        //AI get what to do from things that target it
        if (stayAliveAdvice != Vector2.zero)
        {
            // Advice from an AIGo trigger lasts 0.25 s after the last OnTriggerStay refresh, then
            // drops back to zero.
            adviceDuration -= Time.deltaTime;
            if (adviceDuration < 0)
            {
                stayAliveAdvice = Vector2.zero;
            }
        }
        if (Input.GetKeyDown(KeyCode.T) && ai != null)
        {
            // Pressing T calls the current AI's OnSafeHeight with the creature's truncated grid
            // position.
            ai.OnSafeHeight((int)tf.position.x, (int)tf.position.y, this);
        }

        updateAITimer += Time.deltaTime;
        if (updateAITimer >= updateAIInterval)
        {
            // Order matters here. Vision is refreshed before thinking, and held values are zeroed
            // so that only what this Think sets stays pressed until the next tick; new-press flags
            // are not touched.
            vision.Reevaluate();
            ClearInput();
            Think(); //CREATE INPUT
            updateAITimer = 0;
        }
    }

    void OnTriggerStay(Collider other)
    {
        // Only Vision-layer objects whose name contains AIGo give advice. Right is checked before
        // Left and Up, and a name with none of them still refreshes adviceDuration without
        // changing the direction.
        if (other.gameObject.layer == LayerMask.NameToLayer("Vision") && other.gameObject.name.Contains("AIGo"))
        {
            if (other.gameObject.name.Contains("Right"))
            {
                stayAliveAdvice = new Vector2(1, 0);
            }
            else if (other.gameObject.name.Contains("Left"))
            {
                stayAliveAdvice = new Vector2(-1, 0);
            }
            else if (other.gameObject.name.Contains("Up"))
            {
                stayAliveAdvice = new Vector2(0, 1);
            }
            adviceDuration = 0.25f;
        }
    }

    private void Think()
    {
        // An ability in progress gets its input first. If UseAbility ends it by setting
        // usingAbility back to -1, the AI's Action still runs in this same Think.
        if (usingAbility != -1)
        {
            UseAbility(usingAbility);
        }

        if (usingAbility == -1 && !isStunned && ai != null)
        {
            ai.Action(this);
        }
    }

    public void DropRewards()
    {
        // The collection is loaded once and saved once after the loop. In adventure mode parts are
        // dropped into the level at the respawn position instead, so the collection is saved
        // without additions.
        PartCollection collection = SaveScript.LoadCollection();
        for (int i = 0; i < creature.partSpots.Length; i++)
        {
            if (creature.partSpots[i].part != null)
            {
                if (creature.partSpots[i].drop)
                {
                    //give adventure rewards
                    if (GameHandler.Instance.GetGameState() == GameState.ADVENTURE)
                    {
                        creature.partSpots[i].part.GetComponent<BodyPartScript>().DetachAndDropAt(creature, BodyPartState.appear, LevelScript.Instance.GetRespawnPos());
                    }
                    //tourney
                    else
                    {
                        SaveScript.AddPartToCollection(creature.partSpots[i].part.name, 1, ref collection);
                    }
                }
            }
        }
        SaveScript.SaveCollection(collection);
    }

    //returns if ability exists and is ready
    public bool canDoAbility(int num)
    {
        // True only when the creature is not stunned and the ability's own requirements hold.
        return !isStunned && creature.Ability(num).MeetsRequirements();
    }

    public bool AbilityIsSafe(int num, BaseAbility.AIUsage.Use use)
    {
        // Only ATTACK and CLIMB uses are vetted; every other use is allowed.
        if (use != BaseAbility.AIUsage.Use.ATTACK && use != BaseAbility.AIUsage.Use.CLIMB)
        {
            return true;
        }

        // if am near an edge, don't use this ability
        if (IsNearEdge())
        {
            // if is unsafe to attack near an edge, or (in the air and not rising fast) : return false
            if (!creature.Ability(num).isSafeToAttackWithNearEdge || (!motion.onGround && motion.GetVelocity().y < 4)) // NOT NICE AT ALL
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        return true;
    }

    //uses an ability if hitbox is touching ground, or after maxStallTime seconds
    public void ActivateAbility(int num, BaseAbility.AIUsage.Use use)
    {
        // Refusing here leaves usingAbility unchanged, so nothing starts.
        if (!AbilityIsSafe(num, use))
        {
            return;
        }

        // Setting usingAbility makes Think call UseAbility on every later tick instead of the AI,
        // until AIUse reports the ability is done.
        usingAbility = num;
        creature.Ability(num).AIActivateFor(this, use);
    }

    //continue holding down a button until use is false;
    public void UseAbility(int num)
    {
        // When the ability stops, both held values and new-press flags are wiped so that no button
        // stays pressed after it.
        if (!creature.Ability(num).AIUse(this))
        {
            usingAbility = -1;
            ClearInput();
            ClearNewInputs();
        }
    }

    public Transform ProjectileClose()
    {
        // Looks for a projectile within 5 units, passing this creature's faction.
        return vision.ProjectileInRange(tf.position, 5, dynamic.GetFaction());
    }

    public float GetDamage()
    {
        return dynamic.GetDamage();
    }

    public override void GiveHitStun(float duration)
    {
        // Each hitstun counts as a received hit. FighterAI compares this count with hitsMax to
        // trigger a defensive reaction.
        hitsRecieved++;
        base.GiveHitStun(duration);
    }

    public BaseAbility GetAbility(int num)
    {
        return creature.Ability(num);
    }

    public float GetAbilityRingMin(int num)
    {
        return creature.Ability(num).usageAI.approxMin;
    }

    public float GetAbilityRingMax(int num)
    {
        return creature.Ability(num).usageAI.approxMax;
    }


    //picks random ready ability in slot that are situational
    public int CheckSituationalUse(BaseAbility.AIUsage.Use use, Transform target)
    {
        AllowAbility allowAbility = AllowAbility.ALL;
        // Sized to the ability count as the upper bound on candidates; only the first num entries
        // are filled.
        int[] situationalAbilities = new int[creature.abilities.Count];
        int num = 0;
        for (int i = 0; i < creature.abilities.Count; i++)
        {
            // An ability qualifies only if it meets all of these conditions: it is flagged
            // situational, usable for this use, ready, fits the target and safe near edges. It
            // must also not be a special ability lacking an equipped slot (SASlotNum -1). The
            // method returns a uniformly random qualifier, or -1 if none qualifies.
            if (creature.Ability(i).usageAI.useSituational && creature.Ability(i).AICanUseFor(use) && creature.Ability(i).MeetsRequirements() && creature.Ability(i).SituationalFit(target))
            {
                if (!AbilityIsSafe(i, use))
                {
                    continue;
                }
                if (creature.Ability(i).specialAbility && (creature.Ability(i).SASlotNum == -1 || allowAbility == AllowAbility.ONLY_NORMAL))
                {
                    continue;
                }

                situationalAbilities[num] = i;
                num++;
            }
        }
        if (num == 0)
        {
            return -1;
        }
        return situationalAbilities[Random.Range(0, num)];
    }

    public bool HasReturnToStageAbilityLeft()
    {
        // Only equipped special slots are checked; null slots are skipped.
        for (int i = 0; i < creature.SASlots.Length; i++)
        {
            if (creature.SASlots[i] != null && creature.SASlots[i].AICanUseFor(BaseAbility.AIUsage.Use.RETURN_TO_STAGE))
            {
                return true;
            }
        }
        return false;
    }

    public int PickAbility(BaseAbility.AIUsage.Use use)
    {
        return PickAbility(use, AllowAbility.ALL, -1f);
    }

    public int PickAbility(BaseAbility.AIUsage.Use use, AllowAbility allowAbility)
    {
        return PickAbility(use, allowAbility, -1f);
    }

    public bool IsNearEdge()
    {
        // Samples nine points from x - 4 to x + 4 at foot height (centre minus the collider's half
        // height). Any sample that is not above ground counts as being near an edge.
        for (int i = -4; i <= 4; i++)
        {
            if (!lvl.IsAboveGround(new Vector2(tf.position.x + i, tf.position.y - motion.c.bounds.extents.y)))
            {
                return true;
            }
        }
        return false;
    }

    /// <param name="distance">if -1 will be set to current target if exists, else will be ignored</param>
    public int PickAbility(BaseAbility.AIUsage.Use use, AllowAbility allowAbility, float distance)
    {
        // Indices collected here are positions in creature.abilities; special slots contribute
        // their abilitySlotNum.
        int[] abilities = new int[creature.abilities.Count];
        //special or normal?
        if (allowAbility == AllowAbility.ONLY_SPECIAL || allowAbility == AllowAbility.ALL)
        {
            // For ATTACK and DEFENCE the mode is narrowed. A roll below specialAbilityChance
            // switches to ONLY_SPECIAL if at least one equipped special qualifies, and otherwise
            // keeps the passed mode. A failed roll forces ONLY_NORMAL, even when ONLY_SPECIAL was
            // passed; e.g. with a chance of 0.3, a roll of 0.5 gives ONLY_NORMAL.
            if (use == BaseAbility.AIUsage.Use.ATTACK || use == BaseAbility.AIUsage.Use.DEFENCE)
            {
                //should use sp abil?
                if (Random.value < specialAbilityChance)
                {
                    //can use sp ability?
                    for (int i = 0; i < creature.SASlots.Length; i++)
                    {
                        if (creature.SASlots[i] != null && creature.SASlots[i].usageAI.useDecisional && creature.SASlots[i].AICanUseFor(use) && creature.SASlots[i].InRange(distance) && AbilityIsSafe(creature.SASlots[i].abilitySlotNum, use))
                        {
                            allowAbility = AllowAbility.ONLY_SPECIAL;
                            break;
                        }
                    }
                }
                else
                {
                    allowAbility = AllowAbility.ONLY_NORMAL;
                }
            }
        }

        int num = 0;
        
        if (allowAbility == AllowAbility.ONLY_SPECIAL)
        {
            for (int i = 0; i < creature.SASlots.Length; i++)
            {
                if (creature.SASlots[i] != null && creature.SASlots[i].usageAI.useDecisional && creature.SASlots[i].AICanUseFor(use) && creature.SASlots[i].InRange(distance) && AbilityIsSafe(creature.SASlots[i].abilitySlotNum, use))
                {
                    abilities[num] = creature.SASlots[i].abilitySlotNum;
                    num++;
                }
            }
        }
        else if (allowAbility == AllowAbility.ALL)
        {
            // ALL mode does not require useDecisional, and it admits specials only when they are
            // equipped.
            for (int i = 0; i < creature.abilities.Count; i++)
            {
                if (creature.Ability(i).AICanUseFor(use) && creature.Ability(i).InRange(distance))
                {
                    if (!(creature.Ability(i).specialAbility && creature.Ability(i).SASlotNum == -1)) //not special or an unequiped special
                    {
                        if (AbilityIsSafe(i, use))
                        {
                            abilities[num] = i;
                            num++;
                        }
                    }
                }
            }
        }
        else
        {
            // ONLY_NORMAL needs useDecisional and excludes all specials, equipped or not.
            for (int i = 0; i < creature.abilities.Count; i++)
            {
                if (creature.Ability(i).usageAI.useDecisional && creature.Ability(i).AICanUseFor(use) && creature.Ability(i).InRange(distance))
                {
                    if (!creature.Ability(i).specialAbility)
                    {
                        if (AbilityIsSafe(i, use))
                        {
                            abilities[num] = i;
                            num++;
                        }
                    }
                }
            }
        }

        // Returns a uniformly random candidate, or -1 when none qualifies; the callers shown check
        // for -1 before activating.
        if (num == 0)
        {
            return -1;
        }

        return abilities[Random.Range(0, num)];
    }



    // INPUT part
    private float[] AIInputValue = new float[12];
    /// <summary>
    /// AIInputValue holds each button's strength, where 0 means released, and AIInputNew marks a
    /// fresh press. Both arrays have 12 entries indexed by (int)Button.
    /// </summary>
    private bool[] AIInputNew = new bool[12];

    public void ClearInput()
    {
        for (int i = 0; i < 12; i++)
        {
            AIInputValue[i] = 0;
        }
    }

    public void ClearNewInputs()
    {
        for (int i = 0; i < 12; i++)
        {
            AIInputNew[i] = false;
        }
    }

    public void Print(string value)
    {
        print(value);
    }

    private void Look(bool _look)
    {
        vision.gameObject.SetActive(_look);
    }


    // Joystick emulation

    public override bool GetNewButton(Button key)
    {
        // Reports a fresh press only when the key is held and flagged new, and never while the
        // game is paused (timeScale 0) or input is closed.
        if (Time.timeScale == 0 || closeInput)
        {
            return false;
        }
        return (AIInputValue[(int)key] != 0 && AIInputNew[(int)key]);
    }

    public override bool GetButton(Button key)
    {
        if (Time.timeScale == 0 || closeInput)
        {	
            return false;
        }
        return (AIInputValue[(int)key] != 0);
    }

    public void SetButton(Button key, float value)
    {
        AIInputValue[(int)key] = value;
    }

    public void SetNewButton(Button key, float value)
    {
        AIInputValue[(int)key] = value;
        AIInputNew[(int)key] = true;
    }


    public override Vector2 GetMoveAxis()
    {
        if (closeInput)
        {
            return Vector2.zero;
        }
        // Closed input zeroes movement; otherwise the result is the same as the bypass reading.
        return GetMoveAxisBypass();
    }

    public void SetMoveAxis(Vector2 value)
    {
        // The signed vector is split into four non-negative button values, e.g. (-0.5, 1) becomes
        // left 0.5 and up 1, with right and down at 0.
        AIInputValue[(int)Button.right] = 0;
        AIInputValue[(int)Button.left] = 0;
        AIInputValue[(int)Button.up] = 0;
        AIInputValue[(int)Button.down] = 0;

        if (value.x > 0)
        {
            AIInputValue[(int)Button.right] = value.x;
        }
        else if (value.x < 0)
        {
            AIInputValue[(int)Button.left] = Mathf.Abs(value.x);
        }

        if (value.y > 0)
        {
            AIInputValue[(int)Button.up] = value.y;
        }
        else if (value.y < 0)
        {
            AIInputValue[(int)Button.down] = Mathf.Abs(value.y);
        }
    }

    public void SetHoriAxis(float value)
    {
        // Rebuilds the current vertical component from up minus down so that only the horizontal
        // part changes; SetVertAxis does the same for the other axis.
        SetMoveAxis(new Vector2(value, AIInputValue[(int)Button.up] - AIInputValue[(int)Button.down]));
    }

    public void SetVertAxis(float value)
    {
        SetMoveAxis(new Vector2(AIInputValue[(int)Button.right] - AIInputValue[(int)Button.left], value));
    }


    // getters that bypass closed input
    public override bool GetNewButtonBypass(Button key)
    {
        // The bypass getters still return nothing while paused; they only ignore closeInput.
        if (Time.timeScale == 0)
        {
            return false;
        }
        return (AIInputValue[(int)key] != 0 && AIInputNew[(int)key]);
    }

    public override bool GetButtonBypass(Button key)
    {
        if (Time.timeScale == 0)
        {
            return false;
        }
        return AIInputValue[(int)key] != 0;
    }

    public override Vector2 GetMoveAxisBypass()
    {
        if (Time.timeScale == 0)
        {
            return Vector2.zero;
        }

        // Recombines the button values into a signed axis, e.g. right 0 and left 0.5 give x =
        // -0.5.
        return new Vector2()
        {
            x = AIInputValue[(int)Button.right] - AIInputValue[(int)Button.left],
            y = AIInputValue[(int)Button.up] - AIInputValue[(int)Button.down]
        };
    }
}
