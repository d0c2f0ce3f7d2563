/*
 * Parses '#'-separated text into a fixed table of 150 dialogs, each split into lines on '/'.
 */
using UnityEngine;
using System;

public class DialogDataScript2{
	public Dialog[] dialogs;
	public float textSpeed;
	public int lineLengthInCharacters = 26;

	public DialogDataScript2(string data){
		dialogs = new Dialog[150];
		data = data.TrimStart( '#');
		String[] lines = data.Split( '#');
		String trimmed = String.Empty;
		for(int i = 0; i < dialogs.Length; i++){
			dialogs[i] = new Dialog();
		}
		for(int i = 0; i < lines.Length; i++){
			// The numeric prefix is discarded, and the slot is the section's position. For
			// example, "#3 /Hi/Bye" becomes {"Hi","Bye"} in slot 0. More than 150 sections
			// overruns the table.
			trimmed = lines[i].TrimStart( '0', '1', '2', '3', '4', '5', '6', '7', '8', '9');
			trimmed = trimmed.Trim();
			trimmed = trimmed.TrimStart( '/');
			dialogs[i].lines = trimmed.Split('/');
		}
	}
}
