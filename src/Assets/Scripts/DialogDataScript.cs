/*
 * An inspector-edited dialog table with a reveal speed and a line width in characters.
 */
using UnityEngine;


public class DialogDataScript : MonoBehaviour {
	public Dialog[] dialogs;
	public float textSpeed;
	public int lineLengthInCharacters = 26;
}
