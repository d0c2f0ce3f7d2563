/*
 * Options screen for anti-aliasing, resolution, fullscreen and vsync, laid out as label rows with
 * small buttons whose text shows the current setting. Each press is routed through DoAction to a
 * GameHandler setter and then clears actionDecided, so the screen stays usable. Only ok leaves,
 * going back to the options menu. Resolution is a two-step choice: res cycles a browsed index and
 * set applies it.
 */
using UnityEngine;

public class GraphicsConfigMenuScript : GUILayoutMenuScript {

	/// <summary>
	/// Index into Screen.resolutions being browsed; it is not the active resolution until set is
	/// pressed.
	/// </summary>
	private int resSelected;

	private int smallOptionWidth = 100;

	// Use this for initialization
	void Start () {
        // Removes the gap ButtonCheck adds after every button, since several buttons here sit in
        // horizontal rows.
        standardButtonSpace = 0;
        largestButtonSize = 650;
		resSelected = GetCurrentRes();
		labelEntries = new string[]{"anti-alias", "resolution", "fullscreen", "vsync"};
		menuEntries = new string[]{"aa", "res", "setRes", "fullscr", "vsync", "ok"};
	}

	void OnGUI () {
        BeginGUI();

        // Drawing order aa, res, setRes, fullscr, vsync, ok matches menuEntries indices 0 to 5,
        // which ButtonCheck's counter relies on.
        GUILayout.BeginVertical();
		GUILayout.Label("graphics settings", GUIData.smallLabelStyle);
		GUILayout.Space(10);
        GUILayout.BeginHorizontal();
		GUILayout.Label(labelEntries[0], GUIData.smallLabelStyle);
        GUILayout.FlexibleSpace();
        DrawAAButton();
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
		GUILayout.Label(labelEntries[1], GUIData.smallLabelStyle);
        GUILayout.FlexibleSpace();
		DrawResButton();
        GUILayout.FlexibleSpace();
        DrawResSetButton();
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
		GUILayout.Label(labelEntries[2], GUIData.smallLabelStyle);
        GUILayout.FlexibleSpace();
		DrawFullScrButton();
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
		GUILayout.Label(labelEntries[3], GUIData.smallLabelStyle);
        GUILayout.FlexibleSpace();
        DrawVSyncButton();
        GUILayout.EndHorizontal();
		GUILayout.Space(20);
		DrawButton(menuEntries[5]);
		GUILayout.EndVertical();
        
		EndGUI();
	}

	/// <summary>
	/// Up and down follow the on-screen rows, where res and setRes share one row: from res (1),
	/// down +2 reaches fullscr (3), and from setRes (2), up -2 reaches aa (0). Left and right step
	/// between that pair. From aa (0), down +2 lands on setRes and up wraps to ok. Other entries
	/// use plain one-step moves.
	/// </summary>
	public override bool MoveWithControls (int pl) {
		if (menuEntries[selected] == "res") {
            if (Controls.GetNewButton(pl, Button.up) || Input.GetKeyDown(KeyCode.UpArrow))
                return MoveSelection(-1);
            if (Controls.GetNewButton(pl, Button.down) || Input.GetKeyDown(KeyCode.DownArrow))
                return MoveSelection(2);
            if (Controls.GetNewButton(pl, Button.right) || Input.GetKeyDown(KeyCode.RightArrow))
                return MoveSelection(1);
        }
        else if (menuEntries[selected] == "setRes") {
            if (Controls.GetNewButton(pl, Button.up) || Input.GetKeyDown(KeyCode.UpArrow))
                return MoveSelection(-2);
            if (Controls.GetNewButton(pl, Button.down) || Input.GetKeyDown(KeyCode.DownArrow))
                return MoveSelection(1);
            if (Controls.GetNewButton(pl, Button.left) || Input.GetKeyDown(KeyCode.LeftArrow))
                return MoveSelection(-1);
        }
		else if (menuEntries[selected] == "aa") {
			if (Controls.GetNewButton(pl, Button.down) || Input.GetKeyDown(KeyCode.DownArrow))
				return MoveSelection(2);
			if (Controls.GetNewButton(pl, Button.up) || Input.GetKeyDown(KeyCode.UpArrow))
				return MoveSelection(-1);
        }
        else {
            return base.MoveWithControls(pl);
        }
        // Reached only when the current entry is aa, res or setRes and none of its directions was
        // pressed.
        return false;
	}
		
	private bool DrawAAButton () {
		GUI.SetNextControlName("aa");
		bool pressed = false;
		string text = QualitySettings.antiAliasing.ToString();
		if (text == "0")
			text = "off";
		if (!actionDecided || currentButton == selected) {
			pressed = GUILayout.Button(text, GUIData.smallButtonStyle, 
				GUILayout.Width(smallOptionWidth));}
		else {
			GUILayout.Label(text, GUIData.smallButtonStyle,
				GUILayout.Width(smallOptionWidth));}
		
		return ButtonCheck(pressed);
	}

	private bool DrawResButton () {
		GUI.SetNextControlName("res");
		bool pressed = false;
		string text = ResString(Screen.resolutions[resSelected]);
		if (!actionDecided || currentButton == selected) {
			pressed = GUILayout.Button(text, GUIData.smallButtonStyle);}
		else {
			GUILayout.Label(text, GUIData.smallButtonStyle);}
		
		return ButtonCheck(pressed);
	}
	
	private bool DrawResSetButton () {
		GUI.SetNextControlName("setRes");
		bool pressed = false;
		if (!actionDecided || currentButton == selected) {
			pressed = GUILayout.Button("set", GUIData.smallButtonStyle, 
				GUILayout.Width(smallOptionWidth));}
		else {
			GUILayout.Label("set", GUIData.smallButtonStyle,
				GUILayout.Width(smallOptionWidth));}
		
		return ButtonCheck(pressed);
	}
	
	private string ResString (Resolution r) {
		return r.width.ToString() + "x" + r.height.ToString();
	}

	private bool DrawFullScrButton () {
		GUI.SetNextControlName("fullscr");
		bool pressed = false;
		string text = (Screen.fullScreen) ? "on" : "off";
		if (!actionDecided || currentButton == selected) {
			pressed = GUILayout.Button(text, GUIData.smallButtonStyle,
				GUILayout.Width(smallOptionWidth));}
		else {
			GUILayout.Label(text, GUIData.smallButtonStyle,
				GUILayout.Width(smallOptionWidth));}
		
		return ButtonCheck(pressed);
	}

	private bool DrawVSyncButton () {
		GUI.SetNextControlName("vsync");
		bool pressed = false;
		string text = (QualitySettings.vSyncCount > 0) ? "on" : "off";
		if (!actionDecided || currentButton == selected) {
			pressed = GUILayout.Button(text, GUIData.smallButtonStyle,
				GUILayout.Width(smallOptionWidth));}
		else {
			GUILayout.Label(text, GUIData.smallButtonStyle,
				GUILayout.Width(smallOptionWidth));}
		
		return ButtonCheck(pressed);
	}

	/// <summary>
	/// The base call sets actionDecided and plays the click; every settings case clears the flag
	/// again so further changes are accepted, while ok leaves it set as the menu is replaced.
	/// </summary>
	protected override void DoAction(string action) {
		base.DoAction (action);
		switch (action) {
		case "aa":
			actionDecided = false;
			SwitchAA();
			break;
		case "res":
			actionDecided = false;
			SwitchRes();
			break;
		case "setRes":
			actionDecided = false;
			GameHandler.Instance.SetRes(Screen.resolutions[resSelected].width, Screen.resolutions[resSelected].height);
			break;
		case "fullscr":
			actionDecided = false;
			GameHandler.Instance.SetFullScr(!Screen.fullScreen);
			break;
		case "vsync":
			actionDecided = false;
			// Passes true when vsync is currently off, so each press toggles it.
			GameHandler.Instance.SetVSync(QualitySettings.vSyncCount == 0);
			break;
		case "ok":
            StartMenu(Menus.OPTIONSMODE);
			break;
		}
	}

	/// <summary>
	/// Cycles 0, 2, 4, 8 and back to 0; any other current level also restarts at 0.
	/// </summary>
	private void SwitchAA() {
		int set = QualitySettings.antiAliasing;

		if (set == 0)
            set = 2;
		else if (set == 2)
            set = 4;
		else if (set == 4)
            set = 8;
		else
            set = 0;

		GameHandler.Instance.SetAntiAliasLevel(set);
	}

	/// <summary>
	/// Advances to the next entry, wrapping, then walks forward past entries under 700 pixels high,
	/// checking at most Length times. Example with heights 600, 720, 1080 and index 2: the step
	/// wraps to 0, 600 is skipped to reach 1, and 720 stays.
	/// </summary>
	private void SwitchRes () {
		resSelected++;
		if (resSelected >= Screen.resolutions.Length)
			resSelected = 0;

		//skip too low resolutions
		for (int i = 0; i < Screen.resolutions.Length; i++) {
			if (Screen.resolutions[resSelected].height < 700)
				resSelected++;

			if (resSelected >= Screen.resolutions.Length)
				resSelected = 0;
		}
	}

	/// <summary>
	/// Starts browsing at the entry matching the current screen size, or at the last entry if none
	/// matches.
	/// </summary>
	private int GetCurrentRes() {
		for (int i = 0; i < Screen.resolutions.Length; i ++) {
			if (Screen.resolutions[i].width == Screen.width && Screen.resolutions[i].height == Screen.height)
				return i;
		}
		return Screen.resolutions.Length - 1;
	}

}
