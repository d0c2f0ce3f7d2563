/*
 * Options menu that routes to the input, graphics and audio settings.
 */
using UnityEngine;

public class OptionsModeMenuScript : GUILayoutMenuScript {

	// Use this for initialization
	void Start () {

		labelEntries = new string[] {
			"options",
		};

		menuEntries = new string[] {
			"input",
			"graphics",
			"audio",
			"back"
		};
	}

	protected override void DoAction(string action) {

		base.DoAction(action);

		switch(action) {

		case "input":
			StartMenu ( Menus.INPUTCONFIG );
			break;
		case "graphics":
			StartMenu (Menus.GRAPHICSCONFIG);
			break;
		case "audio":
			StartMenu (Menus.AUDIOCONFIG);
			break;
		case "back":
			// When opened from a paused game, back returns to the in-game pause menu; otherwise it
			// returns to the main menu.
			if(inGamePause) 
				StartMenu (Menus.INGAMEPAUSE);
			else 
				StartMenu (Menus.MAIN);
			break;
		}
	}
}
