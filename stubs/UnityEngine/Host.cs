// Stand-in for the Unity engine: the host API (not Unity's) that the program and the tests drive the game through.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public static class Host {
		public static void RegisterScene(string name, Action build) {
			Engine.scenes[name] = new KeyValuePair<string, Action>(name, build);
		}

		public static void RegisterResource(string path, Object asset) {
			Resources.registered[path] = asset;
		}

		public static GameObject NewPrefab(string name) {
			return new GameObject(name, true, true);
		}

		public static void LoadFirstScene(string name) {
			Engine.LoadScene(name);
		}

		public static void SetKey(KeyCode key, bool held) {
			if (held) Input.hostHeld.Add(key);
			else Input.hostHeld.Remove(key);
		}

		public static void TapKey(KeyCode key) {
			Input.tapped.Add(key);
		}

		// Gamepad 1 to 4: its buttons are Unity's JoystickNButtonM keys, its left stick the axes that Input.GetAxis names.
		public static void PlugGamepad(int number) {
			Input.gamepads[number] = "Gamepad " + number;
		}

		public static void SetGamepadButton(int number, int button, bool held) {
			SetKey((KeyCode)Enum.Parse(typeof(KeyCode), "Joystick" + number + "Button" + button), held);
		}

		public static void SetGamepadStick(int number, float x, float y) {
			Input.sticks[number] = new Vector2(x, y);
		}

		public static void RunFrame() {
			Engine.RunFrame();
		}

		public static void RunFrames(int count) {
			for (int i = 0; i < count; i++) Engine.RunFrame();
		}

		public static string GUIText {
			get { return Engine.guiText; }
		}

		public static bool GUIChanged {
			get { return Engine.guiChanged; }
		}

		public static void SetPlayerPrefsFile(string path) {
			PlayerPrefs.SetFile(path);
		}

		public static void SetDataPath(string path) {
			Application.dataPath = path;
		}

		public static bool QuitRequested {
			get { return Application.quitRequested; }
		}

		public static void Reset() {
			Engine.Reset();
		}
	}
}
