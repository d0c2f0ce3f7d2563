// Stand-in for the Unity engine: Application (scene loading by name, data path, URL and quit requests).
namespace UnityEngine {
	public class Application {
		internal static bool quitRequested;

		public static string loadedLevelName { get; internal set; } = "";
		public static string dataPath { get; internal set; } = "";
		public static bool isEditor { get { return false; } }
		public static int targetFrameRate { get; set; } = -1;

		public static void LoadLevel(string name) {
			Engine.LoadLevel(name);
		}

		public static void OpenURL(string url) {
			Debug.Log("Application.OpenURL: " + url);
		}

		public static void Quit() {
			quitRequested = true;
		}

		internal static void Reset() {
			loadedLevelName = "";
			quitRequested = false;
			targetFrameRate = -1;
		}
	}
}
