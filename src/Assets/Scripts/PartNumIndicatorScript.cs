/*
 * Shows a string in either the white or the yellow mesh and clears the other one. The shadow
 * always gets the string. SetYellow is permanent and takes effect on the next SetText.
 */
using System;
using UnityEngine;

public class PartNumIndicatorScript : MonoBehaviour {
	public TextMesh text;
	public TextMesh textYellow;
	public TextMesh textShadow;
	bool yellow;

	public void SetText( string t){
		if(yellow){
			textYellow.text = t;
			text.text = String.Empty;
		}else{
			text.text = t;
			textYellow.text = String.Empty;
		}
		textShadow.text = t;
	}

	public void SetYellow(){
		yellow = true;
	}
	
}
