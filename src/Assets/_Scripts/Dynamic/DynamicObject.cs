/*
 * Holds the health-like state of a damageable object: damage that GiveDamage caps at 1000, shield
 * life, lives that AddLives keeps between 0 and 99, collected bits, and short-lived flags that
 * mark recent changes. Each of the damage, bits and lives methods sets its change flag and starts
 * a coroutine that clears it after a delay. Die chooses between burying for a timed respawn,
 * burying for good, or dropping loot and destroying the object. Bury disables the motion, creature
 * and control components and parks the object far away; Respawn or UnBury turn them back on.
 */
using UnityEngine;

public class DynamicObject : MonoBehaviour {
    #region Stats
    [HideInInspector] public int bits;
    /// <summary>
    /// Bits total at which the last extra life was granted; GiveBits awards another once bits
    /// exceed it by 64 or more.
    /// </summary>
    [HideInInspector] public int lifeRecievedAtBits;

    public float lethalVelocity;
    public float breakBlocksVelocity;

    public bool negateShieldDamage;

    public float handicap;

    public float extraDamage;
    public float minusDamage;

    float damage;

    /// <summary>
    /// Maximum shield value; Start, Live and FillShield refill shieldLife to it, and AddToShield
    /// clamps to it.
    /// </summary>
    float fullShieldLife = 4f;
    float shieldLife;

    [HideInInspector] public bool shielding;
    [HideInInspector] public bool reflecting;

    public bool indestructible;
    public bool unHittable;
    public bool unshootable;

    public int breakUnstunnableDamage;

    [HideInInspector] public bool redPoisonImmunity;

    public GameObject destroyEffect;
    public GameObject explosionHitbox;
    public GameObject shieldEffect;
    #endregion

    public float atkSpeed = 1f;

    public bool stunnable = true;
    public bool pushable = true;

    public float shieldBreakStunDuration = 5f;

    public bool respawn;

    public float respawnTime = 3f;

    int faction;

    protected Vector3 respawnPos;

    protected bool isDead;
    protected bool isBuried;
    protected bool isInGame;

    public bool human;

    [HideInInspector] public int playerNum;

    public int fullLives;
    int lives;

    /// <summary>
    /// Objects currently counted as hitting this one; IsAlreadyBeingHitBy searches it and
    /// RemoveHitterAfter removes entries after a delay.
    /// </summary>
    [HideInInspector] public GameObject[] isBeingHitBy;
    
    [HideInInspector] public bool isTalking;

    [HideInInspector] public CreatureScript creature;
    ControlScript ctrl;
    MotionScript motion;

    [HideInInspector] public bool shieldHit;
    
    [HideInInspector] public bool hideStatusGUI;

    public Material damageMat;

	BitsIndicatorScript bitsIndicator;
	public GameObject bitsIndicatorPrefab;
    
    [HideInInspector] public bool damageChange;
    [HideInInspector] public bool livesChange;
    [HideInInspector] public bool bitsChange;

    public bool dummy;
    public bool alwaysDrops;

    [HideInInspector] public GameObject minionOwner;

    [HideInInspector] public bool clone;

    public bool softKill;

    public bool dontShowStatus;

	/// <summary>
	/// Caches the sibling components that later methods use, and sets lives from fullLives.
	/// </summary>
	void Awake() {
		creature = GetComponent<CreatureScript> ();
		ctrl = GetComponent<ControlScript> ();
		motion = GetComponent<MotionScript> ();

        FillLives();
	}

	/// <summary>
	/// Each object starts with no bits and a full shield, and is marked as in play.
	/// </summary>
	void Start() {
        bits = 0;
		shieldLife = fullShieldLife;
        isInGame = true;
	}

    public bool IsAlreadyBeingHitBy(GameObject attempt) {
        foreach (GameObject hitter in isBeingHitBy) {
            if (hitter == attempt) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The hitter is read by index before waiting, because the array can shift during the wait;
    /// afterwards it is removed by reference, and only if it is still present.
    /// </summary>
    public System.Collections.IEnumerator RemoveHitterAfter(int num, float after) {
        GameObject hitter = isBeingHitBy[num];
        yield return new WaitForSeconds(after);
        if (ArrayUtilities.GameObjectArrayContains(hitter, ref isBeingHitBy)) {
		    ArrayUtilities.RemoveFromGameObjectArray(hitter, ref isBeingHitBy);
        }
    }

    public void SetFaction(int setF) {
        faction = setF;
    }

    public int GetFaction() {
        return faction;
    }

	public void FillLives() {
		lives = fullLives;
	}

	/// <summary>
	/// Marks lives as changed for one second, starting the reset coroutine only when the flag was
	/// clear, then adds and clamps to 0 to 99, e.g. 98 plus 5 gives 99.
	/// </summary>
	public void AddLives(int amount) {
        if (!livesChange) {
            livesChange = true;
            StartCoroutine(StopLivesChange());
        }

		lives += amount;

		if (lives > 99) {
			lives = 99;
		} else if (lives < 0) {
			lives = 0;
		}
	}

    public System.Collections.IEnumerator StopLivesChange() {
        yield return new WaitForSeconds(1f);
        livesChange = false;
    }

	/// <summary>
	/// Unlike AddLives, this only clamps below zero, so values above 99 are kept.
	/// </summary>
	public void SetLives(int amount) {
		lives = amount;

		if (lives < 0) {
			lives = 0;
		}
	}

	public int GetLives() {
		return lives;
	}

	/// <summary>
	/// Resets the object to a fresh living state: clears diseases, damage and stun, and refills
	/// shield and air jumps. For humans or respawning objects it also adds the object back as a
	/// camera target.
	/// </summary>
	public void Live() {
        if (human || respawn) {
            CameraController.Instance.AddTarget(motion.tf);
        }
		isBuried = false;
		creature.RemoveAllDiseases();
		damage = 0;
		shieldLife = fullShieldLife;
		motion.SetAirJumps(motion.m.airJumpsAmount);
		ctrl.StopStun();
		isDead = false;
        isTalking = false;
	}

	public float GetShieldLife() {
		return shieldLife;
	}

    public float GetFullShieldLife() {
        return fullShieldLife;
    }

    public void SetFullShieldLife(float fs) {
        fullShieldLife = fs;
    }

	public void FillShield() {
		shieldLife = fullShieldLife;
	}

	public void SetShieldLife(float amount) {
		shieldLife = amount;
	}

	public System.Collections.IEnumerator EndUnhittable(float after) {
		yield return new WaitForSeconds(after);
		unHittable = false;
	}

	public System.Collections.IEnumerator EndUnhittableNextFrame() {
		yield return new WaitForEndOfFrame();
		unHittable = false;
	}

	/// <summary>
	/// Notifies the shield ability when there is one, then breaks the shield once its life reaches
	/// zero or below.
	/// </summary>
	public void HitShield(float amount) {
        if (creature.shieldAbility) {
            creature.shieldAbility.ShieldHit();
        }

        shieldLife -= amount;

		if (shieldLife <= 0) {
            creature.shieldAbility.BreakShield();
		}
	}

	/// <summary>
	/// A negative amount can drain the shield and break it; a positive one is capped at
	/// fullShieldLife, e.g. 3.5 plus 1 on a shield of 4 gives 4.
	/// </summary>
	public void AddToShield(float amount) {
		shieldLife += amount;

		if (shieldLife <= 0) {
			creature.shieldAbility.BreakShield();
		} else if (shieldLife > fullShieldLife) {
			shieldLife = fullShieldLife;
		}
	}

	public void SetDamage(float dam) {
		damage = dam;
	}

	/// <summary>
	/// Only STANDARD damage is reduced by minusDamage, and the result never goes negative, e.g. 3
	/// with minusDamage 5 becomes 0 and triggers no flash.
	/// </summary>
	public virtual void GiveDamage(float dmg, DamageType type) {
		if (type == DamageType.STANDARD) {
			dmg -= minusDamage;
		}

		if (dmg < 0) {
			dmg = 0;
		}

		// The hit flash starts only when none is running: the damage material reverts after 0.07 s
		// and damageChange clears after 0.14 s, so hits inside that window do not restart it.
		if (dmg != 0 && !damageChange) {
			if (dmg > 0 && damageMat != null) {
			    creature.GiveEffectMat(damageMat);
            }

			damageChange = true;
			float timeDelay = 0.07f;
			StartCoroutine(StopDamageChange(timeDelay * 2f));
			creature.StartCoroutine(creature.ReturnToOriginalMat(timeDelay));
		}

		damage += dmg;

        // For an unstunnable object, accumulated damage reaching breakUnstunnableDamage wipes the
        // damage and makes it stunnable, e.g. a threshold of 30 breaks after hits of 20 and 15.
        if (!stunnable && breakUnstunnableDamage > 0 && damage >= breakUnstunnableDamage) {
            SetDamage(0);
            stunnable = true;
            GameHandler.Instance.PlayClip(Clip.BREAK);
        }

		if (damage > 1000) {
			damage = 1000;
		}
	}

	public System.Collections.IEnumerator StopDamageChange(float after) {
		yield return new WaitForSeconds(after);
		damageChange = false;
	}

	public void GiveBits(int amount) {
		bits += amount;
		GameHandler.Instance.PlayClip(Clip.GETBIT);
		bool lifeToo = false;

		// The marker moves to the current total rather than rising by 64, e.g. starting from 0,
		// reaching 70 bits grants a life and the next comes at 134.
		if (bits - lifeRecievedAtBits >= 64) {
            lifeRecievedAtBits = bits;
            AddLives(1);
			lifeToo = true;
			GameHandler.Instance.PlayClip(Clip.GETLIFE);
		}

		// The indicator is created once, parented to the object's transform, and reused for later
		// pickups.
		if (bitsIndicator == null) {
			bitsIndicator = ((GameObject)Instantiate (bitsIndicatorPrefab, motion.tf.position, Quaternion.identity)).GetComponent<BitsIndicatorScript>();
			bitsIndicator.transform.parent = motion.tf;
            bitsIndicator.dynamic = this;
		}

		bitsIndicator.AddBit(amount);
		if (lifeToo) {
			bitsIndicator.AddLife(1);
		}
        
        bitsChange = true;
        // Started by name so that the string form of StopCoroutine can cancel the previous timer;
        // each pickup keeps bitsChange on for a fresh 6 seconds.
        StopCoroutine("StopBitsChange");
        StartCoroutine("StopBitsChange", 6);

        GameHandler.Instance.AddTotalBits(amount);
	}

	public System.Collections.IEnumerator StopBitsChange(float after) {
		yield return new WaitForSeconds(after);
		bitsChange = false;
	}

	/// <summary>
	/// The isDead guard makes repeat calls do nothing until Live clears it. A life is taken only
	/// while neither the level end nor the fight winner has been decided.
	/// </summary>
	public virtual void Die() {
        if (isDead) {
            return;
        }

        if (!GameHandler.Instance.levelEndDecided && !GameHandler.Instance.fightWinnerDetermined) {
            SetLives(lives - 1);
        }

		isDead = true;

        if (destroyEffect != null) {
            Instantiate(destroyEffect, transform.position, Quaternion.identity);
        }

        if (explosionHitbox != null) {
            HitBoxScript exHB = ((GameObject)Instantiate(explosionHitbox, transform.position, Quaternion.identity)).GetComponent<HitBoxScript>();
            exHB.owner = gameObject;
            exHB.faction = faction;
        }
        
		if(softKill) {
            GameHandler.Instance.PlayClip(Clip.DESTROYBLOCK);
            Camera.main.GetComponent<CameraController>().ShakeAllInRange(CameraShakes.MEDIUM, transform.position);
        } else {
            GameHandler.Instance.PlayClip(Clip.EXPLODE);
            Camera.main.GetComponent<CameraController>().ShakeAllInRange(CameraShakes.BIG, transform.position);
        }

        // Respawning objects are buried for good when the level or fight is already decided
        // outside level 6, or when no lives remain. Otherwise they are buried for a while, and the
        // Sleep timer brings them back.
        if (respawn) {
            if ((GameHandler.Instance.levelEndDecided ||
                GameHandler.Instance.fightWinnerDetermined) && 
                GameHandler.Instance.atLevel != 6) {

                Bury(true);
            } else if (lives <= 0) {
                Bury(true);
                GameHandler.Instance.PlayerDied(gameObject);
                if (!human) {
                    GameHandler.Instance.CreatureDied(creature);
                }
            } else {
                Bury(false);
            }
        } else {
            // Outside battle matches a non-respawning object drops loot. With alwaysDrops, or when
            // Random.value exceeds 0.58 (about 42 percent of the time), it drops a body part if
            // one can be dropped; in every other case it drops its bits.
            if (GameHandler.Instance.GetGameState() != GameState.BATTLE_MATCH) {
                if (alwaysDrops || Random.value > 0.58f) {
                    if (creature.CanDropAPart()) {
                        creature.DetachAmountOfBodyParts(1);
                    } else {
                        DropBits(creature.bitsAmount);
                    }
                } else {
                    DropBits(creature.bitsAmount);
                }
            }

            GameHandler.Instance.CreatureDied(creature);

            Destroy(gameObject);
        }
	}

    public void DropBits(int amount) {
        if (creature.bit != null) {
            for (int i = 0; i < amount; i++) {
                Instantiate(creature.bit, creature.tf.position, Quaternion.identity);
            }
        }
    }

	/// <summary>
	/// justStandy takes the object out of the game with no respawn timer and empties a human's
	/// inventory; otherwise Sleep calls Respawn after respawnTime. Either way motion, creature and
	/// control are disabled and the object is moved to a height of one million.
	/// </summary>
	public virtual void Bury(bool justStandy) {
		isBuried = true;
		unHittable = true;
        if (justStandy) {
            isInGame = false;
        }
		creature.StopCoroutine("UnhittableBlink");
		creature.StopAllAbilities();
		creature.RemoveAllDiseases();

        if (justStandy && human) {
            creature.EmptyInventory();
        }
        
        damageChange = false;
        bitsChange = false;
        if (livesChange) {
            StartCoroutine(StopLivesChange());
        }

		motion.SetVelocity(Vector3.zero);
		motion.StopAllCoroutines();
		motion.anim.CorrectRotation();
		motion.HandleMovementBroadcasts();
		motion.anim.ReturnToMotionBasedAnim();
		motion.enabled = false;
		creature.enabled = false;
        ctrl.StopStun();
		ctrl.CloseInput();
		ctrl.enabled = false;
		transform.position = new Vector3(0, 1000000, 0);

        if (!justStandy) {
		    StartCoroutine(Sleep(respawnTime));
        }
	}

	/// <summary>
	/// Returns a buried object to play at pos without touching damage, lives or shield, unlike
	/// Respawn, which also calls Live.
	/// </summary>
	public void UnBury(Vector3 pos) {
		isBuried = false;
        isInGame = true;
        unHittable = false;
        isTalking = false;

		motion.enabled = true;
		motion.SetVelocity(Vector3.zero);
		motion.LockMotion(false);
		motion.SetIgnoreGravity(false);
        motion.SetAllowAcc(true);
        motion.SetAllowDeAcc(true);
		creature.enabled = true;
		ctrl.enabled = true;
        ctrl.OpenInput();
        creature.HideAllBodyParts(false);
		transform.position = pos;
	}

	public System.Collections.IEnumerator Sleep(float time) {
		yield return new WaitForSeconds(time);
		Respawn();
	}

	/// <summary>
	/// Does nothing once the game state is DONE, which leaves the object buried. Otherwise the
	/// object moves to the level's respawn point. With no lives left it is buried for good; if
	/// lives remain, its components are re-enabled, Live resets it and a blinking unhittable period
	/// starts.
	/// </summary>
	public virtual void Respawn() {
        if (GameHandler.Instance.GetGameState() != GameState.DONE) {
        	transform.position = LevelScript.Instance.GetRespawnPos();
        } else {
            return;
        }

		if (lives == 0) {
			Bury(true);
			GameHandler.Instance.PlayerDied(gameObject);
		} else {
			motion.enabled = true;
			motion.SetVelocity(Vector3.zero);
			motion.LockMotion(false);
			motion.SetIgnoreGravity(false);
            motion.SetAllowAcc(true);
            motion.SetAllowDeAcc(true);
			creature.enabled = true;
			ctrl.enabled = true;
			ctrl.StopStun();
			ctrl.OpenInput();
			unHittable = false;

			Live();
            GameHandler.Instance.PlayClip (Clip.SPAWN);

			//Unhittable
			damage = 0;
			creature.StartCoroutine("UnhittableBlink");
			// Set last, after the earlier unHittable = false, so the object ends this call
			// protected.
			unHittable = true;
		}
	}

	public float GetDamage() {
		return damage;
	}

	public bool GetIsDead() {
		return isDead;
	}

	public bool GetIsBuried() {
		return isBuried;
	}

    public bool GetIsInGame() {
        return isInGame;
    }
}
