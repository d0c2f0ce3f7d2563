/*
 * Lets the player rebind each action for one of four players, reset a player to the default arrow,
 * WASD or gamepad layouts, and pick which gamepad number the default gamepad layout uses. Choosing
 * an action entry makes DoAction store that Button in activeInputChange and set a short delay.
 * Update then waits out the delay and binds the next key reported by Controls.PressedKey, or
 * cancels on Escape. While no rebind is pending and no action is decided, Update moves the
 * selection with any of the four players' controls and checks for confirmation. OnGUI draws one
 * row per action in menuEntries order, with the gamepad number button beside the default gamepad
 * entry.
 */
using UnityEngine;

/// <summary>
/// The configuration GUI for the control scheme. Gamepad controls can be set, and buttons be seen.
/// </summary>
public class InputConfigMenuScript : GUILayoutMenuScript {

	/// <summary>
	/// Zero-based index of the player being edited, cycled 0 to 3 by the player entry and shown as
	/// forPlayer+1.
	/// </summary>
	int forPlayer;
	/// <summary>
	/// Gamepad number, 1 to 4, passed to the default gamepad layout; it is reset to forPlayer+1
	/// whenever the player changes.
	/// </summary>
	int forGamePad = 1;
	/// <summary>
	/// Real-time moment after which Update starts reading keys for a pending rebind; DoAction sets
	/// it 0.2 seconds ahead so the press that confirmed the entry is not read as the new binding.
	/// </summary>
	float checkAfterTime=0;

	/// <summary>
	/// Button.none means no rebind is pending; any other value blocks menu navigation in Update and
	/// makes that row show "...".
	/// </summary>
	Button activeInputChange = Button.none; // The button currently been evaluated.

	void Start() {

		standardButtonSpace = 8;
		largestButtonSize = 700;

		// The strings match the control names set in OnGUI and the cases in DoAction. The action
		// entries rely on the Button enum member names, because DrawInputButton names its control
		// with button.ToString().
		menuEntries = new string[] {
			"player",
			"right",
			"left",
			"up",
			"down",
			"attack",
			"specialAbility",
			"jump",
			"block",
			"thrust",
			"openInventory",
			"pause",
			"default arrow keys",
			"default wasd keys",
			"default gamepad",
			"gamepad",
			"ok"
		};
		startTextOn=0.05f;
	}
	
	void Update () {

		// Configuring new input
		if(activeInputChange!=Button.none) {

			// Escape abandons the pending rebind and leaves the old binding in place.
			if(Input.GetKeyDown(KeyCode.Escape)) {
				activeInputChange=Button.none;
				actionDecided=false;
			}
			else if(Time.realtimeSinceStartup>checkAfterTime) {

				// checkAfterTime is compared against realtimeSinceStartup, which keeps advancing
				// even when Time.timeScale is 0. An empty string means no key this frame, so the
				// rebind stays pending until one arrives.
				string newInput = Controls.PressedKey;
				if(newInput!=string.Empty) {
					Controls.SetButtonString(forPlayer,activeInputChange, newInput);
					activeInputChange=Button.none;
					actionDecided=false;
				}
			}

		}

		// Switching menu selection with control Input
		else if(!actionDecided) {

			// Keyboard and gamepad navigation is skipped while the mouse hovers an entry.
			// Otherwise players 0 to 3 are polled in order, and the first one that moves the
			// selection ends the loop, so the selection moves at most once per frame.
			if(!mouseOverEntry) {
				for(int i=0; i<4; i++) {
					if(MoveWithControls (i)) {
						break;
					}
				}
			}
			CheckConfirm();

		}
	}

	/// <summary>
	/// Handles the bottom rows, where default gamepad (index 14) and gamepad (15) share one line.
	/// From 14, down jumps 2 to ok (16) and right goes to 15. From 15, up jumps 2 to default wasd
	/// keys (13) and left returns to 14. From ok, up jumps 2 back to 14. It returns false when none
	/// of those presses happened, so Update tries the next player; every other entry uses the base
	/// behavior.
	/// </summary>
	public override bool MoveWithControls(int pl) {

		if(menuEntries[selected]=="default gamepad") {
			if(Controls.GetNewButton(pl,Button.up) ||Input.GetKeyDown(KeyCode.UpArrow)) 
				return MoveSelection(-1);
			else if(Controls.GetNewButton(pl,Button.down) ||Input.GetKeyDown(KeyCode.DownArrow)) 
				return MoveSelection(2);
			else if(Controls.GetNewButton(pl,Button.right) ||Input.GetKeyDown(KeyCode.RightArrow)) 
				return MoveSelection(1);
		}
		else if(menuEntries[selected]=="gamepad") {
			if(Controls.GetNewButton(pl,Button.up) ||Input.GetKeyDown(KeyCode.UpArrow)) 
				return MoveSelection( -2);
			else if(Controls.GetNewButton(pl,Button.down) ||Input.GetKeyDown(KeyCode.DownArrow)) 
				return MoveSelection(1);
			else if(Controls.GetNewButton(pl,Button.left) ||Input.GetKeyDown(KeyCode.LeftArrow))
				return MoveSelection(-1);
		}
		else if(menuEntries[selected]=="ok") {
			if(Controls.GetNewButton(pl,Button.down) ||Input.GetKeyDown(KeyCode.DownArrow)) 
				return MoveSelection(1);
			else if(Controls.GetNewButton(pl,Button.up) ||Input.GetKeyDown(KeyCode.UpArrow)) 
				return MoveSelection(-2);
		}
		else {
			return base.MoveWithControls (pl);
		}
		return false;
	}

	void OnGUI () {

		BeginGUI();

		GUILayout.BeginVertical();
		GUILayout.Label ("input settings", GUIData.smallLabelStyle);
		GUILayout.Space(10);

		// The player button, the action rows, the default buttons and the gamepad button are laid
		// out in the same order as menuEntries.
		DrawPlayerButton();
		GUILayout.BeginHorizontal ();
		GUILayout.Label("right", GUIData.smallLabelStyle);
		GUILayout.FlexibleSpace();
		DrawInputButton(Button.right);
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal ();
		GUILayout.Label("left", GUIData.smallLabelStyle);
		GUILayout.FlexibleSpace();
		DrawInputButton(Button.left);
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal ();
		GUILayout.Label("up", GUIData.smallLabelStyle);
		GUILayout.FlexibleSpace();
		DrawInputButton(Button.up);
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal ();
		GUILayout.Label("down", GUIData.smallLabelStyle);
		GUILayout.FlexibleSpace();
		DrawInputButton(Button.down);
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal ();
		GUILayout.Label("attack", GUIData.smallLabelStyle);
		GUILayout.FlexibleSpace();
		DrawInputButton(Button.attack);
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal ();
		GUILayout.Label("special ability", GUIData.smallLabelStyle);
		GUILayout.FlexibleSpace();
		DrawInputButton(Button.specialAbility);
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal ();
		GUILayout.Label("jump", GUIData.smallLabelStyle);
		GUILayout.FlexibleSpace();
		DrawInputButton(Button.jump);
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal ();
		GUILayout.Label("block", GUIData.smallLabelStyle);
		GUILayout.FlexibleSpace();
		DrawInputButton(Button.block);
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal ();
		GUILayout.Label("thrust", GUIData.smallLabelStyle);
		GUILayout.FlexibleSpace();
		DrawInputButton(Button.thrust);
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal ();
		GUILayout.Label("open inventory", GUIData.smallLabelStyle);
		GUILayout.FlexibleSpace();
		DrawInputButton(Button.openInventory);
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal ();
		GUILayout.Label("pause", GUIData.smallLabelStyle);
		GUILayout.FlexibleSpace();
		DrawInputButton(Button.pause);
		GUILayout.EndHorizontal();

		GUILayout.Space(20);
		DrawButton("default arrow keys",GUIData.smallButtonStyle);
		DrawButton("default wasd keys",GUIData.smallButtonStyle);
		GUILayout.BeginHorizontal();
		DrawButton("default gamepad",GUIData.smallButtonStyle);
		DrawGamePadButton();
		GUILayout.EndHorizontal();

		GUILayout.EndVertical();

		GUILayout.Space(20);

		DrawButton("ok");



		EndGUI();
	}

	// Player
	private bool DrawPlayerButton() {

		GUI.SetNextControlName("player");
		
		// forPlayer is zero-based, so index 0 is shown as "player 1".
		string s = "player "+(forPlayer+1);
		bool b = false;
		// While an action is decided, only the selected entry stays a clickable button; the others
		// become labels in the same style, so the layout keeps its size.
		if(!actionDecided || currentButton==selected) {
			b = GUILayout.Button(s ,GUIData.buttonStyle );
		}
		else {
			GUILayout.Label (s, GUIData.buttonStyle);
		}
		
		return ButtonCheck(b);
	}

	// Gamepad
	private bool DrawGamePadButton() {
		
		GUI.SetNextControlName("gamepad");
		
		string s = forGamePad.ToString ();
		bool b = false;
		if(!actionDecided || currentButton==selected) {
			b = GUILayout.Button(s, GUIData.smallButtonStyle, GUILayout.Width (64 ));
		}
		else {
			GUILayout.Label (s, GUIData.smallButtonStyle, GUILayout.Width (64));
		}
		
		return ButtonCheck(b);
	}

	// InputButton
	private bool DrawInputButton(Button button) {
		
		string s = Controls.GetButtonString(forPlayer,button);

		// Write Gamepad controls nicely
		if(s[0]=='X') {
			s = s.Substring (2);
			s = s.Insert(s.Length-1," ");
			if(s.StartsWith("LS") || s.StartsWith("RS")) {
				s = s.Insert (2," ");
			}
		}

		// The row being rebound shows "..." instead of its current binding.
		if(button==activeInputChange) {
			s="...";
		}

		
		GUI.SetNextControlName(button.ToString());

		bool b = false;
		if(!actionDecided || currentButton==selected) {
			b = GUILayout.Button(s ,GUIData.smallButtonStyle,GUILayout.MinWidth (64 ));
		}
		else {
			GUILayout.Label (s, GUIData.smallButtonStyle,GUILayout.MinWidth (64));
		}
		
		return ButtonCheck(b);
	}

	protected override void DoAction(string action) {

		// This is set before base.DoAction, so every confirmed entry, not only the action rows,
		// pushes the key-reading start 0.2 seconds ahead.
		checkAfterTime=Time.realtimeSinceStartup+0.2f;
		base.DoAction (action);

		switch(action) {

		case "player":
			// Clearing actionDecided keeps the menu live, so the entry can be pressed again at
			// once. Index 3 wraps to 0, and the gamepad follows the player, so player index 2 gets
			// gamepad 3.
			actionDecided=false;
			forPlayer++;
			if(forPlayer>3) forPlayer=0;
			forGamePad=forPlayer+1;
			break;

		case "default arrow keys":
			actionDecided=false;
			Controls.SetDefaultArrowsKeyBoardControls(forPlayer);
			break;
		case "default wasd keys":
			actionDecided=false;
			Controls.SetDefaultWASDKeyBoardControls(forPlayer);
			break;
		case "gamepad":
			actionDecided=false;
			// Cycles 1 to 4, wrapping 4 back to 1.
			forGamePad++;
			if(forGamePad>4) forGamePad=1;
			break;

		case "default gamepad":
			actionDecided=false;
			Controls.SetDefaultGamePadControls(forPlayer,forGamePad);
			break;
		case "ok":
			StartMenu(Menus.OPTIONSMODE);
			break;


		// The action cases only record which Button to rebind and do not clear actionDecided;
		// Update clears it after a key is bound or Escape is pressed.
		case "right":
			activeInputChange=Button.right;
			break;
		case "left":
			activeInputChange=Button.left;
			break;
		case "up":
			activeInputChange=Button.up;
			break;
		case "down":
			activeInputChange=Button.down;
			break;
		case "attack":
			activeInputChange=Button.attack;
			break;
		case "specialAbility":
			activeInputChange=Button.specialAbility;
			break;
		case "jump":
			activeInputChange=Button.jump;
			break;
		case "block":
			activeInputChange=Button.block;
			break;
		case "thrust":
			activeInputChange=Button.thrust;
			break;
		case "openInventory":
			activeInputChange=Button.openInventory;
			break;
		case "pause":
			activeInputChange=Button.pause;
			break;
		}
	}
}
