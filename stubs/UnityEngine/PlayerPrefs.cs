// Stand-in for the Unity engine: PlayerPrefs, kept in a plain JSON file whose path the host sets.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine {
	public class PlayerPrefs {
		class Entry {
			public string type { get; set; }
			public string value { get; set; }
		}

		static Dictionary<string, Entry> values = new Dictionary<string, Entry>();
		static string filePath;

		internal static void SetFile(string path) {
			filePath = path;
			values = new Dictionary<string, Entry>();
			if (path == null || !File.Exists(path)) return;
			try {
				Dictionary<string, Entry> loaded = JsonSerializer.Deserialize<Dictionary<string, Entry>>(File.ReadAllText(path));
				if (loaded != null) values = loaded;
			} catch (JsonException e) {
				Debug.LogError("PlayerPrefs: cannot read " + path + ": " + e.Message);
			}
		}

		static void Write() {
			if (filePath == null) return;
			string dir = Path.GetDirectoryName(Path.GetFullPath(filePath));
			if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
			string temp = filePath + ".tmp";
			File.WriteAllText(temp, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
			File.Move(temp, filePath, true);
		}

		/// <summary>
		/// Every change rewrites the whole file at once, whereas Unity keeps changes in memory and
		/// writes them on Save or when the application quits.
		/// </summary>
		static void Set(string key, string type, string value) {
			Entry entry = new Entry();
			entry.type = type;
			entry.value = value;
			values[key] = entry;
			Write();
		}

		static string Get(string key, string type) {
			Entry entry;
			if (values.TryGetValue(key, out entry) && entry != null && entry.type == type) return entry.value;
			return null;
		}

		public static bool HasKey(string key) {
			return values.ContainsKey(key);
		}

		public static void DeleteKey(string key) {
			if (values.Remove(key)) Write();
		}

		public static void DeleteAll() {
			values.Clear();
			Write();
		}

		public static void Save() {
			Write();
		}

		public static void SetInt(string key, int value) {
			Set(key, "int", value.ToString(CultureInfo.InvariantCulture));
		}

		public static int GetInt(string key, int defaultValue) {
			string s = Get(key, "int");
			int result;
			if (s != null && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out result)) return result;
			return defaultValue;
		}

		public static int GetInt(string key) {
			return GetInt(key, 0);
		}

		public static void SetFloat(string key, float value) {
			Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture));
		}

		public static float GetFloat(string key, float defaultValue) {
			string s = Get(key, "float");
			float result;
			if (s != null && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out result)) return result;
			return defaultValue;
		}

		public static float GetFloat(string key) {
			return GetFloat(key, 0f);
		}

		public static void SetString(string key, string value) {
			Set(key, "string", value ?? "");
		}

		public static string GetString(string key, string defaultValue) {
			string s = Get(key, "string");
			return s ?? defaultValue;
		}

		public static string GetString(string key) {
			return GetString(key, "");
		}
	}
}
