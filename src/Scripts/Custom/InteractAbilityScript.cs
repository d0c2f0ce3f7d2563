/*
 * Lets a creature interact with nearby level blocks. When idle and off cooldown, it scans the 3x3
 * tiles around its owner for a block whose trigger matches a newly pressed button, and starts an
 * interaction through LevelScript. While in use, it calls the block's UpdateInteract each frame
 * until that returns false. Stopping ends the interaction and starts the cooldown.
 */
using UnityEngine;

public class InteractAbilityScript : BaseAbility {
	
	private BlockDataScript interactingWith;

	public float cooldown;
	protected float cooldownCountdown;


	public override void UpdateAbility () {
		if(!isBeingUsed) {
			if(cooldownCountdown > 0) {
				cooldownCountdown -= Time.deltaTime;
			}
			if(!ctrl.IsInputClosed() && cooldownCountdown <= 0) {
				CheckForBlocks();
			}
		} else {
			if(!interactingWith.UpdateInteract()) {
				StopAbility();
			}
		}
	}

	private void CheckForBlocks() {
		
		// Adding 0.5 before the int cast rounds non-negative positions to the nearest tile; x =
		// 3.6 gives 4.
		int floorX = (int)(owner.transform.position.x + 0.5f);
		int floorY = (int)(owner.transform.position.y + 0.5f);
		
		// Offsets run -1..1 on each axis, columns left to right, each column from bottom to top.
		for(int i = 0; i <= 2; i++) {
			for(int j = 0; j <= 2; j++) {
				if(interactsOnAnyInput(floorX + i - 1, floorY + j - 1)) {
					interactingWith = LevelScript.Instance.Interact(floorX + i - 1, floorY + j - 1, creature);
					if(interactingWith != null) {
						isBeingUsed = true;
					}
					// The scan stops even if Interact returned null, so a matching tile that
					// yields no interaction ends the search for this frame.
					return;	//Once the first one is found, the loop is ended. 
				}
			}
		}
	}

	private bool interactsOnAnyInput(int x, int y) {
		if(!LevelScript.Instance.IsLegal(x, y)) return false;
		
		BlockDataScript.InteractsOn place = LevelScript.Instance.GetBlockInteractsOn(x, y);
		if(place == BlockDataScript.InteractsOn.NONE) {
			return false;
		}
		
		// PUNCHANDUP accepts either a new attack or a new up press.
		if(place == BlockDataScript.InteractsOn.PUNCHANDUP && (ctrl.GetNewButton(Button.attack) || ctrl.GetNewButton(Button.up))) {
			return true;
		}
		if(place == BlockDataScript.InteractsOn.PUNCH && ctrl.GetNewButton(Button.attack)) {
			return true;
		}
		if(place == BlockDataScript.InteractsOn.INVENTORY && ctrl.GetNewButton(Button.openInventory)) {
			return true;
		}
		if(place == BlockDataScript.InteractsOn.UP && ctrl.GetNewButton(Button.up)) {
			return true;
		}
		return false;
	}

	public override void AttachedInit (GameObject _owner) {
		base.AttachedInit(_owner);
		creature.interactAbility = this;
	}

	public override void StopAbility () {
		if(interactingWith != null) {
			interactingWith.StopInteract();
		}
		// Every stop restarts the cooldown that gates both scanning and MeetsRequirements.
		cooldownCountdown = cooldown;
		base.StopAbility();
	}

	public override bool MeetsRequirements () {
		if(cooldownCountdown > 0) return false;
		return base.MeetsRequirements();
	}

	public CreatureScript GetCreature() {
		return creature;
	}
}
