/*
 * Fade settings: direction, current alpha, duration and texture, with no logic.
 */
using UnityEngine;

public class MenuFadeScript : MonoBehaviour {

	public bool fadeOut;
	public float alphaFadeValue;
	public float fadeTime = 1f;
	public Texture tex;
}
