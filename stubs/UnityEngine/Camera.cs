// Stand-in for the Unity engine: Camera as plain state (nothing is drawn) and Camera.main.
namespace UnityEngine {
	public class Camera : Behaviour {
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public int cullingMask = -1;
		public float fieldOfView = 60f;
		public float depth;

		public float fov {
			get { return fieldOfView; }
			set { fieldOfView = value; }
		}

		public static Camera main {
			get {
				Camera first = null;
				foreach (Camera c in Engine.cameras) {
					if (c.destroyed || !c.enabled || !c.gameObject.InScene || !c.gameObject.activeInHierarchy) continue;
					if (c.gameObject.tag == "MainCamera") return c;
					if (first == null) first = c;
				}
				return first;
			}
		}
	}
}
