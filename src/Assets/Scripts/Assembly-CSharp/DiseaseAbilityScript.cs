/*
 * Damage-over-time effect attached to a creature: UpdateAbility deals damage every tick seconds
 * and one last time when lifeTime reaches duration, then queues the ability for detachment.
 */
using System;
using UnityEngine;

public class DiseaseAbilityScript : BaseAbility
{
	public enum DiseaseType
	{
		RED,
		GREEN
	}

	public int damage;

	public GameObject effect;

	public float tick;

	public float duration;

	[HideInInspector]
	public float lifeTime;

	public int killAtDamage;

	private float timer;

	private bool expired;

	public DiseaseAbilityScript.DiseaseType diseaseType;

	public override void AttachedInit(GameObject _owner)
	{
		base.AttachedInit(_owner);
	}

	public override void UpdateAbility()
	{
		this.lifeTime += Time.deltaTime;
		this.timer += Time.deltaTime;
		if (this.lifeTime >= this.duration)
		{
			this.Tick();
			this.Expire();
		}
		else if (this.timer > this.tick)
		{
			this.Tick();
			this.timer = 0f;
		}
	}

	private void Tick()
	{
		// No damage or effect lands while the target is gone, indestructible or unhittable.
		if (this.dynamicObject && !this.dynamicObject.indestructible && !this.dynamicObject.unHittable)
		{
			this.dynamicObject.GiveDamage(this.damage, DamageType.SPECIAL);
			if (this.effect != null)
			{
				UnityEngine.Object.Instantiate(this.effect, this.motion.tf.position, Quaternion.identity);
			}
			// Once total damage reaches killAtDamage the creature is flagged to die after
			// abilities update; a value of 0 turns this off.
			if (this.killAtDamage > 0 && this.dynamicObject.GetDamage() >= this.killAtDamage)
			{
				this.creature.dieAfterAbilityUpdates = true;
			}
		}
	}

	public void Expire()
	{
		if (!this.expired)
		{
			// The flag keeps the ability from being queued twice if it updates again before it is
			// detached.
			this.expired = true;
			this.creature.abilitiesToDetach.Add(this);
		}
	}
}
