/*
 * Lets players set the versus lives and time limit, which are stored on GameHandler and saved on
 * every change, then moves on to choosing the fight player amount. OnGUI draws the caption and
 * value rows itself. DoAction cycles the chosen value and keeps the menu active for further
 * changes.
 */
using UnityEngine;

public class VersusOptionsMenuScript : GUILayoutMenuScript {

	/// <summary>
	/// Fixed pixel width of the lives and timer buttons, so their rows line up.
	/// </summary>
	int smallOptionWidth = 100;
	// Use this for initialization
	void Start () {

		standardButtonSpace=0;
		largestButtonSize = 650;

		labelEntries = new string[] {
			"lives",
			"timer",
		};

		menuEntries = new string[] {
			"lives",
			"timeLimit",
			"ok",
		};
	}
	
	void OnGUI() {
		BeginGUI();
		
		GUILayout.BeginVertical ();
		GUILayout.Label("versus options", GUIData.smallLabelStyle);
		GUILayout.Space(10);

		GUILayout.BeginHorizontal();
		// labelEntries hold the row captions, while menuEntries hold the control names the rows
		// answer to.
		GUILayout.Label(labelEntries[0], GUIData.smallLabelStyle);
		GUILayout.FlexibleSpace();
		DrawLivesButton();
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		GUILayout.Label(labelEntries[1], GUIData.smallLabelStyle);
		GUILayout.FlexibleSpace();
		DrawTimerButton();
		GUILayout.EndHorizontal();

		GUILayout.Space(20);

		DrawButton (menuEntries[2]);


		GUILayout.EndVertical();

		EndGUI();
	}

	private bool DrawLivesButton() {
		
		GUI.SetNextControlName("lives");

		bool b = false;
		// While an action is decided, only the selected entry stays a button; the rest are drawn
		// as labels of the same width.
		if(!actionDecided || currentButton==selected) {
			b = GUILayout.Button(GameHandler.Instance.versusLives.ToString() ,GUIData.smallButtonStyle,GUILayout.Width(smallOptionWidth) );
		}
		else {
			GUILayout.Label (GameHandler.Instance.versusLives.ToString(), GUIData.smallButtonStyle, GUILayout.Width(smallOptionWidth));
		}
		
		return ButtonCheck(b);
	}

	private bool DrawTimerButton(){
		GUI.SetNextControlName("timeLimit");

		bool b = false;
		// Minutes are shown as whole values, so 3 becomes "3:00"; 0 shows "-".
		string s = GameHandler.Instance.versusTimeLimit.ToString() + ":00";
		if(GameHandler.Instance.versusTimeLimit==0) s = "-";

		if(!actionDecided || currentButton==selected) {
			b = GUILayout.Button(s ,GUIData.smallButtonStyle,GUILayout.Width(smallOptionWidth) );
		}
		else {
			GUILayout.Label (s, GUIData.smallButtonStyle, GUILayout.Width(smallOptionWidth));
		}
		
		return ButtonCheck(b);
	}

	private void SwitchLives() {
		// Cycles 1 to 10: 10 goes to 11 and wraps to 1, so lives never reach 0.
		GameHandler.Instance.versusLives++;

		if(GameHandler.Instance.versusLives>10) {
			GameHandler.Instance.versusLives=1;
		}

		SaveScript.SaveVersusLives(GameHandler.Instance.versusLives);
	}

	private void SwitchTimeLimit() {
		// Cycles 0 to 10, wrapping 10 back to 0, which is shown as "-".
		if(GameHandler.Instance.versusTimeLimit>=10){
			GameHandler.Instance.versusTimeLimit=0;
		}
		else
			GameHandler.Instance.versusTimeLimit++;

		SaveScript.SaveVersusTimeLimit(GameHandler.Instance.versusTimeLimit);
	}

	protected override void DoAction(string action) {

		base.DoAction(action);

		switch(action) {

		case "lives":
			// actionDecided is cleared so the value can be changed again right away.
			actionDecided=false;
			SwitchLives();
			break;
		case "timeLimit":
			actionDecided=false;
			SwitchTimeLimit();
			break;
		case "ok":
			StartMenu (Menus.FIGHTPLAYERAMOUNT);
			break;
		}
	}
}
