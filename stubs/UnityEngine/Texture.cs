// Stand-in for the Unity engine: textures (pixels in memory, PNG decoded with StbImageSharp), text assets, materials and WWW.
using System;
using System.IO;
using System.Text;
using StbImageSharp;

namespace UnityEngine {

	public class Texture : Object {
		protected Texture() {
		}

		public virtual int width { get { return 0; } }
		public virtual int height { get { return 0; } }
	}

	public class Texture2D : Texture {
		int texWidth;
		int texHeight;
		Color32[] pixels;

		public Texture2D(int width, int height) {
			texWidth = width;
			texHeight = height;
			pixels = new Color32[width * height];
		}

		public override int width { get { return texWidth; } }
		public override int height { get { return texHeight; } }

		public Color32[] GetPixels32() {
			return (Color32[])pixels.Clone();
		}

		public void SetPixels32(Color32[] colors) {
			if (colors == null || colors.Length < pixels.Length) throw new ArgumentException("Array size must be at least width*height");
			Array.Copy(colors, pixels, pixels.Length);
		}

		/// <summary>
		/// Nothing is drawn here, so this does nothing, while Unity uploads the changed pixels to
		/// the GPU.
		/// </summary>
		public void Apply() {
		}

		internal static Texture2D FromBytes(byte[] bytes) {
			ImageResult image = ImageResult.FromMemory(bytes, ColorComponents.RedGreenBlueAlpha);
			Texture2D tex = new Texture2D(image.Width, image.Height);
			for (int row = 0; row < image.Height; row++) {
				int src = (image.Height - 1 - row) * image.Width * 4;
				for (int x = 0; x < image.Width; x++) {
					int i = src + x * 4;
					tex.pixels[row * image.Width + x] = new Color32(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]);
				}
			}
			return tex;
		}

		internal static Texture2D FromFile(string path) {
			if (!File.Exists(path)) return null;
			Texture2D tex = FromBytes(File.ReadAllBytes(path));
			tex.name = Path.GetFileNameWithoutExtension(path);
			return tex;
		}
	}

	public class TextAsset : Object {
		string content;

		public TextAsset(string text) {
			content = text;
		}

		public string text { get { return content; } }

		public override string ToString() {
			return content;
		}
	}

	public class Shader : Object {
		/// <summary>
		/// Returns a new shader for any name, whereas Unity gives null when no shader by that name
		/// exists.
		/// </summary>
		public static Shader Find(string name) {
			Shader shader = new Shader();
			shader.name = name;
			return shader;
		}
	}

	public class Material : Object {
		public Color color = Color.white;
		public Texture mainTexture;
		internal Renderer owner;

		// Nothing is drawn, so the shader is not kept.
		public Material(Shader shader) {
		}

		public Material(Material source) {
			name = source.name;
			color = source.color;
			mainTexture = source.mainTexture;
		}
	}

	public class WWW {
		Texture2D loadedTexture;

		public WWW(string url) {
			if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) {
				string path = url.Substring(7);
				if (path.Length > 2 && path[0] == '/' && path[2] == ':') path = path.Substring(1);
				if (File.Exists(path)) {
					try {
						loadedTexture = Texture2D.FromBytes(File.ReadAllBytes(path));
						loadedTexture.name = Path.GetFileNameWithoutExtension(path);
					} catch (Exception) {
						loadedTexture = null;
					}
				}
			}
		}

		public Texture2D texture { get { return loadedTexture; } }
	}
}
