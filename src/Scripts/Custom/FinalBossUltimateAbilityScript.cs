/*
 * Drives a boss ultimate in two phases. With gravity off, the boss flies to a point near the top
 * centre of the level, then holds still there and fires two timed missile volleys before stopping.
 * UpdateAbility runs the per-frame part: steering while in FLY, pinning the position while in
 * SHOOT. Coroutines chain the timed steps: StartAttack waits, plays the ultimate animation and
 * launches CreateRockets and holdFlight, and holdFlight leads to Fall, which calls StopAbility.
 * Hitlag pauses are counted down each frame and passed to child hitboxes.
 */
using System.Collections;
using UnityEngine;

public class FinalBossUltimateAbilityScript : BaseAbility {

	private enum State {FLY, SHOOT};
	private State state;
	private float sp = 14.0f;
	private Vector2 location;

	public GameObject missile;
	public GameObject giantMissile;

	public override void UpdateAbility () {
		if(isBeingUsed) {
			motion.SetIgnoreGravity(true);
			// Counts down the hitlag set by HitlagAnim, clamps it at zero, and calls UnHitlagAnim
			// once when it expires.
			if(pausedFor > 0) {
				pausedFor -= Time.deltaTime;
				if(pausedFor <= 0) {
					pausedFor = 0;
					UnHitlagAnim();
				}
			}

			if(state == State.FLY) {
				FlyToLocation();
			} else if(state == State.SHOOT) {
				motion.tf.position = location;
				motion.SetVelocity(Vector2.zero);
			}

		} else if(GetNewButton() && MeetsRequirements()) {
			StartFly();
		}
	}

	private void StartFly() {
		motion.SetIgnoreGravity(true);
		// The target is horizontally centred and 30 units below the level's top; a 100x80 level
		// gives (50, 50).
		location = new Vector2(LevelScript.Instance.sizeX / 2, LevelScript.Instance.sizeY - 30);
		ctrl.CloseInput();
		isBeingUsed = true;
		state = State.FLY;
		motion.anim.PlayAbilityAnimIndefinite("fly");
	}

	private void FlyToLocation() {
		motion.SetVelocity((location - (Vector2)motion.tf.position).normalized * sp);
		// Arrival means being within twice one frame's travel (at 60 fps, 14 × 0.0167 × 2 ≈ 0.47
		// units). StartAttack switches state to SHOOT before its first yield, so this fires only
		// once.
		if(((Vector2)motion.tf.position - location).magnitude < sp * Time.deltaTime * 2) {
			StartCoroutine(StartAttack());
		}
	}

	private IEnumerator holdFlight(float after) {
		yield return new WaitForSeconds(after);
		motion.anim.PlayAbilityAnimIndefinite("fly");
		StartCoroutine(Fall(1.0f));
	}

	private IEnumerator Fall(float after) {
		yield return new WaitForSeconds(after);
		StopAbility();
	}

	private IEnumerator StartAttack() {
		motion.tf.position = location;
		motion.SetVelocity(Vector2.zero);
		state = State.SHOOT;
		yield return new WaitForSeconds(1.0f);
		motion.anim.PlayAbilityAnim("ultimate");
		StartCoroutine(CreateRockets());
		// holdFlight waits the ultimate clip length, then resumes the fly animation; one second
		// later Fall ends the ability.
		StartCoroutine(holdFlight(motion.anim.animation["ultimate"].length));
	}

	private IEnumerator CreateRockets() {
		yield return new WaitForSeconds(0.5f);
		GameHandler.Instance.PlayClip(Clip.ROCKETLAUNCH, true);
		GameHandler.Instance.PlayClip(Clip.MISSILESHOT, true);
		CameraController.Instance.Shake(CameraShakes.MEDIUM, 0);
		// First volley: four regular missiles angled downward, two to each side.
		ShootProjectile(new Vector2(0.25f, -0.75f));
		ShootProjectile(new Vector2(0.75f, -0.25f));
		ShootProjectile(new Vector2(-0.25f, -0.75f));
		ShootProjectile(new Vector2(-0.75f, -0.25f));

		yield return new WaitForSeconds(0.3f);
		GameHandler.Instance.PlayClip(Clip.ROCKETLAUNCH, true);
		GameHandler.Instance.PlayClip(Clip.MISSILESHOT, true);
		CameraController.Instance.Shake(CameraShakes.MEDIUM, 0);
		// Second volley, 0.3 s later: giant missiles (type 1) go right, left and down, followed by
		// five regular missiles.
		ShootProjectile(Vector2.right, 1);
		ShootProjectile((Vector2.right * -1), 1);
		ShootProjectile((Vector2.up * -1), 1);
		ShootProjectile(Vector2.right);
		ShootProjectile(new Vector2(0.5f, -0.5f));
		ShootProjectile((Vector2.right * -1));
		ShootProjectile((Vector2.up * -1));
		ShootProjectile(new Vector2(-0.5f, -0.5f));
	}

	private void ShootProjectile(Vector2 direction) {
		ShootProjectile(direction, 0);
	}

	private void ShootProjectile(Vector2 direction, int missileType) {
		// Spawn point is 4 units above the boss plus the direction times 4, with z forced to 0;
		// direction (0.5, -0.5) from (10, 20) gives (12, 22, 0).
		Vector3 pos = motion.tf.position + Vector3.up * 4.0f;
		pos += (Vector3)(direction * 4);
		pos.z = 0;
		GameObject proj;
		// Any missileType other than 0 spawns the giant missile.
		if(missileType == 0) {
			proj = (GameObject)GameObject.Instantiate(missile, pos, missile.transform.localRotation);
		} else {
			proj = (GameObject)GameObject.Instantiate(giantMissile, pos, giantMissile.transform.localRotation);
		}
		ProjectileScript script = proj.GetComponent<ProjectileScript>();
		script.faction = owner.GetComponent<DynamicObject>().GetFaction();
		script.direction = direction;
		script.owner = owner;
		script.fromAbility = this;
		if(script.internalEffect != null) {
			Transform tf = script.internalEffect.transform;
			// Leftward shots mirror the internal effect's scale and local x horizontally.
			if(direction.x < 0) {
				tf.localScale = new Vector3(tf.localScale.x * -1, tf.localScale.y, tf.localScale.z);
				tf.localPosition = new Vector3(tf.localPosition.x * -1, tf.localPosition.y, tf.localPosition.z);
			}
		}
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

	public override bool AIUse(AIBrainCapScript brainCap) {
		if(state == State.FLY) {
			// While flying, the boss turns toward the AI target horizontally; equal x faces right.
			int dir = brainCap.target.position.x < brainCap.tf.position.x ? -1 : 1;
			motion.SetFaceDirection(new Vector2(dir, 0));
		}
		return base.AIUse(brainCap);
	}

	public override void StopAbility () {
		// Restores gravity and halts motion, undoing what StartFly and the SHOOT phase set.
		motion.SetIgnoreGravity(false);
		motion.SetVelocity(Vector2.zero);
		base.StopAbility();
	}

}
