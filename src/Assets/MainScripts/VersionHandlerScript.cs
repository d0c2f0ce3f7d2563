/*
 * Draws a current-version badge in the bottom-left corner and, once GameHandler reports a higher
 * latest update number than this build's own, a second badge beside it. That badge swaps texture
 * under the mouse and opens the update page when clicked.
 */
using UnityEngine;

public class VersionHandlerScript : MonoBehaviour {

	private string updateVersion;
	public Texture currentVersionTexture;
	public Texture newVersionTexture;
	public Texture newVersionTextureActive;
	public int pixelsFromBottom;
	Rect currentVersionRect;
	Rect newVersionRect;
	Texture newVersionTex;
	GameHandler gameHandler;
	bool newUpdate;

	void Start () {
		gameHandler = GameHandler.Instance;
		updateVersion = gameHandler.updateVersion;
		newVersionTex = newVersionTexture;
	}

	void Update() {
		if (!newUpdate) {
			// Both versions must parse as plain integers, so "12" against "9" compares as 12 > 9
			// rather than as text.
			if (int.Parse(gameHandler.latestUpdateVersion) > int.Parse(updateVersion)) {
				newUpdate = true;
			}
		}
		else {
			// Mouse y counts up from the bottom while GUI rects count down from the top, so y is
			// flipped before testing against the rect computed in OnGUI.
			if (newVersionRect.Contains(new Vector2(Input.mousePosition.x, Mathf.Abs(Input.mousePosition.y - Screen.height)))) {
				newVersionTex = newVersionTexture;
				if (Input.GetMouseButtonDown(0)) {
					gameHandler.PlayClip(Clip.ATTACH);
					Application.OpenURL("http://updates.example/update/");
				}
			}
			else {
				newVersionTex = newVersionTextureActive;
			}
		}
	}

	void OnGUI () {
		currentVersionRect = new Rect(pixelsFromBottom, Screen.height - pixelsFromBottom - currentVersionTexture.height, currentVersionTexture.width, currentVersionTexture.height);
		newVersionRect = new Rect(pixelsFromBottom + currentVersionTexture.width, Screen.height - pixelsFromBottom - newVersionTexture.height, newVersionTexture.width, newVersionTexture.height);
		GUI.DrawTexture(currentVersionRect, currentVersionTexture);
		if (newUpdate) {
			GUI.DrawTexture(newVersionRect, newVersionTex);
		}
	}
}
