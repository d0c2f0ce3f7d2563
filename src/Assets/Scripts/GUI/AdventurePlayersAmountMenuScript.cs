/*
 * Lets the player pick one to four players for adventure mode and then starts the hub at the saved
 * game progress. With one player at progress -2, when gamepads are connected but player 0 is not
 * on axis movement, it shows the gamepad prompt instead of starting.
 */
using UnityEngine;

public class AdventurePlayersAmountMenuScript : GUILayoutMenuScript
{
	void Start()
	{
		labelEntries = new string[] { "select players" };
		menuEntries = new string[] { "1 player", "2 players", "3 players", "4 players", "back" };
	}
	
	protected override void DoAction( string action )
	{
		// Once actionDecided is set, the whole handler is skipped, including the base handler, so
		// a second pick does nothing.
		if( actionDecided )
			return;
		base.DoAction( action );

		GameHandler gameHandler = GameHandler.Instance;

		switch( action )
		{
			case "1 player":
				gameHandler.SetPlayersToSpawn( 1 );
				// Only the one-player path can divert: progress -2, at least one joystick name
				// reported and player 0 not on axis movement sends the player to the gamepad menu
				// first. In every other case the hub starts right away.
				if( gameHandler.GetGameProgress() == -2 && Input.GetJoystickNames().Length > 0 && ! Controls.MovementIsAxisControlled( 0 ) )
					StartMenu( Menus.USEGAMEPADMENU );
				else
				{
					//If a keyboard is selected but there are no gamepads
					if( Input.GetJoystickNames().Length == 0 && Controls.MovementIsAxisControlled( 0 ) )
						Controls.SetDefaultArrowsKeyBoardControls( 0 );
					
					gameHandler.StartHub( gameHandler.GetGameProgress() );
				}
				break;
			case "2 players":
				gameHandler.SetPlayersToSpawn( 2 );
				gameHandler.StartHub( gameHandler.GetGameProgress() );
				break;
			case "3 players":
				gameHandler.SetPlayersToSpawn( 3 );
				gameHandler.StartHub( gameHandler.GetGameProgress() );
				break;
			case "4 players":
				gameHandler.SetPlayersToSpawn( 4 );
				gameHandler.StartHub( gameHandler.GetGameProgress() );
				break;
			case "back":
				StartMenu( Menus.MAIN );
				break;
		}
	}
}
