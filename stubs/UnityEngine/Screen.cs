// Stand-in for the Unity engine: screen, resolutions and quality settings (plain state).
namespace UnityEngine {
	public struct Resolution {
		public int width;
		public int height;
	}

	public class Screen {
		static int screenWidth = 1280;
		static int screenHeight = 720;

		public static int width { get { return screenWidth; } }
		public static int height { get { return screenHeight; } }
		public static bool fullScreen;

		static bool cursorVisible = true;

		public static bool showCursor {
			get { return cursorVisible; }
			set { cursorVisible = value; }
		}

		static Resolution MakeResolution(int width, int height) {
			Resolution r = new Resolution();
			r.width = width;
			r.height = height;
			return r;
		}

		/// <summary>
		/// A fixed list of four sizes, whereas Unity reports the modes the monitor supports.
		/// </summary>
		public static Resolution[] resolutions {
			get {
				return new Resolution[] {
					MakeResolution(800, 600),
					MakeResolution(1024, 768),
					MakeResolution(1280, 720),
					MakeResolution(1920, 1080)
				};
			}
		}

		public static void SetResolution(int width, int height, bool fullscreen) {
			screenWidth = width;
			screenHeight = height;
			fullScreen = fullscreen;
		}
	}

	public class QualitySettings {
		static int level = 3;

		public static int antiAliasing;
		public static int vSyncCount = 1;

		public static string[] names {
			get { return new string[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; }
		}

		/// <summary>
		/// Only keeps the clamped level, while Unity applies that level's settings.
		/// </summary>
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) {
			level = Mathf.Clamp(index, 0, 5);
		}
	}
}
