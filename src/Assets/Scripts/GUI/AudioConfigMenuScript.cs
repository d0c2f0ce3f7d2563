/*
 * Audio settings screen with a sound slider, a music slider, a reset button and an ok button. Each
 * slider reads its volume from GameHandler, nudges it by the held left or right input when that
 * slider is selected, lets the mouse drag it, and writes the result straight back, so changes
 * apply while the menu is open. Hovering a slider selects it. Reset restores fixed default
 * volumes; ok goes back to the options menu.
 */
using UnityEngine;

public class AudioConfigMenuScript : GUILayoutMenuScript
{
	public GUIStyle sliderLabelStyle;
	
	void Start()
	{
		largestButtonSize = 550;
		
		menuEntries = new string[] { "sound volume", "music volume", "reset", "ok" };
	}
	
	void OnGUI()
	{
		BeginGUI();
		
		GUILayout.BeginVertical(); //Vertical
		
		GUILayout.Label( "audio settings", GUIData.smallLabelStyle );
		GUILayout.Space( 30 );
	
		GUILayout.BeginHorizontal();
		// The sliders are drawn before the buttons, and each slider advances currentButton, so
		// this draw order decides the index under which each entry is selected.
		GUILayout.Label( "sound", sliderLabelStyle ); DrawSoundSlider( menuEntries[0] );
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Label( "music", sliderLabelStyle ); DrawMusicSlider( menuEntries[1] );
		GUILayout.EndHorizontal();
		
		GUILayout.Space( 10 );
		DrawButton( menuEntries[2], GUIData.smallButtonStyle );
		
		GUILayout.Space( 20 );
		DrawButton( menuEntries[3] );

		GUILayout.EndVertical();//Vertical

		EndGUI();
	}
	
	protected void DrawSoundSlider( string str )
	{
		//Get the movement direction by movement
		float move = GetSliderMove();
		// Only the selected slider takes keyboard or gamepad movement; without this check both
		// sliders would shift together.
		if( currentButton != selected )
			move = 0.0f;
		
		//Then clamp between 0 and 1, so that there's no negative volumes
		float volume = Mathf.Clamp( GameHandler.Instance.soundVolume + move, 0.0f, 1.0f );
		
		GUI.SetNextControlName( str );
		// The slider returns the mouse-adjusted value, which is stored back at once, so the next
		// call starts from it.
		volume = GUILayout.HorizontalSlider( volume, 0.0f, 1.0f, GUIData.sliderStyle, GUIData.thumbStyle );
		
		GameHandler.Instance.SetSoundVolume( volume );
		
		//Calc for detecting mouse
		if( Event.current.type == EventType.repaint )
		{
			// Only checked on repaint events, where GUILayoutUtility.GetLastRect holds the
			// slider's real rectangle; a mouse over the slider makes it the selected entry.
			if( GUILayoutUtility.GetLastRect().Contains( Event.current.mousePosition ) )
			{
				SetSelection( currentButton );
				mouseOverEntry = true;
			}
		}
		
		// Advances the running index so the next drawn entry gets the following number.
		currentButton ++;
	}
	
	protected void DrawMusicSlider( string str )
	{
		//Get the movement direction by movement
		float move = GetSliderMove();
		if( currentButton != selected )
			move = 0.0f;
		
		//Then clamp between 0 and 1, so that there's no negative volumes
		float volume = Mathf.Clamp( GameHandler.Instance.musicVolume + move, 0.0f, 1.0f );
		
		GUI.SetNextControlName( str );
		volume = GUILayout.HorizontalSlider( volume, 0.0f, 1.0f, GUIData.sliderStyle, GUIData.thumbStyle );
		
		GameHandler.Instance.SetMusicVolume( volume );
		
		//Calc for detecting mouse
		if( GUILayoutUtility.GetLastRect().Contains( Event.current.mousePosition ) && Event.current.type == EventType.repaint )
		{
			SetSelection( currentButton );
			mouseOverEntry = true;
		}
		
		currentButton ++;
	}
	
	private float GetSliderMove()
	{
		float move = 0.0f;
		
		// Polls controller slots 0 to 3 and returns on the first left or right press. The arrow
		// keys are tested in every pass, so a held arrow key returns in the first pass, and right
		// is checked before left.
		for( int i = 0; i < 4; i ++ )
		{
			if( Controls.GetButton( i, Button.right ) || Input.GetKey( KeyCode.RightArrow ) )
			{
				// The step is per call: holding right from 0.5 gives 0.506 after one call, and the
				// clamp in the slider methods stops it at 1.0.
				move += 0.006f;
				return move;
			}
			else if( Controls.GetButton( i, Button.left ) || Input.GetKey( KeyCode.LeftArrow ) )
			{
				move -= 0.006f;
				return move;
			}
		}
		
		return move;
	}

	/// <summary>
	/// Unlike the other menus, this handler does not call the base one and plays the click itself.
	/// </summary>
	protected override void DoAction( string action )
	{
		//Prevent double selected entries
		if( actionDecided )
			return;
		
		switch( action )
		{
			case "reset":
				// Reset leaves actionDecided false, so the menu stays open and can still be
				// changed.
				GameHandler.Instance.SetMusicVolume( 0.50f );
				GameHandler.Instance.SetSoundVolume( 1.0f );
				break;
			
			case "ok":
				//Prevent double action
				actionDecided = true;
				//Only need to change min-max, so go back to options menu
				StartMenu( Menus.OPTIONSMODE );
				break;
		}
		
		// The click plays for every action that gets past the actionDecided check, even names that
		// match no case.
		GameHandler.Instance.PlayClip( Clip.MENUCLICK );
	}
}
