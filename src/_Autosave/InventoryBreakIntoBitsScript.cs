/*
 * Lets the player destroy carried parts for bits. The distinct parts sit on a ring around the
 * owner, horizontal input turns the ring, and the part nearest the top is selected. CreateBreakGUI
 * lays the ring out through SetupPartRotation. HandleBreakGUI then runs every frame: it eases rot
 * through RotInventory and re-places each part at its angle plus rot.
 */
using UnityEngine;

public class InventoryBreakIntoBitsScript : InventoryAbilitiesScript {

	public float radius;
	protected float rot;
	protected float targetRot;
	protected float rotV;
	
	/// <summary>
	/// Spaces the parts evenly starting at 90 degrees (straight up), at distance radius; 4 parts
	/// land at 90, 180, 270 and 360. It also resets the selection and both angles, so the ring
	/// starts unrotated after every rebuild.
	/// </summary>
	public void SetupPartRotation () {
		ReCheckDifferentItems();
		
		if (differentItems.Length > 0) {
			float spacing = 360f / differentItems.Length;
			for (int i = 0; i < differentItems.Length; i++) {
		
				float pos = 90 + (spacing*i);
				Vector3 posi = Vector3.zero;
				posi.x = Mathf.Cos (pos * Mathf.Deg2Rad) * radius;
				posi.y = Mathf.Sin (pos * Mathf.Deg2Rad) * radius;
				posi.z = distanceGUI;
				differentItems[i].transform.parent = transform;
				differentItems[i].transform.position = owner.transform.position + posi;
			}
		}
		
		itemSelected = 0;
		rot = 0;
		targetRot = 0;
	}
	
	/// <summary>
	/// A step only happens on the frame the stick leaves neutral (preInput.x is 0) and passes 0.3,
	/// so holding it turns the ring once. Both angles are wrapped into 0 to 360, and a target of
	/// exactly 180 is eased toward 181 instead.
	/// </summary>
	public void RotInventory () {
		float spacing = 360f / differentItems.Length;
		if (preInput.x == 0) {
			if (input.x > 0.3f) {
				targetRot += spacing;
				GameHandler.Instance.PlayClip(Clip.SELECT);
			} else if (input.x < -0.3f) {
				targetRot -= spacing;
				GameHandler.Instance.PlayClip(Clip.SELECT);
			}
		}
		
		if (targetRot > 360) {
			targetRot -= 360;
		} else if (targetRot < 0) {
			targetRot += 360;
		}
		
		if (rot != targetRot) {
			float targetRota = targetRot;
			if (targetRot == 180) {
				targetRota = 181;
			}
			rot = Mathf.SmoothDampAngle(rot, targetRota, ref rotV, 0.1f);
			if (rot > 360) {
				rot -= 360;
			} else if (rot < 0) {
				rot += 360;
			}
		}
	}
	
	
	protected override void CreateBreakGUI () {
		SetupPartRotation ();
		
		inventoryGraphicScript.SetSelectPart(true);
		inventoryGraphicScript.SetState(State.BREAKINTOBITS);
		
		inventoryGraphicScript.SetTitle("Break parts into bits");
	}
	
	/// <summary>
	/// Selection is recomputed each frame: itemSelected starts at -1 and the first part within half
	/// a spacing of 90 wins. With 3 parts (spacing 120) and rot 240, part 1 sits at 90 + 120 + 240
	/// = 450, which DeltaAngle puts 0 from 90, so it is picked.
	/// </summary>
	protected override void HandleBreakGUI () {
		float spacing = 360f / differentItems.Length;
		float targetPos = 90;
		RotInventory();
		itemSelected = -1;
		//rearrange parts
		for (int i = 0; i < differentItems.Length; i++) {

			float pos = 90 + (spacing*i) + rot;
			
			if (itemSelected == -1) {
				float dist = Mathf.Abs(Mathf.DeltaAngle(targetPos, pos));
				if (dist <= spacing*0.5f) {
					// The selected part grows by 7 per second up to a scale of 3.7; every other
					// part snaps back to 2.54.
					if (differentItems[i].transform.localScale.x < 3.7f) {
						differentItems[i].transform.localScale += Vector3.one *Time.deltaTime*7;
					}
					if (differentItems[i].transform.localScale.x > 3.7f) {
						differentItems[i].transform.localScale = Vector3.one * 3.7f;
					}
					itemSelected = i;
					BodyPartScript itemBP = differentItems[itemSelected].GetComponent<BodyPartScript>();
					
					if (IsNotInLevel()) {
						inventoryGraphicScript.SetDescription("Destroy this part.");
					} else if (itemBP.GetAbility() && itemBP.GetAbility().specialAbility) {//SA
						inventoryGraphicScript.SetDescription ("Destroy this part to salvage 4 \nbits from it.");	
					}else{
						inventoryGraphicScript.SetDescription ("Destroy this part to salvage 2 \nbits from it.");
					}
					
					// The emblem is destroyed and recreated on every frame a part stays selected.
					if (selectedPartEmblem != null) {
						Destroy(selectedPartEmblem);
					}
					if (itemBP.GetAbility() != null) {
						selectedPartEmblem = CreateEmblemOn(differentItems[itemSelected].transform, new Vector3(0.2f, 0.1f, -0.2f), 0.34f, itemBP.GetAbility().ability3DGraphic);
					}
				} else {
					differentItems[i].transform.localScale = Vector3.one * 2.54f;
				}
			} else {
				differentItems[i].transform.localScale = Vector3.one * 2.54f;
			}
			
			Vector3 posi = Vector3.zero;
			posi.x = Mathf.Cos (pos * Mathf.Deg2Rad) * radius;
			posi.y = Mathf.Sin (pos * Mathf.Deg2Rad) * radius;
			posi.z = distanceGUI;
			differentItems[i].transform.position = owner.transform.position + posi;
		}
		
		if (itemSelected == -1 && selectedPartEmblem != null) {
			Destroy(selectedPartEmblem);
		}
		
		if (itemSelected != -1) {
			if (ctrl.GetNewButtonBypass(Button.jump) || ctrl.GetNewButtonBypass(Button.attack)) {
				BodyPartScript itemBP = differentItems[itemSelected].GetComponent<BodyPartScript>();
				GameHandler.Instance.PlayClip(Clip.BREAK);
				// Outside a level the part is destroyed without dropping bits.
				if (!IsNotInLevel()) {
					if (itemBP.GetAbility() && itemBP.GetAbility().specialAbility) {
						dynamicObject.DropBits (4);
					} else {
						dynamicObject.DropBits (2);
					}
				}
				GameObject item = differentItems[itemSelected];
				// The part leaves items before SetupPartRotation runs ReCheckDifferentItems to
				// rebuild the ring.
				ArrayUtilities.RemoveFromGameObjectArray(differentItems[itemSelected], ref items);
				Destroy (item);
				if (selectedPartEmblem != null) {
					Destroy(selectedPartEmblem);
				}
				
				SetupPartRotation ();
				if (differentItems.Length == 0) {
					SetState (State.INVENTORY);
				}
			}
		}
		
		if (ctrl.GetNewButtonBypass(Button.specialAbility)) {
			SetState (State.INVENTORY);
		}
	}
}
