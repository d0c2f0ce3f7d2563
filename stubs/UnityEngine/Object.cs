// Stand-in for the Unity engine: Object, the base of every engine object (null once destroyed, Instantiate, Destroy).
namespace UnityEngine {
	public class Object {
		static int nextInstanceID = 1;

		internal bool destroyed;
		internal int instanceID = nextInstanceID++;
		string objectName = "";

		public virtual string name {
			get { return objectName; }
			set { objectName = value; }
		}

		internal static bool IsNull(Object o) {
			return (object)o == null || o.destroyed;
		}

		static bool Same(Object x, Object y) {
			bool xNull = IsNull(x);
			bool yNull = IsNull(y);
			if (xNull || yNull) return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator ==(Object x, Object y) {
			return Same(x, y);
		}

		public static bool operator !=(Object x, Object y) {
			return !Same(x, y);
		}

		public static implicit operator bool(Object o) {
			return !IsNull(o);
		}

		public override bool Equals(object o) {
			if (o != null && !(o is Object)) return false;
			return Same(this, (Object)o);
		}

		public override int GetHashCode() {
			return instanceID;
		}

		public override string ToString() {
			return name + " (" + GetType().FullName + ")";
		}

		internal Object ShallowCopy() {
			Object copy = (Object)MemberwiseClone();
			copy.instanceID = nextInstanceID++;
			copy.destroyed = false;
			return copy;
		}

		public static Object Instantiate(Object original) {
			return Clone.Instantiate(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			return Clone.Instantiate(original, true, position, rotation);
		}

		public static void Destroy(Object obj) {
			Engine.Destroy(obj);
		}

		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject;
			Component c = target as Component;
			if (c != null) go = c.gameObject;
			if (go == null) return;
			go.transform.root.gameObject.kept = true;
		}
	}
}
