/*
 * After a fight, offers a rematch through level select, a return to the battle lobby, or quitting
 * to the start screen.
 */
using UnityEngine;

public class RematchMenuScript : GUILayoutMenuScript {

	void Start(){
		
		menuEntries = new string[] {
			"rematch",
			"to lobby",
			"quit"
		};
	}

	protected override void DoAction(string action) {

		// Once an action is decided, further calls are ignored, so a repeated confirm cannot start
		// a second scene load.
		if(actionDecided)
			return;
		base.DoAction(action);
		switch(action) {
			
		case "rematch":
			GameHandler.Instance.SetGameState(GameState.MENU);
			GameHandler.Instance.StartLoadScene("LevelSelect",GameState.MENU,0f);
			GameHandler.Instance.RemovePlayerBits();
			break;
		case "to lobby":
			GameHandler.Instance.StartLoadScene("BattleLobby",GameState.BATTLE_LOBBY,0.1f);
			break;
		case "quit":
			GameHandler.Instance.SetGameState(GameState.MENU);
			GameHandler.Instance.StartLoadScene("StartScreen",GameState.MENU,0f);
			GameHandler.Instance.RemovePlayerBits();
			break;
		}
	}
}
