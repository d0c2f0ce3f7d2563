/*
 * Adventure menu shown under the logo: "continue" goes on to choosing the number of players, "new
 * game" opens a confirmation menu and "back" returns to the main menu.
 */
using UnityEngine;

public class AdventureContinueMenuScript : GUILayoutMenuScript
{
	private void Start()
	{
		showLogo = true;
		
		labelEntries = new string[] { "adventure" };
		menuEntries = new string[] { "continue", "new game", "back" };
	}
	
	protected override void DoAction( string action )
	{
		base.DoAction( action );
		
		switch( action )
		{
			case "continue":
				StartMenu( Menus.ADVENTUREPLAYERAMOUNT );
				break;
			case "new game":
				StartMenu( Menus.NEWGAMESURE );
				break;
			case "back":
				StartMenu( Menus.MAIN );
				break;
		}
	}
}
