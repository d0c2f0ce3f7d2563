using System;
using System.Collections;
using UnityEngine;

public class CreatureSpawnerScript : MonoBehaviour
{
	private GameObject owner;

	private ArrayList minions = new ArrayList();

	public GameObject creature;

	public bool clone;

	public float duration = -1f;

	public void Activate(GameObject owner, Vector3 pos)
	{
		this.owner = owner;
		DynamicObject component = ((GameObject)UnityEngine.Object.Instantiate(this.creature, pos, Quaternion.identity)).GetComponent<DynamicObject>();
		component.SetFaction(owner.GetComponent<DynamicObject>().GetFaction());
		component.minionOwner = owner;
		component.creature.SetPalette(owner.GetComponent<CreatureScript>().GetMainPartMat());
		if (this.clone)
		{
			component.clone = true;
			component.creature.SetBuild(owner.GetComponent<CreatureScript>().GetBuild());
			component.SetDamage(owner.GetComponent<DynamicObject>().GetDamage());
		}
		GameHandler.Instance.AddCreature(component.creature);
		this.minions.Add(component.gameObject);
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
		bool flag = true;
		for (int i = 0; i < this.minions.Count; i++)
		{
			if ((GameObject)this.minions[i] != null)
			{
				flag = false;
				if ((((GameObject)this.minions[i]).transform.position - this.owner.transform.position).magnitude > 50f)
				{
					((GameObject)this.minions[i]).GetComponent<DynamicObject>().Die();
				}
			}
		}
		if (flag)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
}
