/*
 * Pause menu shown during play, with continue, options and quit entries. It marks itself
 * inGamePause so that later menus opened through StartMenu inherit that flag.
 */
using UnityEngine;

public class InGamePauseMenuScript : GUILayoutMenuScript {

	// Use this for initialization
	void Start () {
		inGamePause = true;
		labelEntries = new string[]{"pause"};
		menuEntries = new string[]{"continue", "options", "quit"};
	}

	void Update() {
        for (int i = 0; i < 4; i++) {
            // Pause or Escape resumes; this is checked before the actionDecided guard, but
            // DoAction itself ignores it once a choice is made.
            if (Controls.GetNewButton(i, Button.pause) || Input.GetKeyDown(KeyCode.Escape)) {
                DoAction("continue");
                return;
            }
        }
		
        if (actionDecided)
            return;

        if (!mouseOverEntry) {
            for (int i = 0; i < 4; i++) {
                if (MoveWithControls(i))
                    break;
            }
        }
        CheckConfirm();
	}

	protected override void DoAction (string action) {
		if (actionDecided)
			return;
		base.DoAction (action);
		switch (action) {
		case "continue":
			GameHandler.Instance.GetComponent<PauseScript>().EndPause();
			// Ending the pause and destroying this object returns straight to play without opening
			// another menu.
			Destroy(gameObject);
			break;
		case "options":
			StartMenu(Menus.OPTIONSMODE);
			break;
		case "quit":
			//make sure game isn't paused anymore
			GameHandler.Instance.GetComponent<PauseScript>().EndPause();
			GameHandler.Instance.SetGameState(GameState.MENU);
			GameHandler.Instance.StartLoadScene("StartScreen", GameState.MENU, 0f);
			GameHandler.Instance.RemovePlayerBits();
			break;
		}
	}
}
