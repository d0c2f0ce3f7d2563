// Stand-in for the Unity engine: GameObject, a named holder of components with tag, layer and active flag.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool asset;
		internal bool kept;
		bool active = true;
		Transform tf;

		public int layer;
		/// <summary>
		/// Any string is accepted as a tag here, unlike Unity, which rejects a tag not defined in
		/// the project.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") {
		}

		public GameObject(string name) : this(name, false, true) {
		}

		internal GameObject(string name, bool asset, bool register) {
			this.name = name;
			this.asset = asset;
			tf = new Transform();
			tf.gameObject = this;
			components.Add(tf);
			if (!register) return;
			if (asset) Engine.assets.Add(this);
			else Engine.AddObject(this);
		}

		public Transform transform {
			get { return tf; }
		}

		public bool activeSelf {
			get { return active; }
		}

		public bool activeInHierarchy {
			get {
				Transform t = tf;
				while ((object)t != null) {
					if (!t.gameObject.active) return false;
					t = t.parentTf;
				}
				return true;
			}
		}

		internal bool InScene {
			get { return !asset && !destroyed; }
		}

		internal void SetActiveRaw(bool value) {
			active = value;
		}

		public void SetActive(bool value) {
			if (active == value) return;
			active = value;
			if (!InScene) return;
			if (value) Engine.AwakeTree(this);
			else Engine.StopTreeCoroutines(this);
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type) {
			foreach (object a in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				RequireComponent r = (RequireComponent)a;
				foreach (Type needed in new Type[] { r.m_Type0, r.m_Type1, r.m_Type2 }) {
					if (needed != null && GetComponent(needed) == null) AddComponent(needed);
				}
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (InScene) {
				Engine.Register(c);
				if (!Engine.building && activeInHierarchy) Engine.AwakeComponent(c);
			}
			return c;
		}

		internal void Attach(Component c) {
			c.gameObject = this;
			components.Add(c);
		}

		public T GetComponent<T>() {
			foreach (Component c in components) {
				if (c is T) return (T)(object)c;
			}
			return default(T);
		}

		public Component GetComponent(Type type) {
			foreach (Component c in components) {
				if (type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public Component GetComponent(string type) {
			foreach (Component c in components) {
				for (Type t = c.GetType(); t != null; t = t.BaseType) {
					if (t.Name == type) return c;
				}
			}
			return null;
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
	}
}
