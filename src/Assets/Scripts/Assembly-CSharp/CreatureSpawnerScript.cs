/*
 * Spawns minion creatures for an owner and keeps them alive only while the owner exists, the
 * optional duration lasts, and each minion stays within 50 units of the owner. Activate must be
 * called before the first Update, because a missing owner makes Update kill all minions and
 * destroy the spawner.
 */
using System;
using System.Collections;
using UnityEngine;

public class CreatureSpawnerScript : MonoBehaviour
{
	private GameObject owner;

	private ArrayList minions = new ArrayList();

	public GameObject creature;

	public bool clone;

	/// <summary>
	/// Zero or below means no time limit; a positive value counts down in Update.
	/// </summary>
	public float duration = -1f;

	public void Activate(GameObject owner, Vector3 pos)
	{
		this.owner = owner;
		DynamicObject minion = ((GameObject)UnityEngine.Object.Instantiate(this.creature, pos, Quaternion.identity)).GetComponent<DynamicObject>();
		minion.SetFaction(owner.GetComponent<DynamicObject>().GetFaction());
		minion.minionOwner = owner;
		minion.creature.SetPalette(owner.GetComponent<CreatureScript>().GetMainPartMat());
		// Clones also copy the owner's build and current damage.
		if (this.clone)
		{
			minion.clone = true;
			minion.creature.SetBuild(owner.GetComponent<CreatureScript>().GetBuild());
			minion.SetDamage(owner.GetComponent<DynamicObject>().GetDamage());
		}
		GameHandler.Instance.AddCreature(minion.creature);
		this.minions.Add(minion.gameObject);
	}

	public void DestroyMinions()
	{
		for (int i = 0; i < this.minions.Count; i++)
		{
			if ((GameObject)this.minions[i] != null)
			{
				((GameObject)this.minions[i]).GetComponent<DynamicObject>().Die();
			}
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public void Update()
	{
		if (!this.owner)
		{
			this.DestroyMinions();
			return;
		}
		if (this.duration > 0f)
		{
			this.duration -= Time.deltaTime;
			if (this.duration <= 0f)
			{
				this.DestroyMinions();
				return;
			}
		}
		bool noMinionLeft = true;
		for (int i = 0; i < this.minions.Count; i++)
		{
			if ((GameObject)this.minions[i] != null)
			{
				noMinionLeft = false;
				if ((((GameObject)this.minions[i]).transform.position - this.owner.transform.position).magnitude > 50f)
				{
					((GameObject)this.minions[i]).GetComponent<DynamicObject>().Die();
				}
			}
		}
		// The spawner removes itself once every tracked minion is gone.
		if (noMinionLeft)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
}
