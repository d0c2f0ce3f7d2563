/*
 * Base NPC dialog ability. Outside a talk it finds a creature in range when no hostile is seen;
 * with instaTalk it instead waits for any living human player once the camera is in TARGETS state.
 * StartTalking closes both sides' input, takes over the listener's camera and opens a text box.
 * UpdateTalk then runs each frame and forwards attack or jump to Pressed. Pressed sets stop after
 * the last line, and the next UpdateTalk calls StopAbility, which runs StopTalking to restore
 * input, the camera and the status display.
 */
using UnityEngine;

public class SpeakAbilityScript : BaseAbility
{
	/// <summary>
	/// Set when an insta talk ends, so it only starts once.
	/// </summary>
	protected bool instaTalked = false;
	public GameObject textBoxPrefab;
	public Vector3 camPos;
	public float talkRange;
	public bool instaTalk;
	public bool removeAfterTalk = false;
	/// <summary>
	/// -1 means the listener has no camera, and every camera call is skipped.
	/// </summary>
	protected int controlCamNum = -1;
	
	protected TextBoxScript textBox;
	protected ControlScript talkingTo;
	protected MotionScript talkingToMotion;
	protected DynamicObject talkingToDynamic;
	/// <summary>
	/// Stays false during the first UpdateTalk after StartTalking, so a button press on that frame
	/// cannot skip the first line.
	/// </summary>
	protected bool framePast = false;
	protected bool stop = false;
	
	protected VisionScript vision;
	protected CameraController cam;
	protected GameHandler gameHandler;
	
	public void Start() {
		cam = CameraController.Instance;
		gameHandler = GameHandler.Instance;
	}
	
	/// <summary>
	/// Updates the state the ability is in.
	/// </summary>
	public override void UpdateAbility ()
    {
		// Case: is talking
		if (isBeingUsed)
        {
			// lock all human input if insta talking
			if(instaTalk)
			{
				// Reapplied every frame for as long as an insta talk lasts.
				gameHandler.LockPlayers(true);
			}

			UpdateTalk();
		}
		// Case: isn't talking
		else if (MeetsRequirements () == true)
        {
			// Case: is insta talk
			if(instaTalk)
			{
				if(!instaTalked && cam.GetState () == CameraController.State.TARGETS)
				{
					GameObject foundHumanPlayer = gameHandler.GetAnyLivingHumanPlayer();
					if(foundHumanPlayer != null)
					{
						ControlScript humanPlayerControl = foundHumanPlayer.GetComponent<ControlScript>();
						StartTalking(humanPlayerControl, owner.GetComponent<AIBrainCapScript>().dialogNum);
					}
				}
			}
			// Case: start talking
			else if(vision.GetClosest (FactionRelation.hostile) == null)
			{
				ControlScript creatureToTalkTo = vision.GetCreatureToTalkTo (talkRange);

				if(creatureToTalkTo != null)
				{									
					StartTalking(creatureToTalkTo, owner.GetComponent<AIBrainCapScript>().dialogNum);
				}
			}
		}
    }

	// Called if the player presses attack or jump when dialog is playing
	public virtual void Pressed()
	{
		if(textBox.AtLastChar ())
		{
			if(textBox.AtLastLine ())
			{
				stop = true;
			}
			else
			{
				textBox.NextLine ();
			}
		}
		else
		{
			textBox.FinishLine ();
		}
	}

	public virtual void StartTalking(ControlScript to, int dialogNum)
	{		
		talkingTo = to;
		// Stops the listener's own abilities before input closes, so it stays still during the
		// talk.
		talkingTo.GetComponent<CreatureScript>().StopAllAbilities();
		talkingToMotion =  talkingTo.GetComponent<MotionScript> ();
		talkingToDynamic = talkingTo.GetComponent<DynamicObject>();
		talkingToDynamic.isTalking = true;
		talkingTo.CloseInput();
		talkingToDynamic.hideStatusGUI = true; // hides player status when it's the tutorial
		isBeingUsed = true;

		ctrl.CloseInput ();
		dynamicObject.isTalking = true;
		
		GameHandler.Instance.PlayClip (owner.GetComponent<AIBrainCapScript>().talkSound);

		if (instaTalk) {
			cam.GetComponent<StatusScript>().Hide (true);
			gameHandler.HideAllPlayerStatus (true);
		}
		
		framePast = false;
		
		controlCamNum = talkingTo.GetComponent<CreatureScript> ().camNum;
		// Takes the listener's camera away from its normal control until StopTalking releases it.
		if (controlCamNum != -1) {
			cam.SetCustomOverride (controlCamNum, true);
		}
		SetCameraAndFacing ();
		CreateTextBox (dialogNum);
		
	}
		
	public void UpdateTalk()
	{
		// The talk also ends if the listener is stunned or dies.
		if(stop || talkingTo.IsStunned () || talkingToDynamic.GetIsDead())
		{
			StopAbility ();
			return;
		}
		
		SetCameraAndFacing ();
		
		// input
		if (framePast && (talkingTo.GetNewButtonBypass (Button.attack) || talkingTo.GetNewButtonBypass (Button.jump)))
        {
			Pressed ();
		}
		
		textBox.UpdateTextbox ();
		
		framePast = true;
	}

	public void CreateTextBox(int dialogNum)
	{
		// Only one box exists at a time; a new dialog number starts only after the old box has
		// been removed.
		if (textBox == null) {
			textBox = ((GameObject)Instantiate (textBoxPrefab, motion.tf.position, cam.tf.rotation)).GetComponent<TextBoxScript>();
			textBox.transform.parent = motion.tf;
			
			textBox.StartFirstLine (dialogNum);
		}
	}
	public void RemoveTextBox()
	{
		if (textBox) {
			Destroy (textBox.gameObject);
		}
	}

	public void SetCameraAndFacing()
	{	
		// Turns the two creatures to face each other; equal x counts as the listener being on the
		// left.
		if(talkingToMotion.tf.position.x > motion.tf.position.x)
		{	
			talkingToMotion.faceDirection.x = -1;
			motion.faceDirection.x = 1;
		}
		else
		{
			talkingToMotion.faceDirection.x = 1;
			motion.faceDirection.x = -1;
		}
		
		
		if(controlCamNum != -1)
		{	
			Vector3 pos = (motion.tf.position + camPos);
			cam.SetGoal (controlCamNum, pos);
			cam.SetCustomSmooth(controlCamNum, Vector3.one * 0.1f);
		}
	}
	
	public void StopTalking()
	{
		talkingTo.OpenInput();
		talkingToDynamic.hideStatusGUI = false; // unhides player status when it's the tutorial
		talkingToDynamic.isTalking = false;
		isBeingUsed = false;
		
		ctrl.OpenInput ();
		dynamicObject.isTalking = false;
		
		stop = false;
		
		if (controlCamNum != -1) {
			cam.SetCustomOverride (controlCamNum, false);
			// Restores the camera to its default downward pitch with no yaw or roll.
			cam.cams [controlCamNum].tf.rotation = Quaternion.Euler (new Vector3 (cam.cams [controlCamNum].downwardRot, 0, 0));
		}
		
        // Cleared so the next talk starts without references to the old listener.
        talkingTo = null;
		talkingToDynamic = null;
        talkingToMotion = null;
        
		RemoveTextBox ();
		
		if (instaTalk) {
			instaTalked = true;
			gameHandler.LockPlayers(false);
			cam.GetComponent<StatusScript>().Hide (false);
			gameHandler.HideAllPlayerStatus (false);
		}

		// kill self and body
		if (removeAfterTalk) {
			// Destroys the speaker's object and unregisters its creature once the talk is over.
			Destroy(owner);
			GameHandler.Instance.RemoveCreature(creature);
		}
	}
	/// <summary>
	/// Initialize the ability after being added to the game.
	/// </summary>
	/// <param name="_owner">_owner.</param>
	public override void AttachedInit (GameObject _owner)
	{
		base.AttachedInit(_owner);
		vision = owner.GetComponent<AIBrainCapScript>().vision;
	}
    /// <summary>
    /// Stop the ability when the creature is told to.
    /// </summary>
    public override void StopAbility()
    {
        // StopTalking reads talkingTo, so it only runs while a talk is active; Detach checks
        // isBeingUsed for this reason.
        StopTalking();
        base.StopAbility();
    }
	
	/// <summary>
	/// Cleanup when detaching the ability due to disabling it.
	/// </summary>
	public override void Detach ()
	{
		if (isBeingUsed) {
			StopAbility();
		}
		vision = null;
		base.Detach ();
	}
}
