/*
 * Entry menu that opens the adventure, fight or options submenus, or opens a web page while
 * staying on this menu.
 */
using UnityEngine;

public class MainMenuScript : GUILayoutMenuScript {

	void Start(){

		showLogo=true;

		menuEntries = new string[] {
			"adventure",
			"fight",
			"options",
			"full version",
			"steam greenlight"
		};
	}

	protected override void DoAction(string action) {

		base.DoAction(action);

		switch(action) {

		case "adventure":
			// NewGameSureMenuScript stores -2 after deleting all progress, so this value leads to
			// a fresh start instead of the continue menu.
			if(GameHandler.Instance.GetGameProgress()==-2) {
				StartMenu(Menus.ADVENTUREPLAYERAMOUNT);
			}
			else {
				StartMenu(Menus.ADVENTURECONTINUE);
			}
			break;
		case "fight":
			StartMenu(Menus.FIGHTMODE);
			break;
		case "options":
			StartMenu(Menus.OPTIONSMODE);
			break;
		case "full version":
			Application.OpenURL("http://www.fullversion.example");
			// Clearing actionDecided keeps this menu usable after the page opens.
			actionDecided=false;
			break;
		case "steam greenlight":
			Application.OpenURL("http://steamcommunity.com/sharedfiles/filedetails/?id=93137992");
			actionDecided=false;
			break;
		}
	}
}
