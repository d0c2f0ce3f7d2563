/*
 * Runs a per-player inventory menu as a state machine that idles in STANDBY until its ability
 * button is pressed. Outside STANDBY, UpdateAbility reads the move axis each frame, holds the
 * camera on the owner and calls the Handle hook of the current state. SetState clears the texts,
 * calls the matching Create hook and passes the state to the graphic script. Subclasses supply the
 * menus by overriding those virtual hooks, and preInput keeps last frame's input so menus react
 * only when the stick leaves neutral.
 */
using UnityEngine;

public class InventoryNaviScript : BaseAbility {

	public enum State {
		STANDBY,
		INVENTORY,//attach,abilities,break,stats,return
		ATTACHMENT,
		ABILITYPLACEMENT,
		ABILITIES,
		BREAKINTOBITS,
		STATS
	}
	
	protected enum AttachAction {
		CONFIRM,
		RETURN
	}
	
	/// <summary>
	/// The order matches actionSelected: InvActionLayout casts indexes 0 to 4 straight to this
	/// enum, and MoveActions wraps within that range.
	/// </summary>
	public enum InventoryAction {
		ATTACH,
		ABILITIES,
		BREAKINTOBITS,
		STATS,
		RETURN
	}
	
	protected State state = State.STANDBY;
	
	protected Vector2 input = Vector2.zero;
	protected Vector2 preInput = Vector2.zero;
	
	protected int actionSelected = 0;
	
	[HideInInspector]
	public GameObject[] items = new GameObject[0];
	[HideInInspector]
	public GameObject[] differentItems = new GameObject[0];
	protected byte[] differentItemsAmount = new byte[0];
	
	/// <summary>
	/// Set when the exit button is read; the ability is stopped at the start of the next
	/// UpdateAbility call.
	/// </summary>
	protected bool goStandbyNextFrame = false;
	
	/// <summary>
	/// Keeps HandleInventoryGUI from running before SetState has built the inventory GUI.
	/// </summary>
	private bool invStarted = false;
	
	private CameraController cam;
	public Vector3 camPos;
	
	protected InventoryGraphicScript inventoryGraphicScript;
	
	private float v;
	
	public override void UpdateAbility () {
		if (goStandbyNextFrame) {
			StopAbility();
			goStandbyNextFrame = false;
		}
		if (state != State.STANDBY) {
			input = ctrl.GetMoveAxisBypass();
			SetCamera ();
		}
		if (state != State.STANDBY) {
			// Returning here also skips the preInput update at the end for this frame.
			if (NewButtonBypass () || (state == State.INVENTORY && ctrl.GetNewButtonBypass(Button.specialAbility))) {
				goStandbyNextFrame = true;
				return;
			}
		}
		
		switch (state) {
		case State.STANDBY:
			if (GetNewButton() && MeetsRequirements ()) {
				GameHandler.Instance.PlayClip(Clip.ACTIVATE);
				actionSelected = 0;
				SetState (State.INVENTORY);
			}
			break;
		case State.ATTACHMENT:
			HandleAttachmentGUI();
			break;
		case State.ABILITYPLACEMENT:
			HandleAbilityPlacementGUI();
			break;
		case State.INVENTORY:
			MoveActions();
			if (invStarted) {
				HandleInventoryGUI();
			}
			break;
		case State.ABILITIES:
			HandleAbilitiesGUI ();
			break;
		case State.STATS:
			HandleStatsGUI();
			break;
		case State.BREAKINTOBITS:
			HandleBreakGUI();
			break;
		}
		
		// Stored last, so next frame's edge checks compare against this frame's input.
		preInput = input;
	}
	
	public bool IsTutorial () {
		return (Application.loadedLevelName == "Hub-1" || Application.loadedLevelName == "Hub-1JS");
	}
	
	
	/// <summary>
	/// Any scene whose name lacks "Lvl" counts as outside a level, which decides whether breaking
	/// parts gives bits.
	/// </summary>
	public bool IsNotInLevel () {
		return !Application.loadedLevelName.Contains("Lvl");
	}
	
	
	private void MoveActions () {
		// Up selects the previous action and down the next, wrapping at both ends: up from 0 goes
		// to 4 (RETURN). Only the first frame past 0.4 counts.
		if (input.y > 0.4f && preInput.y == 0) {
			actionSelected--;
			if (actionSelected < 0) {
				actionSelected = 4;
			}
			MovedAction();
		} else if (input.y < -0.4f && preInput.y == 0) {
			actionSelected++;
			if (actionSelected > 4) {
				actionSelected = 0;
			}
			MovedAction();
		}
	}
	
	private void MovedAction () {
		if (state == State.INVENTORY && actionSelected != 0) {
			HideParts ();
		}
		GameHandler.Instance.PlayClip(Clip.SELECT);
		inventoryGraphicScript.HighlightAction(actionSelected);
		if (state == State.INVENTORY) {
			InvActionLayout();
		}
	}
	
	/// <summary>
	/// Switches off the wheel, part selector, second backdrop and second description first, so each
	/// action only turns on what it uses. ATTACH with parts shows the wheel instead of text.
	/// </summary>
	protected void InvActionLayout () {
		inventoryGraphicScript.SetDescription2(string.Empty);
		inventoryGraphicScript.wheel.SetActive(false);
		inventoryGraphicScript.SetSelectPart(false);
		inventoryGraphicScript.SetDescriptionBackdrop2(false);
		
		if (actionSelected != 0) {
			HideParts();
		}
		
		switch((InventoryAction)actionSelected) {
		case InventoryAction.ATTACH:
			if (differentItems.Length == 0) {
				inventoryGraphicScript.SetTitle("Attach parts");
				inventoryGraphicScript.SetDescription("You currently don't have any \nparts to attach.");
			} else {
				inventoryGraphicScript.wheel.SetActive(true);
				inventoryGraphicScript.SetSelectPart(true);
				inventoryGraphicScript.SetDescriptionBackdrop2(true);
			}
			break;
		case InventoryAction.BREAKINTOBITS:
			inventoryGraphicScript.SetTitle("Break parts into bits");
			if (IsNotInLevel()) {
				inventoryGraphicScript.SetDescription("Only parts found in levels can \ngive bits.");
			} else if (differentItems.Length > 0) {
				inventoryGraphicScript.SetDescription("Destroy parts to salvage bits\nfrom it.");
			} else {
				inventoryGraphicScript.SetDescription("You currently don't have any \nparts to break.");
			}
			break;
		case InventoryAction.ABILITIES:
			inventoryGraphicScript.SetTitle ("Swap Abilities");
			inventoryGraphicScript.SetDescription ("Swap abilties around.");
			break;
		case InventoryAction.STATS:
			inventoryGraphicScript.SetTitle("Parts & Statistics");
			inventoryGraphicScript.SetDescription("Look at your current set of \nparts.");
			break;
		case InventoryAction.RETURN:
			inventoryGraphicScript.SetTitle("Return");
			inventoryGraphicScript.SetDescription("Return to the game.");
			break;
		}
	}
	
	
	protected void SetState (State setState) {

		if (inventoryGraphicScript) {
			inventoryGraphicScript.SetTitle(string.Empty);
			inventoryGraphicScript.SetDescription(string.Empty);
			inventoryGraphicScript.SetDescription2(string.Empty);
		}
	
		State preState = state;
		state = setState;
		switch (setState) {
		case State.ATTACHMENT:
			DestroyAllPartNumIndicators();
			CreateAttachmentGUI();
			inventoryGraphicScript.UnactiveActionExcept(actionSelected);
			break;
		case State.ABILITYPLACEMENT:
			CreateAbilityPlacementGUI();
			break;
		case State.INVENTORY:
			if (preState == State.STANDBY) {
				invStarted = false;
			}
			SetCamera ();
			CreateInventoryGUI();
			invStarted = true;
			inventoryGraphicScript.HighlightAction(actionSelected);
			break;
		case State.BREAKINTOBITS:
			CreateBreakGUI();
			inventoryGraphicScript.UnactiveActionExcept(actionSelected);
			break;
		case State.STANDBY:
			ReleaseCam();
			DestroyGUI();
			break;
		case State.ABILITIES:
			CreateAbilitiesGUI();
			break;
		case State.STATS:
			inventoryGraphicScript.UnactiveActionExcept(actionSelected);
			CreateStatsGUI();
			inventoryGraphicScript.SetTitle("Parts & Statistics");
			// Attack speed is shown as the percent above 1, so atkSpeed 1.25 reads "+25%"; a
			// movement modifier of 0.1 reads "+10%", and jumps shows airJumpsAmount plus one.
			inventoryGraphicScript.SetDescription2("Total stats:\n\n" +
					"Extra damage: " + dynamicObject.extraDamage.ToString()
					+ "\nAttack speed: +" + ((dynamicObject.atkSpeed*100)-100).ToString() + "%"
					+ "\nArmor: " + dynamicObject.minusDamage.ToString()
					+ "\nShield life: " + dynamicObject.GetFullShieldLife().ToString()
			                             + "\nJumps: " + (motion.m.airJumpsAmount + 1).ToString()
					+ "\nMovement speed: +" + (motion.m.movementSpeedModifier*100) + "%"
			                                 + "\n" + (dynamicObject.redPoisonImmunity ? "Red Virus Immunity" : string.Empty));
			break;
		}
		
		if (state != State.STANDBY) {
			ShowActions(state);
		}
	}
	
	private void ShowActions (State s) {
		inventoryGraphicScript.SetState(s);
	}
	
	/// <summary>
	/// Called every frame while the menu is open. The goal is camPos away from this object, with z
	/// lowered by 6 more when there are 3 or more cameras. Field of view is 20 in split-screen and
	/// 30 otherwise, with no tilt.
	/// </summary>
	private void SetCamera () {
		cam = Camera.main.GetComponent<CameraController>();
		cam.SetCustom(creature.camNum, true);
		Vector3 tCamPos = camPos;
		if (CameraController.Instance.cams.Length >= 3) {
			tCamPos.z -= 6;
		}
		cam.SetGoal(creature.camNum, transform.position + tCamPos);
		if (cam.splitScreen) {
			cam.cams[creature.camNum].cam.fov = 20;
		} else {
			cam.cams[creature.camNum].cam.fov = 30;
		}
		cam.cams[creature.camNum].tf.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
	}
	
	/// <summary>
	/// Relies on the controller cached by SetCamera. It restores field of view 45 or 60, the
	/// default distance from the body and the downward tilt.
	/// </summary>
	private void ReleaseCam () {
		cam.SetCustom(creature.camNum, false);
		if (cam.splitScreen) {
			cam.cams[creature.camNum].cam.fov = 45;
		} else {
			cam.cams[creature.camNum].cam.fov = 60;
		}
		cam.cams[creature.camNum].tf.position = motion.tf.position + cam.defaultDistance;
		cam.cams[creature.camNum].tf.rotation = Quaternion.Euler(new Vector3(cam.cams[creature.camNum].downwardRot, 0, 0));
	}
	
	/// <summary>
	/// Parts are moved out of view at y = 1,000,000 rather than disabled.
	/// </summary>
	public void HideParts () {
		for (int i = 0; i < differentItems.Length; i++) {
			differentItems[i].transform.position = new Vector3 (0, 1000000, 0);
		}
	}
	
	/// <summary>
	/// Recursively puts the object and all its children on the layer named Inventory plus the
	/// camera number, for example Inventory1 for camera 1.
	/// </summary>
	protected void SetToInventoryLayer (Transform t) {
		t.gameObject.layer = LayerMask.NameToLayer("Inventory" + creature.camNum.ToString());
		foreach (Transform child in t) {
			SetToInventoryLayer (child);
		}
	}
	
	/// <summary>
	/// Empty by default; subclasses override the hooks for the menus they provide.
	/// </summary>
	protected virtual void CreateAttachmentGUI () {}
	protected virtual void CreateAbilityPlacementGUI () {}
	protected virtual void CreateInventoryGUI () {}
	protected virtual void CreateBreakGUI () {}
	
	protected virtual void HandleAttachmentGUI () {}
	protected virtual void HandleAbilityPlacementGUI () {}
	protected virtual void HandleInventoryGUI () {}
	protected virtual void HandleBreakGUI () {}
	
	protected virtual void CreateAbilitiesGUI () {}
	protected virtual void HandleAbilitiesGUI () {}
	
	protected virtual void CreateStatsGUI () {}
	protected virtual void HandleStatsGUI () {}
	
	protected virtual void DestroyGUI () {}
	
	protected virtual void DestroyAllPartNumIndicators () {}
}
