/*
 * Keeps every binding in one static table shared by all Controls components, and answers held,
 * newly pressed and movement queries against Unity's input. Key names are parsed
 * case-insensitively to KeyCode. Gamepad strings name either a joystick button or a stick half,
 * LSX or LSY with a sign. Awake fills the table once, from saved input or, failing that, from
 * arrow keys, WASD and pads 3 and 4. LateUpdate then records which stick bindings are past 0.5, so
 * that GetNewButton can catch the frame a stick first crosses that threshold.
 */
using System;
using UnityEngine;

//the input mapping: four players, each button bound to a key name or a gamepad string (starting with 'X')
public class Controls : MonoBehaviour {

	[HideInInspector]
	public bool init;

	/// <summary>
	/// Indexed [player, (int)Button] and starts all empty; GetKeyCode and GetStick both reject
	/// empty strings, so an unbound button reads as neither pressed nor pushed.
	/// </summary>
	static string[,] buttons = EmptyButtons();
	/// <summary>
	/// Holds the previous frame's past-0.5 state of each stick binding; LateUpdate refreshes it
	/// after all Updates have read it.
	/// </summary>
	static bool[,] stickHeld = new bool[4, 12];

	/// <summary>
	/// The defaults are indexed by Button value, with slot 0 left blank for Button.none.
	/// </summary>
	static readonly string[] arrowKeys = new string[] {"", "rightarrow", "leftarrow", "uparrow", "downarrow", "x", "c", "z", "v", "b", "i", "p"};
	static readonly string[] wasdKeys = new string[] {"", "d", "a", "w", "s", "f", "g", "space", "q", "r", "tab", "t"};
	static readonly string[] gamePadControls = new string[] {"", "LSX+", "LSX-", "LSY+", "LSY-", "B0+", "B1+", "B2+", "B3+", "B4+", "B5+", "B6+"};

	void Awake() {
		if (init)
			return;
		init = true;

		// Saved bindings replace the defaults wholesale; the default loop runs only when nothing
		// is saved.
		if (SaveScript.HasSavedInput()) {
			SaveScript.LoadInput();
		}
		else {
			for (int j = 1; j < 12; j++) {
				SetDefaultButtonString(0, (Button)j, arrowKeys[j]);
				SetDefaultButtonString(1, (Button)j, wasdKeys[j]);
				// Players 3 and 4 default to gamepads 3 and 4; for example, attack (value 5)
				// becomes X3 plus B0+, giving X3B0+.
				SetDefaultButtonString(2, (Button)j, "X3" + gamePadControls[j]);
				SetDefaultButtonString(3, (Button)j, "X4" + gamePadControls[j]);
			}
		}
	}

	static string[,] EmptyButtons() {
		string[,] b = new string[4, 12];
		for (int i = 0; i < 4; i++) {
			for (int j = 0; j < 12; j++) {
				b[i, j] = string.Empty;
			}
		}
		return b;
	}

	/// <summary>
	/// Example: X2B10+ has pad '2' and Substring(3, 2) "10", which gives Joystick2Button10. A stick
	/// string such as X3LSX+ fails the 'B' test and returns false with key None.
	/// </summary>
	static bool GetKeyCode(string s, out KeyCode key) {
		key = KeyCode.None;
		if (s == string.Empty)
			return false;
		if (s[0] == 'X') //a gamepad button: "X" + pad, "B" + button, "+"
			return s[2] == 'B' && Enum.TryParse<KeyCode>("Joystick" + s[1] + "Button" + s.Substring(3, s.Length - 4), out key);
		return Enum.TryParse<KeyCode>(s, true, out key);
	}

	//how far a gamepad's stick is pushed the way the string names ("X" + pad, "LSX" or "LSY", "+" or "-"); 0 for other strings
	static float GetStick(string s) {
		// Example: X3LSX- reads axis Joystick3X; a value of -0.8 gives 0.8, while +0.8 is clamped
		// to 0.
		if (s == string.Empty || s[0] != 'X' || s[2] != 'L')
			return 0f;
		float value = Input.GetAxis("Joystick" + s[1] + s[4]);
		return Mathf.Max(0f, s[5] == '+' ? value : -value);
	}

	void LateUpdate() {
		for (int i = 0; i < 4; i++) {
			for (int j = 0; j < 12; j++) {
				stickHeld[i, j] = GetStick(buttons[i, j]) > 0.5f;
			}
		}
	}

	/// <summary>
	/// True on the first frame a stick half passes 0.5 while last frame's flag is still false, or
	/// on the frame a bound key goes down. A stick string never parses as a key, so only one branch
	/// can apply.
	/// </summary>
	public static bool GetNewButton(int player, Button b) {
		KeyCode key;
		return (GetStick(buttons[player, (int)b]) > 0.5f && !stickHeld[player, (int)b]) || (GetKeyCode(buttons[player, (int)b], out key) && Input.GetKeyDown(key));
	}

	/// <summary>
	/// A stick half past 0.5 or a key still down counts as held.
	/// </summary>
	public static bool GetButton(int player, Button b) {
		KeyCode key;
		return GetStick(buttons[player, (int)b]) > 0.5f || (GetKeyCode(buttons[player, (int)b], out key) && Input.GetKey(key));
	}

	/// <summary>
	/// Opposite directions subtract, so holding right and left keys gives x 0. The result is not
	/// normalised, so diagonal keys give (1, 1).
	/// </summary>
	public static Vector2 GetMoveAxis(int player) {
		Vector2 axis = Vector2.zero;
		axis.x += GetMove(player, Button.right);
		axis.x -= GetMove(player, Button.left);
		axis.y += GetMove(player, Button.up);
		axis.y -= GetMove(player, Button.down);
		return axis;
	}

	/// <summary>
	/// Keys give a digital 0 or 1, while stick halves give the analogue push from 0 to 1.
	/// </summary>
	static float GetMove(int player, Button b) {
		KeyCode key;
		if (GetKeyCode(buttons[player, (int)b], out key))
			return Input.GetKey(key) ? 1f : 0f;
		return GetStick(buttons[player, (int)b]);
	}

	/// <summary>
	/// Decided by the right binding alone; any gamepad string there, stick or button, counts as
	/// axis control.
	/// </summary>
	public static bool MovementIsAxisControlled(int player) {
		return buttons[player, (int)Button.right].StartsWith("X");
	}

	public static string GetButtonString(int player, Button b) {
		return buttons[player, (int)b];
	}

	/// <summary>
	/// Saves the whole table on every change, whereas SetDefaultButtonString only writes memory.
	/// </summary>
	public static void SetButtonString(int player, Button b, string s) {
		buttons[player, (int)b] = s;
		SaveScript.SaveInput(buttons);
	}

	public static void SetDefaultButtonString(int player, Button b, string s) {
		buttons[player, (int)b] = s;
	}

	public static void SetDefaultArrowsKeyBoardControls(int player) {
		SetControls(player, arrowKeys, string.Empty);
	}

	public static void SetDefaultWASDKeyBoardControls(int player) {
		SetControls(player, wasdKeys, string.Empty);
	}

	public static void SetDefaultGamePadControls(int player, int gamePad) {
		SetControls(player, gamePadControls, "X" + gamePad);
	}

	/// <summary>
	/// Rebinds buttons 1 to 11 for one player, prefixing each entry (empty for keyboard sets, X
	/// plus the pad number for gamepads), then saves once.
	/// </summary>
	static void SetControls(int player, string[] controls, string prefix) {
		for (int j = 1; j < 12; j++) {
			SetDefaultButtonString(player, (Button)j, prefix + controls[j]);
		}
		SaveScript.SaveInput(buttons);
	}

	/// <summary>
	/// Returns the first key that went down this frame, in KeyCode value order, as a binding
	/// string, or empty if none did. Joystick keys are tested first: Joystick2Button5 has character
	/// 8 '2' and Substring(15) "5", so it gives X2B5+. Other keys are lowercased, for example
	/// LeftArrow to leftarrow, matching the default names.
	/// </summary>
	public static string PressedKey {
		get {
			foreach (KeyCode key in Enum.GetValues(typeof(KeyCode))) {
				if (key >= KeyCode.Joystick1Button0 && Input.GetKeyDown(key))
					return "X" + key.ToString()[8] + "B" + key.ToString().Substring(15) + "+";
				if (key != KeyCode.None && Input.GetKeyDown(key))
					return key.ToString().ToLower();
			}
			return string.Empty;
		}
	}
}
