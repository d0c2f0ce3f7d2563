using System;
using System.Text;
using UnityEngine;

// The text meshes that the players carry (the inventory, the indicators over them), shown in the terminal as the GUI is.
public static class TextMeshView {

	static string last = "";

	public static string Text() {
		StringBuilder text = new StringBuilder();
		if (Camera.main != null && Camera.main.GetComponent<CameraController>() != null) {
			foreach (Transform target in Camera.main.GetComponent<CameraController>().targets) {
				if (target != null)
					Add(target, text);
			}
		}
		return text.ToString();
	}

	static void Add(Transform t, StringBuilder text) {
		if (!t.gameObject.activeInHierarchy)
			return;
		TextMesh mesh = t.GetComponent<TextMesh>();
		if (mesh != null && mesh.text != "" && !t.name.EndsWith("Shadow"))
			text.AppendLine("[" + t.name + "] " + mesh.text.Replace("\n", " "));
		foreach (Transform child in t) {
			Add(child, text);
		}
	}

	public static void PrintIfChanged() {
		string text = Text();
		if (text != last) {
			Console.WriteLine("~~~~~~~~ text meshes ~~~~~~~~");
			Console.Write(text);
			last = text;
		}
	}
}
