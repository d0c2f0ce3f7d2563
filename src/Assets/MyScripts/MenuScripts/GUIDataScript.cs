/*
 * Holds the shared GUI styles, the backdrop and logo textures, and one prefab per menu screen, and
 * turns a Menus value into a live menu. Menu scripts reach it through their GUIData field when
 * drawing. They call GetNewMenuObject whenever one screen replaces another.
 */
using UnityEngine;

public class GUIDataScript : MonoBehaviour {

	public GUIStyle buttonStyle;
	public GUIStyle fakeButtonStyle;
	public GUIStyle sliderStyle;
	public GUIStyle thumbStyle;
	public GUIStyle smallLabelStyle;
    public GUIStyle smallButtonStyle;
	public GUIStyle announcementStyle;
    
	public GameObject mainMenu;
	public GameObject adventureContinueMenu;
	public GameObject newGameSureMenu;
	public GameObject adventurePlayerAmountMenu;
	public GameObject fightModeMenu;
	public GameObject fightPlayerAmountMenu;
	public GameObject optionsModeMenu;
	public GameObject inputConfigMenu;
	public GameObject GraphicsConfigMenu;
	public GameObject AudioConfigMenu;
	public GameObject InGamePauseMenu;
	public GameObject GameOverMenu;
	public GameObject useGamePadMenu;
	public GameObject versusOptionsMenu;

	public Texture2D backdropTex;
	public Texture2D logoTex;
    
	/// <summary>
	/// Maps each Menus value to its prefab field, instantiates a copy and tags the copy's
	/// GUILayoutMenuScript with the requested type, so the new menu knows which screen it is. Every
	/// assigned prefab needs a GUILayoutMenuScript, or a subclass of it, on its root object for
	/// GetComponent to find.
	/// </summary>
	public GUILayoutMenuScript GetNewMenuObject(Menus menu) {
		GameObject newMenu = null;

		switch (menu) {
		case Menus.MAIN:
			newMenu = mainMenu;
			break;
		case Menus.ADVENTURECONTINUE:
			newMenu = adventureContinueMenu;
			break;
		case Menus.NEWGAMESURE:
			newMenu = newGameSureMenu;
			break;
		case Menus.ADVENTUREPLAYERAMOUNT:
			newMenu = adventurePlayerAmountMenu;
			break;
		case Menus.FIGHTMODE:
			newMenu = fightModeMenu;
			break;
		case Menus.FIGHTPLAYERAMOUNT:
			newMenu = fightPlayerAmountMenu;
			break;
		case Menus.OPTIONSMODE:
			newMenu = optionsModeMenu;
			break;
		case Menus.INPUTCONFIG:
			newMenu = inputConfigMenu;
			break;
		case Menus.GRAPHICSCONFIG:
			newMenu = GraphicsConfigMenu;
			break;
		case Menus.AUDIOCONFIG:
			newMenu = AudioConfigMenu;
			break;
		case Menus.INGAMEPAUSE:
			newMenu = InGamePauseMenu;
			break;
		case Menus.GAMEOVER:
			newMenu = GameOverMenu;
			break;
		case Menus.USEGAMEPADMENU:
			newMenu = useGamePadMenu;
			break;
		case Menus.VERSUSOPTIONS:
			newMenu = versusOptionsMenu;
			break;
		}

		GUILayoutMenuScript menuScript = ((GameObject)Instantiate(newMenu)).GetComponent<GUILayoutMenuScript>();
		menuScript.menuType = menu;
		return menuScript;
	}
}
