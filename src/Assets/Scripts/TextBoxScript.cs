/*
 * Reveals a dialog one character at a time into a text mesh and its shadow. StartFirstLine must
 * run first, because it loads the dialog from the game handler's shared table. After that the
 * caller drives UpdateTextbox each frame and uses FinishLine, AtLastChar, AtLastLine and NextLine
 * to skip ahead and page through the lines.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TextBoxScript : MonoBehaviour {

	protected int dialogNum;
	public TextMesh text;
	public TextMesh textShadow;
	public DialogDataScript dialogData;
	Dialog dialog;
	int atLine = 0;
	int atCharacter = 0;
	int newLineCount = 0;
	float timer = 0;

	[HideInInspector]
	public int camNum;
	
	void SetText( string t){
		text.text = t;
		textShadow.text = t;
	}

	void AddText( string t){
		text.text += t;
		textShadow.text += t;
	}

	public void StartFirstLine( int dialogNum){
		this.dialogNum = dialogNum;
		atLine = 0;
		atCharacter = 0;
		newLineCount = 0;
		timer = 0;
    // The text comes from the game handler's table, while the dialogData field supplies only the
    // reveal speed.
    dialog = GameHandler.Instance.dialogData.dialogs[dialogNum];
    // The first character shows immediately, so an empty first line throws here.
    SetText(dialog.lines[0][0].ToString());
	}

	public bool AtLastLine(){
		return (atLine == dialog.lines.Length - 1);
	}

	public bool AtLastChar(){
		return (atCharacter == dialog.lines[atLine].Length - 1);
	}

	public void FinishLine(){
		// Reveals every remaining character of the current line at once.
		while(atCharacter < dialog.lines[atLine].Length - 1){
			atCharacter++;
			newLineCount++;
			AddText(dialog.lines[atLine][atCharacter].ToString());
		}
	}
	
	/// <summary>
	/// Callers must check AtLastLine first, because stepping past the last line indexes beyond the
	/// array.
	/// </summary>
	public void NextLine(){
		atLine++;
		atCharacter = 0;
		newLineCount = 0;
		SetText(String.Empty + dialog.lines[atLine][atCharacter]);
		timer = 0;
	}

	public void UpdateTextbox(){
		// In the editor, pressing R reloads the dialog data and restarts the current dialog from
		// its first line.
		if(Application.isEditor && Input.GetKeyDown(KeyCode.R)){
			GameHandler.Instance.RefreshDialog();
			StartFirstLine(dialogNum);
		}
		// At most one character is added per call, each once more than textSpeed seconds have
		// built up. For example, with a speed of 0.05 about 20 characters appear per second at
		// high frame rates.
		if(atCharacter < dialog.lines[atLine].Length - 1){
			timer += Time.deltaTime;
			if(timer > dialogData.textSpeed){
				timer = 0;
				atCharacter++;
				newLineCount++;
				AddText(dialog.lines[atLine][atCharacter].ToString());
			}
		}
	}
}
