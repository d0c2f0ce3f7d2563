// Stand-in for the Unity engine: Resources.Load, from objects the host registered or from files under dataPath/Resources.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	public class Resources {
		internal static Dictionary<string, Object> registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static Dictionary<string, Object> loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		public static Object Load(string path) {
			Object found;
			if (registered.TryGetValue(path, out found) && found) return found;
			if (loaded.TryGetValue(path, out found) && found) return found;
			found = LoadFile(path);
			if (found != null) loaded[path] = found;
			return found;
		}

		public static T Load<T>(string path) where T : Object {
			return Load(path) as T;
		}

		/// <summary>
		/// Only .txt text and .png images are read here; Unity's Resources.Load serves any asset
		/// type kept in a Resources folder.
		/// </summary>
		static Object LoadFile(string path) {
			if (string.IsNullOrEmpty(Application.dataPath)) return null;
			string basePath = Path.Combine(Application.dataPath, "Resources", path);
			if (File.Exists(basePath + ".txt")) {
				TextAsset text = new TextAsset(File.ReadAllText(basePath + ".txt"));
				text.name = Path.GetFileName(path);
				return text;
			}
			return Texture2D.FromFile(basePath + ".png");
		}

		internal static void Reset() {
			registered.Clear();
			loaded.Clear();
		}
	}
}
