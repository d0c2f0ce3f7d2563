/*
 * Fight-mode menu under the logo. Its own OnGUI draws the label entries, then "tournament" as a
 * plain label in button style, then the menu buttons with an optional gap before the last one.
 * "versus" goes on to choosing the number of players, and "back" returns to the main menu.
 */
using UnityEngine;

public class FightModeMenuScript : GUILayoutMenuScript
{
	public GameObject mainMenu;
	
	void Start()
	{		
		showLogo = true;
		
		labelEntries = new string[] { "select mode" };
		menuEntries = new string[] { "versus", "back" };
	}
	
	void OnGUI()
	{
		BeginGUI();
		
		GUILayout.BeginVertical(); //Vertical
		
		//Display labels
		for( int i = 0; i < labelEntries.Length; i ++ )
		{
			GUILayout.Label( labelEntries[i], GUIData.smallLabelStyle );
			GUILayout.Space( 10 );
		}
		
		// Drawn as a label, not through DrawButton, so it looks like an entry but can never be
		// selected or reach DoAction.
		GUILayout.Label( "tournament", GUIData.fakeButtonStyle );
		
		//See how many buttons to display
		for( int i = 0; i < menuEntries.Length; i ++ )
		{
			//Space before the last entry
			if( i == menuEntries.Length - 1 && spaceLastEntry )
				GUILayout.Space( 20 );
			
			DrawButton( menuEntries[i] );
		}
		
		GUILayout.EndVertical(); //Vertical

		EndGUI();
	}
	
	protected override void DoAction( string action )
	{
		base.DoAction( action );
		
		switch( action )
		{
			case "versus":
				StartMenu( Menus.FIGHTPLAYERAMOUNT );
				break;
			case "back":
				StartMenu( Menus.MAIN );
				break;
		}
	}
}
