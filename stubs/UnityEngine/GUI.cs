// Stand-in for the Unity engine: the immediate-mode GUI, recorded as text (no mouse, so buttons never fire).
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine {

	/// <summary>
	/// Records GUILayout labels, buttons, sliders and drawn textures as one text line each between
	/// BeginFrame and EndFrame, and marks with "&gt; " the control named by SetNextControlName that
	/// matches FocusControl; unlike Unity, nothing is drawn or laid out, and Event.current starts
	/// as a Repaint event.
	/// </summary>
	public enum EventType {
		MouseDown = 0,
		MouseUp = 1,
		MouseMove = 2,
		MouseDrag = 3,
		KeyDown = 4,
		KeyUp = 5,
		ScrollWheel = 6,
		Repaint = 7,
		Layout = 8,
		Ignore = 11,
		Used = 12,
		repaint = 7
	}

	public class Event {
		static Event currentEvent = new Event();

		public EventType type = EventType.Repaint;
		public Vector2 mousePosition = new Vector2(-1f, -1f);

		public static Event current {
			get { return currentEvent; }
		}
	}

	public class GUIStyle {
		public string name = "";
		public int fontSize;

		public GUIStyle() {
		}

		public GUIStyle(GUIStyle other) {
			name = other.name;
			fontSize = other.fontSize;
		}
	}

	public class GUILayoutOption {
		internal string kind;
		internal float value;

		internal GUILayoutOption(string kind, float value) {
			this.kind = kind;
			this.value = value;
		}
	}

	public class GUI {
		class Item {
			public string text;
			public string controlName;
		}

		static List<Item> items = new List<Item>();
		static string nextControlName;
		static string focusedControl = "";

		public static Color color = Color.white;
		public static int depth;

		internal static void BeginFrame() {
			items.Clear();
			nextControlName = null;
			color = Color.white;
			depth = 0;
		}

		internal static string EndFrame() {
			StringBuilder sb = new StringBuilder();
			foreach (Item item in items) {
				bool focused = item.controlName != null && item.controlName == focusedControl;
				sb.Append(focused ? "> " : "  ");
				sb.Append(item.text);
				sb.Append('\n');
			}
			return sb.ToString();
		}

		internal static void RecordControl(string text) {
			Item item = new Item();
			item.text = text;
			item.controlName = nextControlName;
			nextControlName = null;
			items.Add(item);
		}

		public static void DrawTexture(Rect position, Texture image) {
			if (image == null || color.a <= 0f) return;
			Item item = new Item();
			item.text = "(texture " + (string.IsNullOrEmpty(image.name) ? "unnamed" : image.name) + ")";
			items.Add(item);
		}

		public static void SetNextControlName(string name) {
			nextControlName = name;
		}

		public static void FocusControl(string name) {
			focusedControl = name ?? "";
		}

	}

	public class GUILayout {
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) {
			GUI.RecordControl(text);
		}

		public static void Label(string text, params GUILayoutOption[] options) {
			GUI.RecordControl(text);
		}

		/// <summary>
		/// Never returns true here, unlike Unity, where a click returns true.
		/// </summary>
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) {
			GUI.RecordControl("[ " + text + " ]");
			return false;
		}

		public static bool Button(string text, params GUILayoutOption[] options) {
			return Button(text, (GUIStyle)null, options);
		}

		public static float HorizontalSlider(float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb, params GUILayoutOption[] options) {
			GUI.RecordControl("slider " + value.ToString("F2", CultureInfo.InvariantCulture));
			return value;
		}

		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) {
			return HorizontalSlider(value, leftValue, rightValue, null, null, options);
		}

		public static void Space(float pixels) {
		}

		public static void FlexibleSpace() {
		}

		public static GUILayoutOption Width(float width) {
			return new GUILayoutOption("width", width);
		}

		public static GUILayoutOption MinWidth(float minWidth) {
			return new GUILayoutOption("minWidth", minWidth);
		}

		public static void BeginHorizontal(params GUILayoutOption[] options) {
		}

		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) {
		}

		public static void EndHorizontal() {
		}

		public static void BeginVertical(params GUILayoutOption[] options) {
		}

		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) {
		}

		public static void EndVertical() {
		}

		public static void BeginArea(Rect screenRect) {
		}

		public static void EndArea() {
		}
	}

	public class GUILayoutUtility {
		/// <summary>
		/// Always a zero rect here; Unity returns the rect of the last layout control.
		/// </summary>
		public static Rect GetLastRect() {
			return new Rect(0f, 0f, 0f, 0f);
		}
	}
}
