/*
 * Drives a multi-phase boss on top of CreatureScript. In the armored phase each part spot has its
 * own health and breaks into a bone part when drained; once all parts are broken the boss speeds
 * up and enters the skeleton phase, where one of the potentialWeakSpots at a time blinks and takes
 * damage. Three destroyed weak spots switch to the restoring phase, which reattaches the parts
 * saved in Init one by one and then returns to armored. progress counts these steps, and the AI is
 * told to die at 4: broken armor gives 1, three weak spots 2, armor broken again 3, and three more
 * weak spots 4.
 */
using UnityEngine;

public class FinalBossCreatureScript : CreatureScript {
    private float[] partHealth;

    public GameObject partBreakEffect;
    public GameObject shockEffect;

    public Material cyberBoneMat;
    public Material restoredMat;

    private GameObject[] restoreParts;

    public Material throbbingWeakSpotMat;
    public int[] potentialWeakSpots;

    private int throbbingWeakSpotNum = -1;
    private float throbbingWeakSpotHealth;

    private BodyPartScript throbbingPart;
    private float throbbingBlinkTimer;

    private float timer;
    private int restoreCount;
    private int weakSpotsHit;

    private AIBrainCapScript brainCap;

	/// <summary>
	/// Starting health of each armored part and of each weak spot.
	/// </summary>
	private int partHP = 14;
	private int weakSpotHP = 25;

	private Phase phase;

    [HideInInspector]
    public int progress;

    /// <summary>
    /// The health array and the saved part objects are set up before base.Init runs.
    /// </summary>
    public override void Init() {
        // Fill the hp array with the max hp
        partHealth = new float[partSpots.Length];
        for (int i = 0; i < partHealth.Length; i++) {
            partHealth[i] = partHP;
        }

        // Save the parts to a new array, so they can be restored later.
        restoreParts = new GameObject[partSpots.Length];
        for (int i = 0; i < restoreParts.Length; i++) {
            restoreParts[i] = partSpots[i].part;
        }

        brainCap = GetComponent<AIBrainCapScript>();

        base.Init();
    }

    public override void Update() {
        if (phase == Phase.SKELETON) {
            //Blink
            if (throbbingPart) {
                throbbingBlinkTimer += Time.deltaTime;
                if (throbbingBlinkTimer > 0.15f) {
                    throbbingPart.SetMaterial(cyberBoneMat);
                } else {
                    throbbingPart.SetMaterial(throbbingWeakSpotMat);
                }

                if (throbbingBlinkTimer >= 0.3f) {
                    throbbingBlinkTimer = 0f;
                }

                timer += Time.deltaTime;
                if (timer > 14f) {
                    SetNoWeakSpot();
                    timer = 0f;
                }
            } else {
                //Reset
                timer += Time.deltaTime;
                if (timer > 15f) {
                    SetRandomWeakSpot();
                    timer = 0f;
                }
            }
        } else if (phase == Phase.RESTORING && brainCap.usingAbility == -1) {
            timer += Time.deltaTime;
            if (timer * 8f > restoreCount) {
                RestorePart(restoreCount);
                restoreCount++;

                if (restoreCount >= partSpots.Length) {
                    ((FinalBossAI)brainCap.GetAI()).SetState(FinalBossAI.State.IDLE, brainCap);
                    phase = Phase.ARMORED;
                }
            }
        }

        base.Update();
    }

    public override void DamagePart(int num, float dmg) {
        switch (phase) {
        case Phase.ARMORED:
            if (partSpots[num].part != null && partHealth[num] > 0f) {
                partHealth[num] -= dmg;

                if (partHealth[num] <= 0f) {
                    BreakPart(num);
                }
            }
            break;
        case Phase.SKELETON:
            // Damage in this phase goes to the single weak spot pool, whichever num is hit; num
            // only places the shock effect.
            throbbingWeakSpotHealth -= dmg;
            if (throbbingWeakSpotHealth <= 0f) {
                GameHandler.Instance.PlayClip(Clip.BREAK);
                GameHandler.Instance.PlayClip(Clip.BOSSSCREAM);
                Instantiate(shockEffect, partSpots [num].part.GetComponent<BodyPartScript> ().parts [0].transform.position, Random.rotation);
                SetNoWeakSpot();

                GetAngry();

                weakSpotsHit++;
            }

            // After three weak spots the boss either dies at progress 4, or slows down and starts
            // restoring with the counter and timer reset.
            if (weakSpotsHit >= 3) {
                weakSpotsHit = 0;
                progress++;

				print(progress);
                if (progress >= 4) {
                    ((FinalBossAI)brainCap.GetAI()).SetState(FinalBossAI.State.DIE, brainCap);
                } else {
                    motion.m.maxMoveSpeed = 6f;
                    motion.anim.FindAnimByName("run").speed = 0.25f;
    
                    phase = Phase.RESTORING;
                    ((FinalBossAI)brainCap.GetAI()).SetState(FinalBossAI.State.RESTORE, brainCap);
    
                    restoreCount = 0;
                    timer = 0f;
                }
            }

			break;
        case Phase.RESTORING:
            break;
        }
    }

    void RestorePart(int num) {
        // The electric clip plays only for even-numbered parts.
        if (num % 2 == 0) {
            GameHandler.Instance.PlayClip(Clip.ELECTROHIT, true);
        }

        Instantiate(shockEffect, partSpots[num].part.GetComponent<BodyPartScript>().parts[0].transform.position, Random.rotation);
        BodyPartScript part = ((GameObject)Instantiate(restoreParts[num], transform.position, Quaternion.identity)).GetComponent<BodyPartScript>();

        part.Attach(this, num);
        part.SetMaterial(restoredMat);
        part.ActivateHurtBoxes(true);

        // A restored part gets full health again, so the armored phase can break it anew.
        partHealth[num] = partHP;
    }

    /// <summary>
    /// num indexes potentialWeakSpots, not partSpots, and is stored so that SetRandomWeakSpot can
    /// avoid repeating it.
    /// </summary>
    void SetWeakSpot(int num) {
        throbbingPart = partSpots[potentialWeakSpots[num]].part.GetComponent<BodyPartScript>();
        throbbingPart.SetMaterial(throbbingWeakSpotMat);
        throbbingPart.ActivateHurtBoxes(true);

        throbbingWeakSpotNum = num;
        throbbingWeakSpotHealth = weakSpotHP;
    }

    void BreakPart(int num) {
        GameHandler.Instance.PlayClip(Clip.BOOMWABWAB, true);
        GameHandler.Instance.PlayClip(Clip.BREAK, true);
        Instantiate(partBreakEffect, partSpots[num].part.GetComponent<BodyPartScript>().parts[0].transform.position, partBreakEffect.transform.localRotation);
        // The broken part is replaced by the spot's GUIObject in bone material, with hurt boxes
        // off.
        BodyPartScript part = ((GameObject)Instantiate(partSpots[num].GUIObject, transform.position, Quaternion.identity)).GetComponent<BodyPartScript>();

        part.Attach(this, num);
        part.SetMaterial(cyberBoneMat);
        part.ActivateHurtBoxes(false);

        // The phase changes only when every part's health is at zero or below.
        for (int i = 0; i < partHealth.Length; i++) {
            if (partHealth[i] > 0f) {
                return;
            }
        }

        motion.m.maxMoveSpeed = 12f;
        motion.anim.FindAnimByName("run").speed = 0.5f;

        phase = Phase.SKELETON;

        progress++;
    }

    void SetNoWeakSpot() {
        if (throbbingPart) {
            throbbingPart.SetMaterial(cyberBoneMat);
            throbbingPart.ActivateHurtBoxes(false);
            throbbingPart = null;
        }
        timer = 0f;
        throbbingBlinkTimer = 0f;
    }

    void SetRandomWeakSpot() {
        SetNoWeakSpot();
        int num = Random.Range(0, potentialWeakSpots.Length);
        // A roll equal to the previous weak spot moves to the next index, wrapping around, e.g.
        // with 3 spots and a previous spot of 2, a roll of 2 becomes 0.
        if (num == throbbingWeakSpotNum) {
            num++;
            if (num >= potentialWeakSpots.Length) {
                num = 0;
            }
        }

        SetWeakSpot(num);
    }

    /// <summary>
    /// Interrupts abilities, AI input, motion coroutines and stun before setting the AI to its
    /// angry state.
    /// </summary>
    void GetAngry() {
        StopAllAbilities();
        brainCap.ClearInput();
        brainCap.ClearNewInputs();
        motion.StopAllCoroutines();
        motion.LockMotion(false);
        ctrl.StopStun();

        ((FinalBossAI)brainCap.GetAI()).SetState(FinalBossAI.State.GETANGRY, brainCap);
    }

    enum Phase {
        ARMORED,
        SKELETON,
        RESTORING
    }
}
