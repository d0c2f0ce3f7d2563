// Stand-in for the Unity engine: Component, the base of everything attached to a GameObject, and its legacy shortcuts.
using System;

namespace UnityEngine {
	public class Component : Object {
		internal GameObject go;

		public GameObject gameObject {
			get { return go; }
			internal set { go = value; }
		}

		public Transform transform {
			get { return go == null ? null : go.transform; }
		}

		public override string name {
			get { return go == null ? base.name : go.name; }
			set {
				if (go == null) base.name = value;
				else go.name = value;
			}
		}

		public string tag {
			get { return go.tag; }
			set { go.tag = value; }
		}

		public T GetComponent<T>() {
			return go == null ? default(T) : go.GetComponent<T>();
		}

		public Component GetComponent(Type type) {
			return go == null ? null : go.GetComponent(type);
		}

		public Component GetComponent(string type) {
			return go == null ? null : go.GetComponent(type);
		}

		public Animation animation { get { return GetComponent<Animation>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
	}
}
