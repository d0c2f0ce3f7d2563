/*
 * Game-over screen that shows an announcement above two choices: restart from the current game
 * progress, or return to the start screen.
 */
using UnityEngine;

public class GameOverMenuScript : GUILayoutMenuScript {

	// Use this for initialization
	void Start () {
        largestButtonSize = 550;
		menuEntries = new string[]{"play again!","quit"};
		startTextOn = 0.38f;
	}

	void OnGUI () {
        BeginGUI();
		
		GUILayout.BeginVertical ();

		GUILayout.Label("you were deleted!", GUIData.announcementStyle);
		GUILayout.Space(35);
		
		for (int i = 0; i < menuEntries.Length; i++) {
			DrawButton(menuEntries[i]);
		}
		GUILayout.EndVertical();

        EndGUI();
	}

	protected override void DoAction(string action) {
		// Guarded here before calling the base, so the switch runs only once per screen even
		// though the base guard only stops its own work.
		if (actionDecided)
			return;
		base.DoAction (action);
		switch (action) {
		case "play again!":
			//start match
			GameHandler.Instance.StartHub(GameHandler.Instance.GetGameProgress());
			break;
		case "quit":
			GameHandler.Instance.SetGameState(GameState.MENU);
			GameHandler.Instance.StartLoadScene("startScreen", GameState.MENU, 0f);
			GameHandler.Instance.RemovePlayerBits();
			break;
		}
	}
}
