using System;
using System.Collections;
using UnityEngine;

public class BlockPlaceAbilityScript : SpecialAtkAbilityScript
{
	public enum HandlePlacedBlocks
	{
		REMOVE,
		DESTROY,
		LEAVE
	}

	private Vector2 firstBlockWasAtPos;

	private GameObject[] placedBlocks = new GameObject[0];

	public bool activateBlock;

	public bool onlyOneOutAtATime;

	public string blastEmAnim;

	public float blastEmAfter;

	public float blastEmAnimDuration;

	public BlockPlaceAbilityScript.HandlePlacedBlocks handlePlacedBlocks;

	public override void UpdateAbility()
	{
		if (this.GetNewButton() && base.MeetsRequirements() && this.HasPlacedBlocks() && this.onlyOneOutAtATime && this.handlePlacedBlocks == BlockPlaceAbilityScript.HandlePlacedBlocks.DESTROY)
		{
			this.ctrl.CloseInput();
			this.isBeingUsed = true;
			AbilityAnimMessage abilityAnimMessage = new AbilityAnimMessage();
			abilityAnimMessage.animName = this.blastEmAnim;
			abilityAnimMessage.duration = this.blastEmAnimDuration;
			abilityAnimMessage.dontEndAbilityAtEndAnim = false;
			abilityAnimMessage.ability = this;
			this.motion.anim.PlayAbilityAnim(abilityAnimMessage);
			base.StartCoroutine(this.BlastEm(this.blastEmAfter));
		}
		else
		{
			base.UpdateAbility();
		}
	}

	private IEnumerator BlastEm(float after)
	{
		yield return new WaitForSeconds(after);
		this.CleanUpPlacedBlocks();
	}

	protected override void StartAbility()
	{
		this.CleanUpPlacedBlocks();
		base.StartAbility();
	}

	public void CleanUpPlacedBlocks()
	{
		if (this.placedBlocks != null)
		{
			LevelScript instance = LevelScript.Instance;
			GameObject[] array = this.placedBlocks;
			for (int i = 0; i < array.Length; i++)
			{
				GameObject gameObject = array[i];
				if (!(gameObject == null))
				{
					switch (this.handlePlacedBlocks)
					{
					case BlockPlaceAbilityScript.HandlePlacedBlocks.REMOVE:
						instance.RemoveBlock((int)gameObject.transform.position.x, (int)gameObject.transform.position.y);
						break;
					case BlockPlaceAbilityScript.HandlePlacedBlocks.DESTROY:
						instance.DestroyBlock((int)gameObject.transform.position.x, (int)gameObject.transform.position.y);
						break;
					}
				}
			}
		}
		this.placedBlocks = new GameObject[0];
	}

	public override void Detach()
	{
		this.CleanUpPlacedBlocks();
		base.Detach();
	}

	public override void CreateHit(int move, int num)
	{
		HitBoxCreationSettings hitBoxCreationSettings = this.moves[move].hitBoxes[num];
		this.PlaceBlock(move, num);
		Vector3 a = hitBoxCreationSettings.offset;
		if (this.motion.faceDirection.x < 0f)
		{
			a.x *= -1f;
		}
		if (hitBoxCreationSettings.effect != null)
		{
			if (this.moves[move].turnEffectToAim)
			{
				UnityEngine.Object.Instantiate(hitBoxCreationSettings.effect, this.owner.transform.position + a, Quaternion.LookRotation(Vector3.forward, this.direction));
			}
			else if (this.moves[move].turnEffectToDirection != Vector3.zero)
			{
				Vector3 vector = this.moves[move].turnEffectToDirection;
				if (this.direction.x < 0f)
				{
					vector.x *= -1f;
				}
				UnityEngine.Object.Instantiate(hitBoxCreationSettings.effect, this.owner.transform.position + a, Quaternion.LookRotation(Vector3.forward, vector));
			}
			else
			{
				UnityEngine.Object.Instantiate(hitBoxCreationSettings.effect, this.owner.transform.position + a, hitBoxCreationSettings.effect.transform.localRotation);
			}
		}
	}

	public void PlaceBlock(int move, int num)
	{
		if (move == 0 && num == 0)
		{
			this.firstBlockWasAtPos = this.motion.tf.position;
		}
		HitBoxCreationSettings hitBoxCreationSettings = this.moves[move].hitBoxes[num];
		LevelScript instance = LevelScript.Instance;
		Vector3 vector = this.firstBlockWasAtPos;
		Vector3 a = hitBoxCreationSettings.offset;
		if (this.direction.x < 0f)
		{
			a.x *= -1f;
		}
		vector += a;
		vector.z = 0f;
		int num2 = (int)(vector.x + 0.5f);
		int num3 = (int)(vector.y + 0.5f);
		if (instance.IsLegal(num2, num3) && !instance.GetSolidBlock(num2, num3) && (instance.GetBlockType(num2, num3) == 0 || instance.GetBlockIsBreakable(num2, num3)))
		{
			GameHandler.Instance.PlayClip(this.sound, true);
			instance.SetBlockFromColor(num2, num3, hitBoxCreationSettings.hitBox.GetComponent<BlockDataScript>().color);
			BlockOwnerScript blockOwnerScript = instance.GetBlockObject(num2, num3).AddComponent<BlockOwnerScript>();
			blockOwnerScript.owner = this.owner;
			blockOwnerScript.faction = this.dynamicObject.GetFaction();
			ArrayUtilities.AddToGameObjectArray(instance.GetBlockObject(num2, num3), ref this.placedBlocks);
			if (this.activateBlock)
			{
				ActivateBlockTimerScript activateBlockTimerScript = instance.GetBlockObject(num2, num3).AddComponent<ActivateBlockTimerScript>();
				activateBlockTimerScript.x = num2;
				activateBlockTimerScript.y = num3;
				activateBlockTimerScript.speed = 4f;
			}
		}
	}

	private bool HasPlacedBlocks()
	{
		if (this.placedBlocks == null)
		{
			return false;
		}
		for (int i = 0; i < this.placedBlocks.Length; i++)
		{
			if (this.placedBlocks[i] != null)
			{
				return true;
			}
		}
		return false;
	}

	public override bool MeetsRequirements()
	{
		return (!this.onlyOneOutAtATime || !this.HasPlacedBlocks()) && base.MeetsRequirements();
	}
}
