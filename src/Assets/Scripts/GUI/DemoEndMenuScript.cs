/*
 * End-of-demo screen under the logo: two entries open web pages in the browser, and "exit" returns
 * to the main menu.
 */
using UnityEngine;

public class DemoEndMenuScript : GUILayoutMenuScript
{	
	void Start()
	{
		largestButtonSize = 450;
		
		showLogo = true;
		
		labelEntries = new string[] { "This is the end of the demo!" };
		menuEntries = new string[] { "get full version", "vote for us", "exit" };
	}
	
	protected override void DoAction( string action )
	{
		base.DoAction( action );
		
		switch( action )
		{
			case "get full version":
				// Opening a page does not leave the menu, so actionDecided is cleared after each
				// page entry to keep the entries selectable.
				Application.OpenURL( "http://www.game-studio.example" );
				
				//Prevent weird toggle bug
				actionDecided = false;
				break;
			case "vote for us":
				Application.OpenURL( "http://steamcommunity.com/sharedfiles/filedetails/?id=0" );
				
				//Prevent weird toggle bug
				actionDecided = false;
				break;
			case "exit":
				StartMenu( Menus.MAIN );
				break;
		}
	}
}
