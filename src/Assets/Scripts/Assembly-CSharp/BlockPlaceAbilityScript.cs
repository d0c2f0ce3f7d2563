/*
 * Places level blocks on grid cells during a special attack and keeps track of them so they can
 * later be removed, destroyed or just forgotten. Each hit goes through CreateHit, which calls
 * PlaceBlock and then spawns the hit's effect. Placed block objects collect in placedBlocks.
 * CleanUpPlacedBlocks empties that list when a new use starts, when the ability is detached, or
 * after the blast delay. With onlyOneOutAtATime set, a new use is refused while any placed block
 * survives, and pressing the button then sets off the blast instead when blocks are handled by
 * DESTROY.
 */
using System;
using System.Collections;
using UnityEngine;

public class BlockPlaceAbilityScript : SpecialAtkAbilityScript
{
	/// <summary>
	/// How CleanUpPlacedBlocks treats tracked blocks: REMOVE calls RemoveBlock, DESTROY calls
	/// DestroyBlock, and LEAVE keeps them in the level and only drops them from the list.
	/// </summary>
	public enum HandlePlacedBlocks
	{
		REMOVE,
		DESTROY,
		LEAVE
	}

	/// <summary>
	/// World position of the owner when hit 0 of move 0 fired; every later block of the pattern is
	/// offset from here, not from where the owner stands now.
	/// </summary>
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
		// The base MeetsRequirements is called directly because the override below fails whenever
		// blocks are out, which is exactly when this blast path applies.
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
		// Clears blocks left from the previous use before the new pattern is placed.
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
				GameObject block = array[i];
				if (!(block == null))
				{
					switch (this.handlePlacedBlocks)
					{
					case BlockPlaceAbilityScript.HandlePlacedBlocks.REMOVE:
						// The cell is found by truncating the block object's position.
						instance.RemoveBlock((int)block.transform.position.x, (int)block.transform.position.y);
						break;
					case BlockPlaceAbilityScript.HandlePlacedBlocks.DESTROY:
						instance.DestroyBlock((int)block.transform.position.x, (int)block.transform.position.y);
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
		Vector3 offset = hitBoxCreationSettings.offset;
		if (this.motion.faceDirection.x < 0f)
		{
			offset.x *= -1f;
		}
		if (hitBoxCreationSettings.effect != null)
		{
			if (this.moves[move].turnEffectToAim)
			{
				UnityEngine.Object.Instantiate(hitBoxCreationSettings.effect, this.owner.transform.position + offset, Quaternion.LookRotation(Vector3.forward, this.direction));
			}
			else if (this.moves[move].turnEffectToDirection != Vector3.zero)
			{
				Vector3 effectDirection = this.moves[move].turnEffectToDirection;
				if (this.direction.x < 0f)
				{
					effectDirection.x *= -1f;
				}
				UnityEngine.Object.Instantiate(hitBoxCreationSettings.effect, this.owner.transform.position + offset, Quaternion.LookRotation(Vector3.forward, effectDirection));
			}
			else
			{
				UnityEngine.Object.Instantiate(hitBoxCreationSettings.effect, this.owner.transform.position + offset, hitBoxCreationSettings.effect.transform.localRotation);
			}
		}
	}

	public void PlaceBlock(int move, int num)
	{
		if (move == 0 && num == 0)
		{
			// Only the first hit of the first move refreshes the anchor, so hits must run in that
			// order for the pattern to line up.
			this.firstBlockWasAtPos = this.motion.tf.position;
		}
		HitBoxCreationSettings hitBoxCreationSettings = this.moves[move].hitBoxes[num];
		LevelScript instance = LevelScript.Instance;
		Vector3 blockPos = this.firstBlockWasAtPos;
		Vector3 offset = hitBoxCreationSettings.offset;
		if (this.direction.x < 0f)
		{
			offset.x *= -1f;
		}
		blockPos += offset;
		blockPos.z = 0f;
		// Adding 0.5 before the cast rounds to the nearest cell for non-negative positions: 3.6
		// gives 4 and 3.4 gives 3.
		int x = (int)(blockPos.x + 0.5f);
		int y = (int)(blockPos.y + 0.5f);
		// A block goes only on a legal cell that is not solid and is either empty (type 0) or
		// breakable; otherwise the hit places nothing and plays no sound.
		if (instance.IsLegal(x, y) && !instance.GetSolidBlock(x, y) && (instance.GetBlockType(x, y) == 0 || instance.GetBlockIsBreakable(x, y)))
		{
			GameHandler.Instance.PlayClip(this.sound, true);
			instance.SetBlockFromColor(x, y, hitBoxCreationSettings.hitBox.GetComponent<BlockDataScript>().color);
			BlockOwnerScript blockOwnerScript = instance.GetBlockObject(x, y).AddComponent<BlockOwnerScript>();
			blockOwnerScript.owner = this.owner;
			blockOwnerScript.faction = this.dynamicObject.GetFaction();
			ArrayUtilities.AddToGameObjectArray(instance.GetBlockObject(x, y), ref this.placedBlocks);
			if (this.activateBlock)
			{
				ActivateBlockTimerScript activateBlockTimerScript = instance.GetBlockObject(x, y).AddComponent<ActivateBlockTimerScript>();
				activateBlockTimerScript.x = x;
				activateBlockTimerScript.y = y;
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
			// Blocks destroyed elsewhere compare equal to null in Unity, so they no longer count
			// as out.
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
