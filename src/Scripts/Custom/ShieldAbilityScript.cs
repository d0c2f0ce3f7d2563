/*
 * Manages a creature's shield through three states. In STANDBY, AddToShield gets deltaTime each
 * frame and holding the button raises the shield. In SHIELDING, the bar and the shield's alpha
 * track remaining life, reflection lasts reflectTime, and life drains until the shield is released
 * or another action button drops it. BreakShield switches to BREAKPENALTY: damage, a stun
 * animation, zaps every 0.4 s and closed input for 4 seconds, after which the ability stops with
 * life at zero. aiTimer, set by ShieldHit and AIActivateFor, controls how long the AI keeps
 * holding the button.
 */
using System.Collections;
using UnityEngine;

public class ShieldAbilityScript : BaseAbility {

	public GameObject shieldGraphic;
	public GameObject shieldBreakEffect;
	public Material shieldMat;
	private GameObject shieldObj;

	public GameObject shieldBreakZapEffect;

	public float yOffset;

	public float reflectTime;
	private float reflectTimer;
	public enum State{STANDBY, SHIELDING, BREAKPENALTY};
	private State state;

	public GameObject shieldBarHolder;
	public GameObject shieldBar;
	public float shieldBarFullScale;

	/// <summary>
	/// After any stop, MeetsRequirements refuses activation for 0.1 s.
	/// </summary>
	private float cooldown = 0.1f;
	private float cooldownTimer;

	private float penaltyTimer;

	[HideInInspector]
	public float aiTimer;


	public void Start() {
		canAirMove = true;
		state = State.STANDBY;
		// The bar's starting width counts as full; later widths are fractions of it.
		shieldBarFullScale = shieldBar.transform.localScale.x;
	}

	public override void UpdateAbility () {
		if(cooldownTimer > 0) {
			cooldownTimer -= Time.deltaTime;
		}

		if(state == State.STANDBY) {
			dynamicObject.AddToShield(Time.deltaTime);
			if(GetButton() && MeetsRequirements()) {
				ActivateShield();
			}
		} else if(state == State.SHIELDING) {
			ShieldUsage();
		} else if(state == State.BREAKPENALTY) {
			penaltyTimer += Time.deltaTime;
			if(penaltyTimer >= 4.0f) {	//shieldbreak penalty
				StopAbility();
				dynamicObject.SetShieldLife(0.0f);
			} else {
				// Input is closed again every frame for the whole penalty.
				ctrl.CloseInput();
			}
		}
	}


	public void ActivateShield() {
		state = State.SHIELDING;

		shieldBarHolder.SetActive(true);
		Vector3 scale = shieldBar.transform.localScale;
		// Bar width = current life / full life × full scale; 3 of 6 life halves it.
		shieldBar.transform.localScale = new Vector3(((dynamicObject.GetShieldLife() / dynamicObject.GetFullShieldLife()) * shieldBarFullScale), scale.y, scale.z);

		ctrl.CloseInput();
		dynamicObject.shielding = true;
		dynamicObject.reflecting = true;
		reflectTimer = 0;
		isBeingUsed = true;

		shieldObj = (GameObject)GameObject.Instantiate(shieldGraphic, owner.transform.position, Quaternion.identity);
		shieldObj.transform.position += new Vector3(0, yOffset);
		shieldObj.transform.parent = transform;

		shieldObj.animation["start"].speed = 1.5f;

		motion.anim.PlayAbilityAnimIndefinite("shield");

		// Reading renderer.material gives each part its own material instance, so the tinting
		// below doesn't change shieldMat itself.
		foreach(Transform shieldPart in shieldObj.transform) {

			if(shieldPart.renderer != null) {
				shieldPart.renderer.material = shieldMat;
			}
		}

		Color newColor = ShieldColor();

		//colorize shield
		foreach(Transform shieldPart in shieldObj.transform) {
			if(shieldPart.renderer != null) {
				shieldPart.renderer.material.color = newColor;
			}
		}

		GameHandler.Instance.PlayClip(Clip.SHIELDUP);
	}

	public void ShieldUsage() {
		//display correct shield life
		Vector3 scale = shieldBar.transform.localScale;
		shieldBar.transform.localScale = new Vector3(((dynamicObject.GetShieldLife() / dynamicObject.GetFullShieldLife()) * shieldBarFullScale), scale.y, scale.z);

		//change shield color
		Color newColor = ShieldColor();
		//colorize shield
		foreach(Transform shieldPart in shieldObj.transform) {
			shieldPart.renderer.material.color = newColor;
		}

		// Reflection lasts only the first reflectTime seconds of each raise, because
		// ActivateShield resets the timer.
		if(dynamicObject.reflecting) {
			reflectTimer += Time.deltaTime;
			if(reflectTimer > reflectTime) {
				dynamicObject.reflecting = false;
			}
		}

		// The shield drops on a new thrust, attack or special press, or when the shield button is
		// released while not stunned.
		if(ctrl.GetNewButtonBypass(Button.thrust) || ctrl.GetNewButtonBypass(Button.attack) || ctrl.GetNewButtonBypass(Button.specialAbility) ||
			(!ctrl.IsStunned() && !GetButtonBypass())) {
			StopAbility();
		} else {
			// Below 0.4 life, the AI hold timer is cleared so the AI stops holding the button.
			if(dynamicObject.GetShieldLife() < 0.4f) {
				aiTimer = 0.0f;
			}
			dynamicObject.AddToShield(-Time.deltaTime);
		}
	}

	public void ShieldHit() {
		aiTimer = 0.3f;
	}

	private Color ShieldColor() {
		Color base_col = shieldMat.color;

		float curFrac = (dynamicObject.GetShieldLife() / dynamicObject.GetFullShieldLife());

		// Half life gives 0.5 × 0.5 + 0.3 = 0.55 alpha.
		base_col.a = curFrac * (0.8f - 0.3f) + 0.3f;	//Between 0.3 and 0.8
		return base_col;
	}

	public void BreakShield() {
		shieldBarHolder.SetActive(false);
		state = State.BREAKPENALTY;
		penaltyTimer = 0.0f;
		dynamicObject.SetShieldLife(0.0f);
		dynamicObject.shielding = false;
		dynamicObject.reflecting = false;
		
		motion.anim.PlayAbilityAnimIndefinite("stunStand");
		// Breaking also costs the owner 20 SPECIAL damage.
		dynamicObject.GiveDamage(20.0f, DamageType.SPECIAL);
		CameraController.Instance.Shake(CameraShakes.MEDIUM, dynamicObject.playerNum);
		// CreateZap reschedules itself only while still in BREAKPENALTY, so the zaps end once
		// StopShielding returns to STANDBY.
		StartCoroutine(CreateZap());
		
		
		if(shieldObj != null) {
			Destroy(shieldObj);
		}
		
		// The break effect uses the material's own color, not the life-faded alpha shown while
		// shielding.
		Color thisShield = shieldMat.color;
		
		GameObject zap = (GameObject)GameObject.Instantiate(shieldBreakEffect, motion.tf.position, Quaternion.identity);

		GameObject.Instantiate(shieldBreakZapEffect, motion.tf.position, UnityEngine.Random.rotation);

		foreach(Transform child in zap.transform) {
			child.renderer.material = shieldMat;
			child.renderer.material.color = thisShield;
		}

		GameHandler.Instance.PlayClip(Clip.BREAK);
	}

	private IEnumerator CreateZap() {
		yield return new WaitForSeconds(0.4f);
		if(state == State.BREAKPENALTY) {
			GameHandler.Instance.PlayClip(Clip.ZAPSHOT);
			GameObject.Instantiate(shieldBreakZapEffect, motion.tf.position, UnityEngine.Random.rotation);
			StartCoroutine(CreateZap());
		}
	}

	public void StopShielding() {
		shieldBarHolder.SetActive(false);
		dynamicObject.shielding = false;
		dynamicObject.reflecting = false;
		isBeingUsed = false;
		state = State.STANDBY;

		if(shieldObj != null) {
			Destroy(shieldObj);
		}
		// Starts the re-raise cooldown checked by MeetsRequirements.
		cooldownTimer = cooldown;
	}

	public override void StopAbility () {
		StopShielding();

		base.StopAbility();
	}

	public override bool MeetsRequirements() {
		if(cooldownTimer > 0) {
			return false;
		}
		return base.MeetsRequirements();
	}

	public override bool AIUse (AIBrainCapScript brainCap) {
		//Only do something if in a active state
		if(!isBeingUsed) {
			return false;
		}

		//cheap flying ai
		if(!brainCap.GetAI().IsAboveGround(brainCap.motion)) {
			// An airborne AI stops holding the button on this update.
			aiTimer = 0.0f;
		}

		//The AI shield logic is done here
		aiTimer -= brainCap.updateAIInterval;
		if(aiTimer > 0) {
			brainCap.SetButton(button, 1);
		}
		return true;
	}

	public override void AIActivateFor (AIBrainCapScript ai, BaseAbility.AIUsage.Use forThis) {
		if(isBeingUsed) {
			return;
		}
		aiTimer = 1.5f;

		// Sets both the new press and the held state so STANDBY's GetButton check raises the
		// shield.
		ai.SetNewButton(button, 1);
		ai.SetButton(button, 1);
	}

	public override void AttachedInit(GameObject _owner) {
		base.AttachedInit(_owner);	//must be called first
		creature.shieldAbility = this;
	}
}
