// Stand-in for the Unity engine: renderers, text meshes, GUI textures and render settings (plain state; nothing is drawn, the texts of text meshes are shown after the GUI).
namespace UnityEngine {
	public class Renderer : Component {
		public bool enabled = true;
		public Material sharedMaterial;

		public Material material {
			get {
				if (sharedMaterial == null) return null;
				if (sharedMaterial.owner != this) {
					Material instance = new Material(sharedMaterial);
					instance.name = sharedMaterial.name + " (Instance)";
					instance.owner = this;
					sharedMaterial = instance;
				}
				return sharedMaterial;
			}
			set {
				sharedMaterial = value;
			}
		}
	}

	public class MeshRenderer : Renderer {
	}

	public class TextMesh : Component {
		public string text = "";
		public Color color = Color.white;
		public int fontSize;
	}

	public class GUITexture : Behaviour {
		public Rect pixelInset;
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	}

	public class RenderSettings {
		public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
	}
}
