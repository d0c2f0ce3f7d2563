/*
 * Base for the immediate-mode menus: each entry in menuEntries is drawn as a button in a centred
 * column. An entry is selected by keyboard, by up to four gamepads or by mouse hover, and
 * confirmed by a press or a key. Update moves the selection and confirms it, while OnGUI draws
 * through BeginGUI, DrawButton and EndGUI; all of them share the selected index and the
 * actionDecided latch. Subclasses replace the entries and layout in Start and OnGUI, and react to
 * choices by overriding DoAction.
 */
using System;
using UnityEngine;

public class GUILayoutMenuScript : MonoBehaviour {

	public GUIDataScript GUIData;

	[HideInInspector]
	public Menus menuType;
	[HideInInspector]
	public Menus previousMenuType;
	[HideInInspector]
	public bool inGamePause;

	protected string[] labelEntries = new string[]{};
	protected int largestButtonSize = 400;
	protected bool spaceLastEntry = true;
	/// <summary>
	/// Fraction of screen height where the button area begins; the logo is scaled to fill exactly
	/// that top strip.
	/// </summary>
	protected float startTextOn = 0.45f;

	/// <summary>
	/// Each string is both the action name passed to DoAction and the GUI control name used to
	/// focus the selected button.
	/// </summary>
	protected string[] menuEntries;

	protected int selected;
	/// <summary>
	/// Counts buttons as they are drawn in one OnGUI pass, so drawing order must match menuEntries
	/// order for index-based selection to line up.
	/// </summary>
	protected int currentButton;
	protected bool mouseOverEntry;

	protected float standardButtonSpace = 5f;

	//logo
	protected bool showLogo;

	/// <summary>
	/// Set by the first DoAction; afterwards input is ignored and only the chosen entry is still
	/// drawn as a button.
	/// </summary>
	protected bool actionDecided;

	// Use this for initialization
	void Start () {
		menuEntries = new string[]{"1111111111", "2222222222", "3333333333333333333333", "slider"};
	}
	
	// Update is called once per frame
	void Update () {
        if (actionDecided)
            return;

		// While the mouse hovers an entry, hover owns the selection and stick or arrow moves are
		// skipped.
		if (!mouseOverEntry) {
            for (int i = 0; i < 4; i++) {
                if (MoveWithControls(i))
                    break;
            }
        }
		CheckConfirm();
	}

	public virtual bool MoveWithControls(int pl) {
		if (Controls.GetNewButton(pl, Button.down) || Input.GetKeyDown(KeyCode.DownArrow))
            return MoveSelection(1);
        if (Controls.GetNewButton(pl, Button.up) || Input.GetKeyDown(KeyCode.UpArrow))
            return MoveSelection(-1);
		return false;
	}

	public void CheckConfirm() {
        for (int i = 0; i < 4; i++) {
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Space) || Controls.GetNewButton(i, Button.attack) || Controls.GetNewButton(i, Button.jump)) {
                DoAction(menuEntries[selected]);
                return;
            }
        }
	}

	public GUILayoutMenuScript StartMenu(Menus menu) {
		GUILayoutMenuScript newMenu = GUIData.GetNewMenuObject(menu);
		newMenu.previousMenuType = menuType;
		newMenu.inGamePause = inGamePause;
		Destroy(gameObject);
		return newMenu;
	}

	/// <summary>
	/// Wraps around: with four entries, moving up from 0 gives -1 and selects 3, and moving down
	/// from 3 gives 4 and selects 0.
	/// </summary>
	protected virtual bool MoveSelection(int dir) {
		//change
		SetSelection(selected + dir);
		
		if (selected < 0)
			SetSelection(menuEntries.Length - 1);
		else if (selected >= menuEntries.Length)
			SetSelection(0);
		
		return true;
	}

	protected virtual void SetSelection(int set) {
		if (actionDecided)
			return;

		//change
        if (selected != set)
            GameHandler.Instance.PlayClip(Clip.SELECT);

		selected = set;
	}

	protected virtual void DoAction(string action) {
		if (actionDecided)
			return;
		actionDecided = true;
		GameHandler.Instance.PlayClip(Clip.MENUCLICK);
		print(action);
	}
	
	void OnGUI () {
		BeginGUI();

		GUILayout.BeginVertical ();

		for (int i = 0; i < labelEntries.Length; i++) {
			GUILayout.Label(labelEntries[i], GUIData.smallLabelStyle);
			GUILayout.Space(10);
		}

		for (int i = 0; i < menuEntries.Length; i++) {
			if (i == menuEntries.Length - 1 && spaceLastEntry)
				GUILayout.Space(20);

			DrawButton(menuEntries[i]);
		}
		GUILayout.EndVertical();

		EndGUI();
	}

    public void BeginGUI() {
        GUI.depth = 0;
        GUI.DrawTexture(new Rect(Screen.width * 0.5f - (largestButtonSize + 32) * 0.5f,
			0, largestButtonSize + 32,
			Screen.height), GUIData.backdropTex);
		if (showLogo) {
			// Scale factor that makes the logo's drawn height equal startTextOn times screen
			// height; with a 1000-pixel screen and 0.45 the logo is 450 pixels tall and ends where
			// the button area starts.
			float logoSpace = startTextOn * Screen.height / GUIData.logoTex.height;
			GUI.DrawTexture(new Rect(Screen.width * 0.5f - GUIData.logoTex.width * logoSpace * 0.5f,
						0, GUIData.logoTex.width * logoSpace,
						GUIData.logoTex.height * logoSpace), GUIData.logoTex);
		}

        currentButton = 0;
        // Hover is recomputed from scratch on each repaint by ButtonCheck.
        if (Event.current.type == EventType.Repaint) {
            mouseOverEntry = false;
        }
        GUILayout.BeginArea(new Rect(Screen.width * 0.5f - largestButtonSize * 0.5f, Screen.height * startTextOn, largestButtonSize, Screen.height * (1 - startTextOn)));
	}
	public void EndGUI() {
		GUILayout.EndArea();

		if (Event.current.type == EventType.Repaint || actionDecided) {
			GUI.FocusControl(menuEntries[selected]);
		}
	}
	
	protected virtual bool DrawButton (string str, GUIStyle style) {
		GUI.SetNextControlName(str);
		bool pressed = false;
		if (!actionDecided || currentButton == selected) {
			pressed = GUILayout.Button(str, style);
		}
		else {
			GUILayout.Label(str, style);
		}

		return ButtonCheck(pressed);
	}

	protected virtual bool DrawButton (string str) {
		return DrawButton(str, GUIData.buttonStyle);
	}

	protected bool ButtonCheck (bool pressed) {
		if (pressed)
			DoAction(menuEntries[currentButton]);
		if (Event.current.type == EventType.Repaint) {
			if (GUILayoutUtility.GetLastRect().Contains(Event.current.mousePosition)) {
				SetSelection(currentButton);
				mouseOverEntry = true;
			}
		}
		currentButton++;
		GUILayout.Space(standardButtonSpace);

		return pressed;
	}
}
