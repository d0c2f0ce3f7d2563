/*
 * Builds and drives the stats view of the inventory: a ring of part-spot markers around the
 * creature, with the selected one textured differently and emblems of the parts' abilities on
 * them. Directional input moves the selection to the nearest marker lying roughly that way, and
 * the arrow and description follow the selection every frame. The special ability button destroys
 * markers and emblems and returns to the inventory state. The creature, input, preInput, ctrl and
 * state fields come from the base navigation class.
 */
using UnityEngine;
using System.Collections;

public class InventoryStatsScript : InventoryNaviScript {

	/// <summary>
	/// One marker per creature part spot, in the same order, so index i addresses both.
	/// </summary>
	protected GameObject[] partGUIObjects = new GameObject[0];
	protected int itemSelected = -1;
	/// <summary>
	/// Index into differentItems of the part being attached; MoveItem reads it in ATTACHMENT state.
	/// </summary>
	protected int itemtoAttach;
	protected int partSpotSelected = -1;
	/// <summary>
	/// Set by CreatePartSpots to the first fitting marker's position, moved 0.5 back on z.
	/// </summary>
	protected Vector3 toAttachTargetPos;
	public float distanceGUI;
	/// <summary>
	/// Spare ability emblems in a 2 by 4 grid, destroyed together with the markers.
	/// </summary>
	protected Transform[,] spareAbilitiesEmblems = new Transform[2, 4];

	protected GameObject CreateEmblemOn(Transform parent, Vector3 offset, float scale, GameObject graphic) {
		GameObject emblem = (GameObject)Instantiate(graphic, parent.position + offset, graphic.transform.rotation);
		emblem.transform.parent = parent;
		// The scale is applied after parenting, so it is relative to the parent.
		emblem.transform.localScale = Vector3.one * scale;
		SetToInventoryLayer(emblem.transform);
		return emblem;
	}

	//One spot for each part spot of the creature, around it; the first spot the part fits on is selected
	protected void CreatePartSpots(BodyPartScript bp) {
		partGUIObjects = new GameObject[creature.partSpots.Length];
		partSpotSelected = -1;
		for (int i = 0; i < partGUIObjects.Length; i++) {
			PartSpot spot = creature.partSpots[i];
			Vector3 pos;
			// Polar to local position: angle 90 and distance 2 give about (0, 2), with z set to
			// distanceGUI.
			pos.x = Mathf.Cos(spot.angle * Mathf.Deg2Rad) * spot.distance;
			pos.y = Mathf.Sin(spot.angle * Mathf.Deg2Rad) * spot.distance;
			pos.z = distanceGUI;
			// Spawned at the owner and turned 180 degrees about Y, then moved to its local spot
			// under this object.
			partGUIObjects[i] = (GameObject)Instantiate(spot.GUIObject, owner.transform.position, Quaternion.Euler(0, 180, 0));
			partGUIObjects[i].transform.parent = transform;
			partGUIObjects[i].transform.localPosition = pos;
			SetToInventoryLayer(partGUIObjects[i].transform);
			// Precondition: at least one spot must fit bp, because the index chosen here is used
			// right after the loop; with bp null every spot qualifies, so spot 0 is chosen.
			if (partSpotSelected == -1 && (bp == null || bp.FitsOn(spot.type))) {
				partSpotSelected = i;
			}
		}
		toAttachTargetPos = partGUIObjects[partSpotSelected].transform.position + new Vector3(0, 0, -0.5f);
	}

	//Selects the nearest spot in that direction
	protected void MoveItem(MainDirection dir) {
		// Any direction other than LEFT, UP and DOWN counts as right.
		Vector3 d = Vector3.right;
		if (dir == MainDirection.LEFT) {
			d = Vector3.left;
		} else if (dir == MainDirection.UP) {
			d = Vector3.up;
		} else if (dir == MainDirection.DOWN) {
			d = Vector3.down;
		}
		
		int next = -1;
		float nextDist = 0;
		for (int i = 0; i < partGUIObjects.Length; i++) {
			Vector3 v = partGUIObjects[i].transform.localPosition - partGUIObjects[partSpotSelected].transform.localPosition;
			v.z = 0;
			// A candidate must lie within 60 degrees of the direction (unit dot of at least 0.5);
			// a marker at 45 degrees up-right scores about 0.71 and qualifies for both right and
			// up.
			if (i == partSpotSelected || Vector3.Dot(v.normalized, d) < 0.5f) {
				continue;
			}
			// The nearest qualifying marker wins; on equal distances the lower index is kept,
			// since the test is strict.
			if (next == -1 || v.magnitude < nextDist) {
				next = i;
				nextDist = v.magnitude;
			}
		}
		// When nothing lies that way, the selection, sound and textures stay as they were.
		if (next == -1) {
			return;
		}
		
		partSpotSelected = next;
		GameHandler.Instance.PlayClip(Clip.SELECT);
		for (int i = 0; i < partGUIObjects.Length; i++) {
			// In ATTACHMENT state, spots the part cannot fit show notAvailableTex even when
			// selected; otherwise the selected and plain textures are used.
			if (state == State.ATTACHMENT && !differentItems[itemtoAttach].GetComponent<BodyPartScript>().FitsOn(creature.partSpots[i].type)) {
				partGUIObjects[i].renderer.material.mainTexture = creature.partSpots[i].notAvailableTex;
			} else if (i == partSpotSelected) {
				partGUIObjects[i].renderer.material.mainTexture = creature.partSpots[i].selectedTex;
			} else {
				partGUIObjects[i].renderer.material.mainTexture = creature.partSpots[i].tex;
			}
		}
	}

	//A held direction moves the selection again after a while
	protected IEnumerator FreeInput() {
		yield return new WaitForSeconds(0.3f);
		// Clearing preInput lets HandleStatsGUI treat a still-held direction as new.
		preInput = Vector2.zero;
	}

	protected void CleanUpContextGUI() {
		foreach (GameObject obj in partGUIObjects) {
			// The Unity truth test skips null and already destroyed entries, so a repeat call
			// destroys nothing twice.
			if (obj) {
				Destroy(obj);
			}
		}
		// foreach visits every cell of the 2 by 4 array.
		foreach (Transform emblem in spareAbilitiesEmblems) {
			if (emblem) {
				Destroy(emblem.gameObject);
			}
		}
	}

	//The creature's parts on their spots, with the emblems of their abilities
	protected override void CreateStatsGUI() {
		// Passing null makes every spot fit, so spot 0 starts selected.
		CreatePartSpots(null);
		for (int i = 0; i < partGUIObjects.Length; i++) {
			if (i == partSpotSelected) {
				partGUIObjects[i].renderer.material.mainTexture = creature.partSpots[i].selectedTex;
			} else {
				partGUIObjects[i].renderer.material.mainTexture = creature.partSpots[i].tex;
			}
			if (creature.partSpots[i].part != null) {
				BaseAbility ability = creature.partSpots[i].part.GetComponent<BodyPartScript>().GetAbility();
				if (ability != null) {
					// The emblem is centred on the marker at 0.7 scale; spots without a part, or
					// whose part has no ability, get none.
					CreateEmblemOn(partGUIObjects[i].transform, Vector3.zero, 0.7f, ability.ability3DGraphic);
				}
			}
		}
		// The arrow sits 0.2 back and 0.5 left of the selected marker, the same offset
		// HandleStatsGUI uses each frame.
		inventoryGraphicScript.SetArrow(partGUIObjects[partSpotSelected].transform.position + Vector3.back * 0.2f + Vector3.left * 0.5f);
	}

	protected override void HandleStatsGUI() {
		// A move happens only when that axis was zero in preInput, so a held direction steps once
		// until preInput clears. The x and y axes are checked separately, so a diagonal can step
		// twice in one frame.
		if (preInput.x == 0) {
			if (input.x > 0) {
				MoveItem(MainDirection.RIGHT);
			} else if (input.x < 0) {
				MoveItem(MainDirection.LEFT);
			}
		}
		if (preInput.y == 0) {
			if (input.y > 0) {
				MoveItem(MainDirection.UP);
			} else if (input.y < 0) {
				MoveItem(MainDirection.DOWN);
			}
		}
		inventoryGraphicScript.SetArrowTarget(partGUIObjects[partSpotSelected].transform.position + Vector3.back * 0.2f + Vector3.left * 0.5f);
		
		GameObject part = creature.partSpots[partSpotSelected].part;
		if (part == null) {
			inventoryGraphicScript.SetDescription("No part.");
		} else {
			BodyPartScript bp = part.GetComponent<BodyPartScript>();
			// The part name is looked up in the shared name table by bp.index, followed by a blank
			// line and the ability text.
			inventoryGraphicScript.SetDescription(GameHandler.Instance.partDescriptionData.names[bp.index] + "\n\n" + bp.GetAbilityDescription());
		}
		
		if (ctrl.GetNewButtonBypass(Button.specialAbility)) {
			// The markers and emblems are destroyed before the state switch, so they do not remain
			// in the inventory view.
			CleanUpContextGUI();
			SetState(State.INVENTORY);
		}
	}
}
