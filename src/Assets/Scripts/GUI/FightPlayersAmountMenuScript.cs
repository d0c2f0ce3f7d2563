/*
 * Lets the player pick two to four fighters, then loads the battle lobby scene, or opens the
 * versus options, or goes back to the fight-mode menu.
 */
using UnityEngine;

public class FightPlayersAmountMenuScript : GUILayoutMenuScript
{
	void Start()
	{
		startTextOn = 0.3f;
		
		labelEntries = new string[] { "select players" };
		menuEntries = new string[] { "2 players", "3 players", "4 players", "options", "back" };
	}
	
	protected override void DoAction( string action )
	{
		// Once actionDecided is set, the whole handler is skipped, including the base handler.
		if( actionDecided )
			return;
		base.DoAction( action );

		GameHandler gameHandler = GameHandler.Instance;
		
		switch( action )
		{
			case "2 players":
				gameHandler.SetPlayersToSpawn( 2 );
				// Every player count loads the same lobby scene with the same state and 0.1
				// argument; only the count passed to SetPlayersToSpawn differs.
				gameHandler.StartLoadScene( "BattleLobby", GameState.BATTLE_LOBBY, 0.1f );
				break;
			case "3 players":
				gameHandler.SetPlayersToSpawn( 3 );
				gameHandler.StartLoadScene( "BattleLobby", GameState.BATTLE_LOBBY, 0.1f );
				break;
			case "4 players":
				gameHandler.SetPlayersToSpawn( 4 );
				gameHandler.StartLoadScene( "BattleLobby", GameState.BATTLE_LOBBY, 0.1f );
				break;
			case "options":
				StartMenu( Menus.VERSUSOPTIONS );
				break;
			case "back":
				StartMenu( Menus.FIGHTMODE );
				break;
		}
	}
}
