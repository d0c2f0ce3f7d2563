/*
 * Asks for confirmation before wiping saved progress. Yes deletes it, sets game progress to -2 and
 * opens player-amount selection; any other action returns to the continue menu.
 */
using UnityEngine;

public class NewGameSureMenuScript : GUILayoutMenuScript {

	// Use this for initialization
	void Start () {

		spaceLastEntry=false;
		largestButtonSize = 800;

		labelEntries = new string[] {
			"this will delete all your progress!",
			"are you mega sure?",
		};

		menuEntries = new string[] {
			"no",
			"yes"
		};
	}

	protected override void DoAction(string action) {

		base.DoAction(action);

		if(action=="yes") {
			SaveScript.DeleteAllProgress();
			GameHandler.Instance.SetGameProgress(-2);
			StartMenu(Menus.ADVENTUREPLAYERAMOUNT);
		}
		else {
			StartMenu(Menus.ADVENTURECONTINUE);
		}
	}
}
