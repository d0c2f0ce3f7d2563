/*
 * Asks whether to apply the default gamepad controls, then starts the hub at the saved progress
 * either way.
 */
using UnityEngine;

public class UseGamePadMenuScript : GUILayoutMenuScript {
	
	void Start () {
		spaceLastEntry=false;
		largestButtonSize = 600;
		labelEntries = new string[] {
			"use default gamepad controls?"
		};

		menuEntries = new string[] {
			"yes",
			"no"
		};
	}

	protected override void DoAction(string action) {

		if(actionDecided)
			return;
		base.DoAction(action);
		
		switch(action) {
		case "yes":
			// The defaults go to player index 0, using gamepad 1.
			Controls.SetDefaultGamePadControls(0,1);
			GameHandler.Instance.StartHub(GameHandler.Instance.GetGameProgress());
			break;
		case "no":
			GameHandler.Instance.StartHub(GameHandler.Instance.GetGameProgress());
			break;
		}
	}
}
