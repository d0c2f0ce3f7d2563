/*
 * Covers the screen with a black texture whose alpha either falls from opaque to clear, destroying
 * the object at zero, or rises from clear toward opaque, depending on state.
 */
using UnityEngine;

public class SceneFadeScript : MonoBehaviour {

	public enum State {
		FADE_IN,
		FADE_OUT
	}
	private float alphaFadeValue;
	public State state;
	public Texture blackTex;
	public float length = 2.0f;

	void Start () {
		if (state == State.FADE_OUT) {
			alphaFadeValue = 0;
		}
		else if (state == State.FADE_IN) {
			alphaFadeValue = 1;
		}
	}

	void OnGUI () {

		// OnGUI runs several times per frame, so only repaint events advance the fade; with length
		// 2 each step adds deltaTime/2.
		if (Event.current.type != EventType.Repaint) {
			return;
		}
		if (state == State.FADE_IN) {
			alphaFadeValue -= Mathf.Clamp01(Time.deltaTime / length);
			if (alphaFadeValue <= 0) {
				Destroy(gameObject);
			}
		}
		else if (state == State.FADE_OUT) {
			alphaFadeValue += Mathf.Clamp01(Time.deltaTime / length);
		}

		GUI.color = new Color(0, 0, 0, alphaFadeValue);
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), blackTex);
	}
}
