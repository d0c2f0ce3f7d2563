/*
 * Holds a game handler reference and a moved flag, both hidden from the inspector.
 */
using UnityEngine;

public class OrthoGUIScript : MonoBehaviour {
	[HideInInspector]
	public GameHandler gameHandler;
	[HideInInspector]
	public bool moved;
}
