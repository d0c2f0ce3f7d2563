/*
 * Lets the player pick which of four direction slots (none, up, side, down) receives a new part's
 * ability. CreateAbilityPlacementGUI hides the part, builds the slot tiles around the owner and
 * puts the ability emblem over slot 0. HandleAbilityPlacementGUI then moves the selection each
 * frame and eases the emblem toward it. Confirming passes the part and slot to AttachPart, and
 * cancelling shows the part again and returns to the inventory menu.
 */
using UnityEngine;

public class InventoryPlaceAbilityScript : InventoryAttachPartScript {

	public Texture[] abilityPlaces = new Texture[4];
	
	protected GameObject abilityObjectToPlace;
	
	protected int SASlotSelected = -1;
	
	private BodyPartScript attachBP;
	
	protected override void CreateAbilityPlacementGUI () {
		// The part being attached is parked out of view at y = 100000.
		attachBP = differentItems[itemtoAttach].GetComponent<BodyPartScript>();
		attachBP.transform.position = new Vector3(0, 100000, 0);
		if (selectedPartEmblem != null) {
			Destroy (selectedPartEmblem);
		}
		
		// The slot held by the active ability of the part now in the selected spot is drawn
		// without an emblem.
		BaseAbility activeAbi = creature.partSpots[partSpotSelected].part.GetComponent<BodyPartScript>().GetActiveAbility();
		int activeSA = -1;
		if (activeAbi) {
			activeSA = activeAbi.SASlotNum;
		}
		
		inventoryGraphicScript.SetTitle("Pick direction slot");
		inventoryGraphicScript.SetDescription("Choose the direction you want\nthe ability assigned to.\n\n\nThen, to activate, hold the\ndirection and press the\nability button.");
		
		SASlotSelected = 0;
		
		foreach (GameObject obj in partGUIObjects) {
			if (obj) {
				Destroy (obj);
			}
		}
		int rot = 0;
		partGUIObjects = new GameObject[4];
		Vector3 pos;
		pos.z = distanceGUI;
		// Slot 0 sits in the middle, just in front of the others. Slots 1, 2 and 3 sit 1.2 out at
		// 90, 0 and 270 degrees: 1 is up at (0, 1.2), 2 is right at (1.2, 0) and 3 is down at (0,
		// -1.2).
		for (int i = 0; i < partGUIObjects.Length; i++) {
			partGUIObjects[i] = (GameObject)Instantiate(creature.partSpots[i].GUIObject, owner.transform.position, Quaternion.Euler(0, 180, 0));
			partGUIObjects[i].transform.parent = transform;
			if (i == 0) {
				partGUIObjects[i].transform.localPosition = new Vector3(0, 0, distanceGUI-0.01f);
			}
			partGUIObjects[i].renderer.material.mainTexture = abilityPlaces[i];
			if (i == 1) {
				rot = 90;
			} else if (i == 2) {
				rot = 0;
			} else if (i == 3) {
				rot = 270;
			}
			if (i != 0) {
				pos.x = Mathf.Cos(rot * Mathf.Deg2Rad) * 1.2f;
				pos.y = Mathf.Sin(rot * Mathf.Deg2Rad) * 1.2f;
				partGUIObjects[i].transform.localPosition = pos;
			}
			if (creature.SASlots[i] != null && i != activeSA) {
				CreateEmblemOn (partGUIObjects[i].transform, Vector3.zero, 0.7f, creature.SASlots[i].ability3DGraphic);
			}
			SetToInventoryLayer(partGUIObjects[i].transform);
		}
		toAttachTargetPos = partGUIObjects[SASlotSelected].transform.position + new Vector3(0, 0, -0.5f);
		
		// The emblem uses the graphic of the attached part's ability, so that part must have one.
		abilityObjectToPlace = CreateEmblemOn (inventoryGraphicScript.transform, new Vector3(0, 0, -0.2f), 0.9f, differentItems[itemtoAttach].GetComponent<BodyPartScript>().GetAbility().ability3DGraphic);
		abilityObjectToPlace.transform.position = toAttachTargetPos;
	}
	
	protected override void HandleAbilityPlacementGUI () {
		SelectAbilityPlace();
		
		string inputHint = "No direction + Special.";
		if (SASlotSelected == 1) {
			inputHint = "Up + Special.";
		} else if (SASlotSelected == 2) {
			inputHint = "Side + Special.";
		} else if (SASlotSelected == 3) {
			inputHint = "Down + Special.";
		}
		if (!IsTutorial()) {
			inventoryGraphicScript.SetDescription("Choose the direction you want\nthe ability assigned to.");
		} else {
			inventoryGraphicScript.SetDescription("Place the ability on the up \ndirection.");
		}
		inventoryGraphicScript.SetDescription2 ("While playing, hold the chosen\ndirection and press the ability\nbutton to activate.\n\n" + inputHint);
		
		if (ctrl.GetNewButtonBypass(Button.jump) || ctrl.GetNewButtonBypass(Button.attack)) {
			// In the tutorial scenes only slot 1 (up) is accepted; any other slot plays an error
			// sound.
			if (IsTutorial () && SASlotSelected != 1) {
				GameHandler.Instance.PlayClip (Clip.ERROR);
				return;
			} else {
				AttachPart(attachBP, SASlotSelected);
			}
		}
		if (ctrl.GetNewButtonBypass(Button.specialAbility)) {
			CleanUpContextGUI();
			if (selectedPartEmblem != null) {
				Destroy(selectedPartEmblem);
			}
			if (abilityObjectToPlace) {
				Destroy (abilityObjectToPlace);
			}
			BodyPartScript itemBP = differentItems[itemtoAttach].GetComponent<BodyPartScript>();
			itemBP.Hide(false);
			SetState (State.INVENTORY);
		}
	}
	
	/// <summary>
	/// Moves between the centre and one outer slot. Right always goes to 2, and left only returns
	/// from 2 to 0. Up goes to 1, or from 3 back to 0; down goes to 3, or from 1 back to 0. The
	/// sound plays and FreeInput restarts even when the slot is unchanged.
	/// </summary>
	private void MoveAbility (MainDirection dir) {
		if (dir == MainDirection.RIGHT) {
			SASlotSelected = 2;
		} else if (dir == MainDirection.LEFT) {
			if (SASlotSelected == 2) {
				SASlotSelected = 0;
			}
		} else if (dir == MainDirection.UP) {
			if (SASlotSelected == 3) {
				SASlotSelected = 0;
			} else {
				SASlotSelected = 1;
			}
		} else if (dir == MainDirection.DOWN) {
			if (SASlotSelected == 1) {
				SASlotSelected = 0;
			} else {
				SASlotSelected = 3;
			}
		}
		GameHandler.Instance.PlayClip(Clip.SELECT);
		toAttachTargetPos = partGUIObjects[SASlotSelected].transform.position + new Vector3(0, 0, -0.5f);
		StopCoroutine("FreeInput");
		StartCoroutine("FreeInput");
	}
	
	private void SelectAbilityPlace () {
        // Each axis reacts only if it was exactly 0 last frame, with no dead zone, so one diagonal
        // push applies a horizontal and then a vertical move.
        if (preInput.x == 0) {
            if (input.x > 0) {
             	MoveAbility (MainDirection.RIGHT);
            } else if (input.x < 0) {
            	MoveAbility (MainDirection.LEFT);
            }
        }
        if (preInput.y == 0) {
            if (input.y > 0) {
              	MoveAbility (MainDirection.UP);
            } else if (input.y < 0) {
            	MoveAbility (MainDirection.DOWN);
            }
        }
		
		toAttachTargetPos = partGUIObjects[SASlotSelected].transform.position + new Vector3(0, 0, -0.5f);
		
		// Eases each axis toward the slot over about 0.06 seconds, keeping the velocities in
		// toAttachV between frames.
		Vector3 pos = abilityObjectToPlace.transform.position;
		if (pos != toAttachTargetPos) {
			pos.x = Mathf.SmoothDamp(pos.x, toAttachTargetPos.x, ref toAttachV.x, 0.06f);
			pos.y = Mathf.SmoothDamp(pos.y, toAttachTargetPos.y, ref toAttachV.y, 0.06f);
			pos.z = Mathf.SmoothDamp(pos.z, toAttachTargetPos.z, ref toAttachV.z, 0.06f);
			abilityObjectToPlace.transform.position = pos;
		}
	}
}
