/*
 * Shows the reward screen after an adventure level or a tournament. InitLevelComplete sets the
 * texts, pauses the game with Time.timeScale 0, adds the reward part to the saved collection and
 * spawns a copy of it on the rotator. Update then spins the preview, which player 0 can turn with
 * block and thrust, and shows OK after 180 frames. When continueToHub is set, Update loads the
 * next stage on attack or jump. Update relies on ctrl, which only InitLevelComplete sets, so
 * InitLevelComplete must run first.
 */
using UnityEngine;

public class LevelCompleteGUIScript : OrthoGUIScript {

	public TextMesh partName;
	public TextMesh partNameShadow;

	public Transform partRotator;
	BodyPartScript partExample;

	public TextMesh levelName;
	public TextMesh levelNameShadow;

	public TextMesh levelComplete;
	public TextMesh levelCompleteShadow;

	public Transform emblemHolder;

	ControlScript ctrl;

	bool continueToHub;
	public GameObject OK;
	int framesPast;

	public void InitLevelComplete(GameObject reward, Material rewardMat, bool continueToHub) {

		this.gameHandler = GameHandler.Instance;
		int levelPassed = gameHandler.atLevel;
		this.continueToHub=continueToHub;
		OK.SetActive(false);

		if(gameHandler.gameState==GameState.ADVENTURE) {

			// atLevel is zero-based, so level 0 is shown as "Level 1 completed!".
			levelName.text="Level " + (levelPassed+1) +" completed!";
			levelNameShadow.text = levelName.text;

			// Only levels 0 to 5 have a message; any other value leaves the text as it was.
			if(levelPassed==0) {
				levelComplete.text="You've beaten Warlord Bouldar and recieved his drill part.\nCheck the collection chest in your house!";
			}
			if(levelPassed==1) {
				levelComplete.text="You've beaten General HB-02!";
			}
			if(levelPassed==2) {
				levelComplete.text="You have defeated Grand Khotep Scarb!";
			}
			if(levelPassed==3) {
				levelComplete.text="You have defeated Grand Khotep Muer!";
			}
			if(levelPassed==4) {
				levelComplete.text="You have defeated the Ice-Beak Assassins!";
			}
			if(levelPassed==5) {
				levelComplete.text="You have defeated the General HB-03!";
			}

		} else {

			// Any state other than adventure is treated as a won tournament.
			levelName.text="Tournament won!";
			levelNameShadow.text = levelName.text;
			levelComplete.text="You've received a special part!";

		}
		levelCompleteShadow.text = levelComplete.text;

		// Because time is paused, Update uses the timeless input calls and counts frames instead
		// of seconds.
		Time.timeScale=0;

		// The collection is loaded, the part is added by name with a count of 1, and the
		// collection is saved straight back.
		PartCollection collection = SaveScript.LoadCollection();
		SaveScript.AddPartToCollection(reward.name,1, ref collection);
		SaveScript.SaveCollection(collection);

		GameObject obj = (GameObject)Instantiate(reward);
		partExample=obj.GetComponent<BodyPartScript>();
		partExample.transform.parent = partRotator.transform;
		partExample.transform.position = partRotator.transform.position;
		partExample.SetScale(1);
		partExample.SetMaterial(rewardMat);
		partExample.gameObject.layer = LayerMask.NameToLayer("OrthoGUI");

		//Spawn ability graphic
		if(partExample.ability != null) {
			GameObject g = partExample.GetAbility().ability3DGraphic;
			GameObject emblem =(GameObject) Instantiate(g,emblemHolder.position,g.transform.rotation);
			emblem.layer = LayerMask.NameToLayer("OrthoGUI");
			emblem.transform.parent = emblemHolder;
			emblem.transform.localScale = Vector3.one*0.8f;
		}

		// The display name is looked up by the part's index.
		partName.text = gameHandler.partDescriptionData.names[partExample.index];
		partNameShadow.text=partName.text;

		ctrl = gameHandler.GetPlayer (0).GetComponent<ControlScript>();
		gameHandler.HideAllPlayerStatus(true);
	}

	public void Update() {

		framesPast++;
		// At 60 frames per second, 180 frames is about three seconds.
		if(framesPast>180 && !OK.activeInHierarchy) {
			OK.SetActive(true);
		}

		// Holding block or thrust turns the part 2 degrees per frame in either direction;
		// otherwise, while moved is false, it idles at 0.7 degrees per frame.
		if(ctrl.GetTimelessButtonBypass(Button.block)) {
			moved=true;
			RotatePart(1,2);
		}
		else if(ctrl.GetTimelessButtonBypass(Button.thrust)) {
			moved=true;
			RotatePart(-1,2);
		}

		if(!moved) {
			RotatePart(1,0.7f);
		}

		// Without continueToHub this screen has no exit here. With it, a new attack or jump press
		// after 180 frames loads the next stage, restores normal time and removes the screen.
		if(continueToHub && framesPast>180) {
			if(ctrl.GetTimelessNewButtonBypass(Button.attack) || ctrl.GetTimelessNewButtonBypass(Button.jump)) {
				gameHandler.LoadNext();
				Time.timeScale=1;
				Destroy(this.gameObject);
			}
		}
	}

	/// <summary>
	/// Turns the rotator around its up axis by speed times dir degrees, once per call.
	/// </summary>
	private void RotatePart(int dir, float speed) {
		partRotator.Rotate(Vector3.up,speed*dir);
	}
}
