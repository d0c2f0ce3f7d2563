using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IntroStoryTellerScript : TextBoxScript {

	bool stop;
	bool started;

	void Start () {
		StartCoroutine(StartText());
	}

	IEnumerator StartText() {
		yield return new WaitForSeconds(5.0f);
		StartFirstLine(46);
		started = true;
		StartCoroutine(ContinueText());
	}

	IEnumerator ContinueText() {
		yield return new WaitForSeconds(6.0f);
		Pressed();
		if (!stop) {
			StartCoroutine(ContinueText());
		}

	}

	void Update () {

		// Runs every frame, even before the text starts and after it stops.
		GameHandler.Instance.LockPlayers(true);

		if (!stop && started) {

			UpdateTextbox();

			for (int i = 0; i < GameHandler.Instance.GetAmountPlayers(); i++) {
				ControlScript cont = GameHandler.Instance.GetPlayer(i).GetComponent<ControlScript>();
				if (cont.GetNewButtonBypass(Button.pause) || cont.GetNewButtonBypass(Button.jump) || cont.GetNewButtonBypass(Button.attack)) {
					// Cancels the pending timed advance so a press is not followed closely by an
					// automatic step; the six-second wait restarts from here.
					StopAllCoroutines();
					Pressed();
					if (!stop) {
						StartCoroutine(ContinueText());
					}
					break;
				}
			}
		}

	}

	/// <summary>
	/// A press first completes a partly shown line, then steps to the next line, and only on the
	/// last line starts the game.
	/// </summary>
	void Pressed () {
		if (AtLastChar()) {
			if (AtLastLine()) {
				stop = true;
				text.text = string.Empty;
				StartGame();
			}
			else {
				NextLine();
			}
		}
		else {
			FinishLine();
		}
	}

	void StartGame() {
		GameHandler.Instance.SetGameProgress(-1);
		// Loads "Hub-1JS" when player 0's movement is axis-controlled, otherwise "Hub-1", in both
		// cases after a 1.5 second delay.
		if (Controls.MovementIsAxisControlled(0)) {
			GameHandler.Instance.StartCoroutine(GameHandler.Instance.LoadSceneCoroutine(1.5f, "Hub-1JS", GameState.ADVENTURE));
		}
		else {
			GameHandler.Instance.StartCoroutine(GameHandler.Instance.LoadSceneCoroutine(1.5f, "Hub-1", GameState.ADVENTURE));
		}
	}

}
