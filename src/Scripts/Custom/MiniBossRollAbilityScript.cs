/*
 * Runs a mini-boss roll attack as a state machine. START plays the wind-up clip for its length.
 * ROLL drives the owner at constant speed and refreshes a child hitbox every hitBoxInterval
 * seconds. TURN brakes after a wall hit or after overshooting the target, then either rolls again
 * in reverse (about 40%) or flips and stops (about 60%). SetState performs each state's entry
 * actions. AIUse tracks the closest hostile and drops the target after 5 seconds without one in
 * sight. StopAbility restores normal motion and destroys child hitboxes.
 */
using System;
using UnityEngine;

public class MiniBossRollAbilityScript : BaseAbility {

	public float speed;
	public float brakeSpeed;

	public string preAnimName = "preRoll";
	public string animName = "roll";
	public string brakeAnimName = "brakeRoll";
	
	public GameObject rollHitBox;
	public Vector2 rollHitBoxOffset;
	
	public float breakDuration = 0.4f;
	
	public float hitBoxInterval = 0.5f;
	
	private GameObject activeRollHitBox;
	private float hitBoxTimer;
	private float stateTimer;
	
	private float instinctTimer = 5.0f;

	public enum State{NONE, START, ROLL, TURN, END};
	private State state;
	
	public override void UpdateAbility () {
		if(GetNewButton() && MeetsRequirements() && !isBeingUsed) {
			SetState(State.START);
		}
		if(isBeingUsed) {
			// While hitlag lasts, state timers and movement are frozen.
			if(pausedFor > 0) {
				pausedFor -= Time.deltaTime;
				if(pausedFor <= 0) {
					pausedFor = 0;
					UnHitlagAnim();
				}
			} else {
				stateTimer -= Time.deltaTime;
				if(state == State.START) {
					if(stateTimer <= 0) {
						SetState(State.ROLL);
					}
				} else if(state == State.ROLL) {
					Roll();
				} else if(state == State.TURN) {
					if(stateTimer <= 0) {
						if(UnityEngine.Random.value > 0.4f) {
							direction *= -1;
							motion.SetFaceDirection(direction);
							motion.anim.QuickTurn();
							StopAbility();
						} else {
							SetState(State.ROLL);
						}
					}
				}
			}
		}
	}
	
	private void SetState(State s) {
		if(s == State.START) {
			stateTimer = motion.anim.animation[preAnimName].length;
			ctrl.CloseInput();
			// Motion broadcasts stay off for the whole roll; StopAbility turns them back on.
			motion.doMotionBroadcasts = false;
			isBeingUsed = true;
			motion.anim.PlayAbilityAnim(preAnimName);
			direction = motion.GetFaceDirection();
		} else if(s == State.ROLL) {
			// Coming back from TURN reverses direction before the velocity is set, so the new roll
			// heads the other way.
			if(state == State.TURN) {
				direction *= -1;
				motion.SetFaceDirection(direction);
				motion.anim.QuickTurn();
			}
			motion.anim.PlayAbilityAnim(animName);
			motion.SetVelocity(speed * direction);
			motion.SetAllowDeAcc(false);
			CreateHitBox();
			hitBoxTimer = 0;
			instinctTimer = 5.0f;
		} else if(s == State.TURN) {
			// Braking removes the roll hitboxes; CreateHitBox's check then treats the destroyed
			// reference as absent.
			foreach(Transform child in transform) {
				Destroy(child.gameObject);
			}
			motion.SetVelocity(brakeSpeed * direction);
			motion.anim.PlayAbilityAnim(brakeAnimName);
			stateTimer = motion.anim.animation[brakeAnimName].length;
		}
		
		// State is written last so the ROLL branch above can still see the previous state.
		state = s;
	}
	
	
	
	private void Roll() {
		motion.SetAllowAcc(true);
		motion.SetAllowDeAcc(false);
		// Horizontal speed is reasserted every frame to keep the roll constant.
		motion.SetVelocityX(speed * direction.x);
		hitBoxTimer += Time.deltaTime;
		if(hitBoxTimer >= hitBoxInterval) {
			CreateHitBox();
			hitBoxTimer = 0;
		}
		// Only the wall in the travel direction triggers a turn.
		if((direction.x > 0 && motion.RightWallTouch()) || (direction.x < 0 && motion.LeftWallTouch())) {
			SetState(State.TURN);
		}
	}
	
	public void CreateHitBox() {
		// Only one roll hitbox exists at a time; the old one is destroyed first.
		if(activeRollHitBox) {
			Destroy(activeRollHitBox);
		}
		activeRollHitBox = (GameObject)Instantiate(rollHitBox, owner.transform.position, Quaternion.identity);
		HitBoxScript script = activeRollHitBox.GetComponent<HitBoxScript>();
		script.owner = owner;
		script.fromAbility = this;
		Vector3 offset = new Vector3(rollHitBoxOffset.x, rollHitBoxOffset.y, 0);
		// The offset is mirrored for a left-facing owner; (1.5, 0) becomes (-1.5, 0).
		if(motion.faceDirection.x < 0) {
			offset.x *= -1;
		}
		activeRollHitBox.transform.position += offset;
		script.faction = owner.GetComponent<DynamicObject>().GetFaction();
		// Parenting to this ability lets HitlagAnim, TURN and StopAbility reach the hitbox through
		// this transform's children.
		activeRollHitBox.transform.parent = transform;
	}
	
	public override void HitlagAnim (float duration) {
		if(isBeingUsed) {
			motion.anim.HitlagAnim();
			paused = true;
			pausedFor = duration;
			foreach(Transform child in transform) {
				child.GetComponent<HitBoxScript>().pausedFor = pausedFor;
			}
		}
	}
	
	public override void StopAbility () {
		motion.SetVelocity(Vector2.zero);
		motion.doMotionBroadcasts = true;
		motion.anim.CorrectRotation();
		motion.HandleMovementBroadcasts();
		motion.anim.ReturnToMotionBasedAnim();
		state = State.NONE;
		foreach(Transform child in transform) {
			Destroy(child.gameObject);
		}
		base.StopAbility();
	}
	
	public override bool AIUse (AIBrainCapScript ai) {
		//Update target
		if(!isBeingUsed) {
			return false;
		}
		if(ai.vision.GetClosest(FactionRelation.hostile) == null) {
			// Decrements by the AI update interval; with an interval of 0.5, the target is dropped
			// after 10 updates with no hostile in sight.
			instinctTimer -= ai.updateAIInterval;
			if(instinctTimer <= 0) {
				ai.target = null;
			}
		} else {
			ai.target = ai.vision.GetClosest(FactionRelation.hostile);
			instinctTimer = 5;
		}

		if(state == State.ROLL) {
			if(ai.target == null) {
				StopAbility();
				return false;
			}
			// Positive dist means the boss is right of the target; boss x 40 and target x 20 while
			// rolling right gives 20 > 15, so it turns.
			float dist = motion.tf.position.x - ai.target.position.x;
			if(direction.x > 0 && dist > 15) {
				SetState(State.TURN);
			} else if(direction.x < 0 && dist < -15) {
				SetState(State.TURN);
			}
		}
		return true;
	}
}
