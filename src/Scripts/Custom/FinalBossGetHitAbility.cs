/*
 * Plays a hit animation with input closed, and while it runs flashes the creature about every 0.2
 * seconds with one of two effect materials, spawning an explosion at a randomly picked body part.
 * When the ability stops with die set, the owning object dies before the base stop runs.
 */
using UnityEngine;

public class FinalBossGetHitAbility : BaseAbility {

	public string animName;
	public Material blink1Mat;
	public Material blink2Mat;
	public GameObject explodeEffect;

	public Clip sound;



	private float timer;
	private int explodeCounter;

	public bool die;

	public override void UpdateAbility () {
		if(!isBeingUsed) {
			if(GetNewButton()) {
				ctrl.CloseInput();
				isBeingUsed = true;
				AbilityAnimMessage message = new AbilityAnimMessage();
				message.animName = animName;
				message.ability = this;
				// Duration is the clip length times its playback speed.
				message.duration = motion.anim.animation[animName].length * motion.anim.animation[animName].speed;
				motion.anim.PlayAbilityAnim(message);
			}
		} else {
			// Timer grows five times faster than real time, so a flash fires roughly every 0.2 s.
			timer += Time.deltaTime * 5.0f;
			if(timer > 1.0f) {
				timer = 0;
				creature.StartCoroutine(creature.ReturnToOriginalMat(0.07f));
				// The random part index also picks the material: even indices play the sound and
				// use blink1Mat, odd ones use blink2Mat.
				explodeCounter = Random.Range(0, creature.partSpots.Length);
				if(explodeCounter % 2 == 0) {
					GameHandler.Instance.PlayClip(sound);
					creature.GiveEffectMat(blink1Mat);
				} else {
					creature.GiveEffectMat(blink2Mat);
				}
				if(explodeEffect) {
					GameObject.Instantiate(explodeEffect, creature.partSpots[explodeCounter].part.GetComponent<BodyPartScript>().parts[0].transform.position, explodeEffect.transform.localRotation);
				}
			}
		}
	}

	public override void StopAbility() {
		if(die) {
			dynamicObject.Die();
		}
		base.StopAbility();
	}


}
