// Stand-in for the Unity engine: Object.Instantiate, which copies a GameObject tree with its fields as Unity serialization would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	internal static class Clone {
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static Assembly engine = typeof(Object).Assembly;

		internal static Object Instantiate(Object original, bool placed, Vector3 position, Quaternion rotation) {
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			Component sourceComponent = original as Component;
			GameObject source = sourceComponent != null ? sourceComponent.gameObject : original as GameObject;
			if (source == null) {
				Object copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<GameObject> created = new List<GameObject>();
			List<Component> sources = new List<Component>();
			GameObject root = CopyTree(source, null, map, created, sources);
			root.name = source.name + "(Clone)";
			root.transform.localPosition = placed ? position : source.transform.position;
			root.transform.localRotation = placed ? rotation : source.transform.rotation;
			foreach (Component c in sources) CopyComponent(c, (Component)map[c], map);
			foreach (GameObject go in created) {
				Engine.AddObject(go);
				foreach (Component c in go.components) Engine.Register(c);
			}
			// While a scene is being built, Awake waits until the load wakes all objects at its
			// end. This is unlike Unity, where Instantiate calls Awake on the active objects
			// before it returns.
			if (!Engine.building) Engine.AwakeAll(created);
			return sourceComponent != null ? (Object)map[sourceComponent] : root;
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map, List<GameObject> created, List<Component> sources) {
			GameObject go = new GameObject(source.name, false, false);
			go.tag = source.tag;
			go.layer = source.layer;
			go.SetActiveRaw(source.activeSelf);
			Transform t = go.transform;
			t.localPosition = source.transform.localPosition;
			t.localRotation = source.transform.localRotation;
			t.localScale = source.transform.localScale;
			if (parent != null) {
				t.parentTf = parent;
				parent.children.Add(t);
			}
			map[source] = go;
			map[source.transform] = t;
			created.Add(go);
			foreach (Component c in source.components) {
				if (c is Transform) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(copy);
				map[c] = copy;
				sources.Add(c);
			}
			foreach (Transform child in source.transform.children) CopyTree(child.gameObject, t, map, created, sources);
			return go;
		}

		static void CopyComponent(Component source, Component copy, Dictionary<object, object> map) {
			for (Type t = source.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) {
				bool all = t.Assembly == engine;
				foreach (FieldInfo f in t.GetFields(Declared)) {
					if (all || Serialized(f)) f.SetValue(copy, CopyValue(f.GetValue(source), map, all));
				}
			}
			if (source is Behaviour) ((Behaviour)copy).enabled = ((Behaviour)source).enabled;
		}

		static bool Serialized(FieldInfo f) {
			if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
			return SerializableType(f.FieldType, true);
		}

		static bool IsList(Type t) {
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		}

		static bool SerializableType(Type t, bool allowContainer) {
			if (t.IsPrimitive || t.IsEnum || t.IsValueType || t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return allowContainer && t.GetArrayRank() == 1 && SerializableType(t.GetElementType(), false);
			if (IsList(t)) return allowContainer && SerializableType(t.GetGenericArguments()[0], false);
			if (!t.IsClass || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.Assembly == engine) return true;
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && t.Assembly != typeof(object).Assembly;
		}

		static object CopyValue(object value, Dictionary<object, object> map, bool all) {
			if (value == null) return null;
			object done;
			if (value is Object) return map.TryGetValue(value, out done) ? done : value;
			Type t = value.GetType();
			if (t.IsValueType || value is string) return value;
			// A plain object, array or list reached twice in the tree is copied once and shared by
			// both fields. This is unlike Unity's default serialization, which gives each field
			// its own copy.
			if (map.TryGetValue(value, out done)) return done;
			if (t.IsArray && t.GetArrayRank() == 1) {
				Array source = (Array)value;
				Array array = Array.CreateInstance(t.GetElementType(), source.Length);
				map[value] = array;
				for (int i = 0; i < source.Length; i++) array.SetValue(CopyValue(source.GetValue(i), map, all), i);
				return array;
			}
			if (IsList(t)) {
				IList list = (IList)Activator.CreateInstance(t);
				map[value] = list;
				foreach (object item in (IList)value) list.Add(CopyValue(item, map, all));
				return list;
			}
			if (all && value is IDictionary && t.IsGenericType) {
				IDictionary dict = (IDictionary)Activator.CreateInstance(t);
				map[value] = dict;
				foreach (DictionaryEntry entry in (IDictionary)value) dict[entry.Key] = CopyValue(entry.Value, map, all);
				return dict;
			}
			bool inEngine = t.Assembly == engine;
			if (!inEngine && (all || !SerializableType(t, false))) return value;
			object copy = t.GetConstructor(Declared & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			map[value] = copy;
			for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType) {
				foreach (FieldInfo f in bt.GetFields(Declared)) {
					if (inEngine || Serialized(f)) f.SetValue(copy, CopyValue(f.GetValue(value), map, inEngine));
				}
			}
			return copy;
		}
	}
}
