/*
 * Drives the visuals of the inventory screen for InventoryNaviScript. SetState switches the
 * backdrops, the arrow and the wheel on and off for each navigation state, and the two material
 * methods mark which inventory action is chosen. Other setters update the description texts and
 * panels. Update eases the arrow toward the target set by SetArrowTarget, while SetArrow moves it
 * at once. Entering STANDBY destroys the whole object, which ends its use.
 */
using UnityEngine;

public class InventoryGraphicScript : MonoBehaviour {

	public GameObject wheel;
	public GameObject abilityBackdrop;
	public GameObject buildBackdrop;
	public GameObject selectPart;
	public GameObject descriptionBackdrop2;

	/// <summary>
	/// HighlightAction and UnactiveActionExcept index these objects by the same action number.
	/// </summary>
	public GameObject[] inventoryActions = new GameObject[5];
	public Transform arrow;
	public Transform abilityGrid;
	public TextMesh partDescription;
	public TextMesh partDescription2;
	public TextMesh partName;
	public Material actionMat;
	public Material actionSelectedMat;
	public Material actionUnactiveMat;

	/// <summary>
	/// Position the arrow eases toward; vel holds SmoothDamp's per-axis velocity between frames.
	/// </summary>
	private Vector3 target;
	private Vector3 vel;

	/// <summary>
	/// Marks the given action as selected and the rest as normal; an index outside the array leaves
	/// every action normal.
	/// </summary>
	public void HighlightAction(int action) {

		for(int i=0;i<inventoryActions.Length;i++) {
			if(i==action) {
				inventoryActions[i].renderer.material=actionSelectedMat;
			}
			else {
				inventoryActions[i].renderer.material=actionMat;
			}
		}
	}
	/// <summary>
	/// Like HighlightAction, but the others get the inactive material, so only the chosen action
	/// looks available.
	/// </summary>
	public void UnactiveActionExcept(int action) {
		
		for(int i=0;i<inventoryActions.Length;i++) {
			if(i==action) {
				inventoryActions[i].renderer.material=actionSelectedMat;
			}
			else {
				inventoryActions[i].renderer.material=actionUnactiveMat;
			}
		}
	}

	/// <summary>
	/// Each state sets only some objects, so the rest keep what the previous state left. For
	/// example, INVENTORY leaves the wheel and the second description backdrop as they were, and
	/// BREAKINTOBITS leaves the build backdrop.
	/// </summary>
	public void SetState(InventoryNaviScript.State state) {

		switch(state) {
		case InventoryNaviScript.State.INVENTORY:
			foreach(GameObject g in inventoryActions) {
				g.SetActive(true);
			}
			
			abilityBackdrop.SetActive(false);
			arrow.gameObject.SetActive (false);
			buildBackdrop.SetActive (false);
			break;
		case InventoryNaviScript.State.ATTACHMENT:

			abilityBackdrop.SetActive(false);
			arrow.gameObject.SetActive (false);
			descriptionBackdrop2.SetActive(false);
			buildBackdrop.SetActive (true);
			wheel.SetActive(false);
			break;
		case InventoryNaviScript.State.ABILITYPLACEMENT:

			abilityBackdrop.SetActive(false);
			arrow.gameObject.SetActive (true);
			descriptionBackdrop2.SetActive (true);
			buildBackdrop.SetActive (false);
			wheel.SetActive (true);
			break;
		case InventoryNaviScript.State.ABILITIES:

			foreach(GameObject g in inventoryActions) {
				g.SetActive(false);
			}

			abilityBackdrop.SetActive(true);
			arrow.gameObject.SetActive (true);
			descriptionBackdrop2.SetActive (true);
			buildBackdrop.SetActive (false);
			wheel.SetActive (true);
			break;
		case InventoryNaviScript.State.STATS:
			
			abilityBackdrop.SetActive(false);
			arrow.gameObject.SetActive (true);
			descriptionBackdrop2.SetActive (true);
			buildBackdrop.SetActive (true);
			wheel.SetActive (false);
			break;
		case InventoryNaviScript.State.BREAKINTOBITS:

			abilityBackdrop.SetActive(false);
			arrow.gameObject.SetActive (false);
			descriptionBackdrop2.SetActive (false);
			wheel.SetActive (true);
			break;
		case InventoryNaviScript.State.STANDBY:
			// Destroys the whole graphic, not just this component.
			Destroy(this.gameObject);
			break;
		}
	}

	public void SetDescription(string s) {
		partDescription.text=s;
	}
	public void SetDescription2(string s) {
		partDescription2.text=s;
	}
	public void SetDescriptionBackdrop2(bool set) {
		descriptionBackdrop2.SetActive (set);
	}
	public void SetSelectPart(bool set) {
		selectPart.SetActive(set);
	}
	public void SetTitle(string s) {
		partName.text=s;
	}
	
	public void SetArrowTarget(Vector3 pos) {
		target=pos;
	}
	/// <summary>
	/// Also resets the target, so Update sees no gap and the arrow does not drift back.
	/// </summary>
	public void SetArrow(Vector3 pos) {
		arrow.position=pos;
		target = pos;
	}

	public void Update() {
	
		Vector3 pos = arrow.position;
		// Easing is skipped once the arrow sits exactly on target; each axis is damped separately
		// with a 0.06 second smooth time.
		if(pos!=target) {
			pos.x = Mathf.SmoothDamp(pos.x,target.x,ref vel.x,0.06f);
			pos.y = Mathf.SmoothDamp(pos.y,target.y,ref vel.y,0.06f);
			pos.z = Mathf.SmoothDamp(pos.z,target.z,ref vel.z,0.06f);

			arrow.position = new Vector3(pos.x,pos.y,pos.z);
		}
	}
}
