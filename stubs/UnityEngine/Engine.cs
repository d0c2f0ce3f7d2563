// Stand-in for the Unity engine: the internal player loop (messages, coroutines, destroys, scene loads).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	internal static class Engine {
		class Messages {
			public MethodInfo awake, start, update, fixedUpdate, lateUpdate, onGUI, triggerEnter, triggerStay, triggerExit;
		}

		internal const int TriggerEnter = 0;
		internal const int TriggerStay = 1;
		internal const int TriggerExit = 2;

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<GameObject> assets = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Collider> colliders = new List<Collider>();
		internal static List<Camera> cameras = new List<Camera>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Object> pendingDestroy = new List<Object>();
		internal static Dictionary<string, KeyValuePair<string, Action>> scenes = new Dictionary<string, KeyValuePair<string, Action>>(StringComparer.OrdinalIgnoreCase);
		internal static string pendingLevel;
		internal static bool building;
		internal static bool loading;
		internal static bool inFrame;
		static bool inEndOfFrame;
		static double fixedTime;
		internal static string guiText = "";
		internal static bool guiChanged;
		static Dictionary<Type, Messages> messageCache = new Dictionary<Type, Messages>();

		// The texts of the text meshes in the scene, in quotes after the GUI: the only part of the picture that is shown.
		static string WorldText() {
			string text = "";
			HashSet<string> shown = new HashSet<string>();
			foreach (GameObject go in objects) {
				if (go.destroyed || !go.activeInHierarchy) continue;
				TextMesh mesh = go.GetComponent<TextMesh>();
				Renderer renderer = go.GetComponent<Renderer>();
				if (mesh != null && (renderer == null || renderer.enabled) && mesh.text != "" && shown.Add(mesh.text)) text += "  \"" + mesh.text + "\"\n";
			}
			return text;
		}

		internal static void AddObject(GameObject go) {
			objects.Add(go);
		}

		internal static void Register(Component c) {
			if (c is MonoBehaviour) behaviours.Add((MonoBehaviour)c);
			if (c is Collider) colliders.Add((Collider)c);
			if (c is Camera) cameras.Add((Camera)c);
		}

		internal static void RemoveRef<T>(List<T> list, T item) where T : class {
			for (int i = 0; i < list.Count; i++) {
				if (ReferenceEquals(list[i], item)) {
					list.RemoveAt(i);
					return;
				}
			}
		}

		internal static void MakeAsset(GameObject go) {
			go.asset = true;
			assets.Add(go);
			foreach (Transform child in go.transform.children) MakeAsset(child.gameObject);
			Compact();
		}

		internal static void Compact() {
			objects.RemoveAll(g => !g.InScene);
			behaviours.RemoveAll(b => b.destroyed || !b.gameObject.InScene);
			colliders.RemoveAll(c => c.destroyed || !c.gameObject.InScene);
			cameras.RemoveAll(c => c.destroyed || !c.gameObject.InScene);
			assets.RemoveAll(g => g.destroyed);
		}

		static MethodInfo FindMessage(Type type, string name, Type[] args) {
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				MethodInfo m = t.GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly, null, args, null);
				if (m != null) return m;
			}
			return null;
		}

		static Messages MessagesOf(Type type) {
			Messages m;
			if (messageCache.TryGetValue(type, out m)) return m;
			Type[] none = Type.EmptyTypes;
			Type[] collider = new Type[] { typeof(Collider) };
			m = new Messages();
			m.awake = FindMessage(type, "Awake", none);
			m.start = FindMessage(type, "Start", none);
			m.update = FindMessage(type, "Update", none);
			m.fixedUpdate = FindMessage(type, "FixedUpdate", none);
			m.lateUpdate = FindMessage(type, "LateUpdate", none);
			m.onGUI = FindMessage(type, "OnGUI", none);
			m.triggerEnter = FindMessage(type, "OnTriggerEnter", collider);
			m.triggerStay = FindMessage(type, "OnTriggerStay", collider);
			m.triggerExit = FindMessage(type, "OnTriggerExit", collider);
			messageCache[type] = m;
			return m;
		}

		static void Send(MonoBehaviour b, MethodInfo m, object[] args) {
			if (m == null) return;
			object result;
			try {
				result = m.Invoke(b, args);
			} catch (TargetInvocationException e) {
				LogException(e.InnerException);
				return;
			}
			IEnumerator routine = result as IEnumerator;
			if (routine != null) StartCoroutine(b, routine, null);
		}

		internal static void LogException(Exception e) {
			string text = e.GetType().Name + ": " + e.Message;
			if (e.StackTrace != null) {
				int count = 0;
				foreach (string line in e.StackTrace.Split('\n')) {
					// At most four stack lines are kept, cut at the first reflection or Engine
					// frame. This is unlike Unity, which logs the exception's whole stack trace.
					if (count == 4 || line.Contains("System.Reflection.") || line.Contains("UnityEngine.Engine.")) break;
					text += "\n  " + line.Trim();
					count++;
				}
			}
			Debug.LogError(text);
		}

		internal static void AwakeComponent(Component c) {
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || b.awoken || !b.gameObject.InScene || !b.gameObject.activeInHierarchy) return;
			b.awoken = true;
			Send(b, MessagesOf(b.GetType()).awake, null);
		}

		static void CollectTree(GameObject go, List<GameObject> list) {
			if (!go.activeSelf || go.destroyed) return;
			list.Add(go);
			foreach (Transform child in go.transform.children) CollectTree(child.gameObject, list);
		}

		internal static void AwakeTree(GameObject go) {
			if (building || !go.InScene || !go.activeInHierarchy) return;
			List<GameObject> list = new List<GameObject>();
			CollectTree(go, list);
			foreach (GameObject g in list) {
				foreach (Component c in g.components.ToArray()) AwakeComponent(c);
			}
		}

		internal static void AwakeAll(List<GameObject> list) {
			foreach (GameObject g in list) {
				if (!g.InScene || !g.activeInHierarchy) continue;
				foreach (Component c in g.components.ToArray()) AwakeComponent(c);
			}
		}

		internal static void StopTreeCoroutines(GameObject go) {
			// The go argument is not used here. Every unfinished coroutine whose owner is in an
			// inactive hierarchy is marked done, whichever object was deactivated.
			foreach (Coroutine c in coroutines) {
				if (!c.done && !c.owner.gameObject.activeInHierarchy) c.done = true;
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine, string methodName) {
			if (routine == null) return null;
			if (!b.gameObject.InScene || !b.gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + b.gameObject.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine();
			c.owner = b;
			c.methodName = methodName;
			c.stack.Add(routine);
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour b, string methodName) {
			foreach (Coroutine c in coroutines) {
				if (ReferenceEquals(c.owner, b) && (methodName == null || c.methodName == methodName)) c.done = true;
			}
		}

		static bool Alive(Coroutine c) {
			return !c.done && !c.owner.destroyed && c.owner.gameObject.InScene && c.owner.gameObject.activeInHierarchy;
		}

		static void Step(Coroutine c) {
			while (!c.done) {
				IEnumerator e = c.stack[c.stack.Count - 1];
				bool more;
				try {
					more = e.MoveNext();
				} catch (Exception ex) {
					LogException(ex);
					Finish(c);
					return;
				}
				if (c.done) return;
				if (!more) {
					c.stack.RemoveAt(c.stack.Count - 1);
					if (c.stack.Count == 0) {
						Finish(c);
						return;
					}
					continue;
				}
				object y = e.Current;
				c.waitFor = y;
				c.resumeFrame = Time.frameCount + 1;
				if (y is WaitForSeconds) {
					c.resumeTime = Time.timeD + ((WaitForSeconds)y).seconds;
				} else if (y is WaitForEndOfFrame) {
					c.resumeFrame = inEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
				} else if (y is Coroutine) {
					Coroutine other = (Coroutine)y;
					if (other.done) continue;
					c.waitingOn = other;
					other.waiters.Add(c);
				} else if (y is IEnumerator && !(y is WWW)) {
					c.stack.Add((IEnumerator)y);
					continue;
				}
				return;
			}
		}

		static void Finish(Coroutine c) {
			c.done = true;
			foreach (Coroutine w in c.waiters.ToArray()) {
				if (ReferenceEquals(w.waitingOn, c) && Alive(w)) {
					w.waitingOn = null;
					Step(w);
				}
			}
		}

		static void RunCoroutines() {
			foreach (Coroutine c in coroutines.ToArray()) {
				if (c.done) continue;
				if (!Alive(c)) {
					c.done = true;
					continue;
				}
				if (c.waitingOn != null) {
					if (!c.waitingOn.done) continue;
					c.waitingOn = null;
				} else {
					if (c.waitFor is WaitForEndOfFrame || Time.frameCount < c.resumeFrame) continue;
					if (c.waitFor is WaitForSeconds && (Time.timeScale == 0f || Time.timeD < c.resumeTime - 1e-5)) continue;
				}
				Step(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		static void RunEndOfFrame() {
			inEndOfFrame = true;
			foreach (Coroutine c in coroutines.ToArray()) {
				if (!(c.waitFor is WaitForEndOfFrame) || c.waitingOn != null || c.resumeFrame > Time.frameCount) continue;
				if (Alive(c)) Step(c);
				else c.done = true;
			}
			inEndOfFrame = false;
			coroutines.RemoveAll(c => c.done);
		}

		static bool Runs(MonoBehaviour b) {
			return !b.destroyed && b.started && b.enabled && b.gameObject.InScene && b.gameObject.activeInHierarchy;
		}

		static void RunStarts() {
			foreach (MonoBehaviour b in behaviours.ToArray()) {
				if (b.destroyed || b.started || !b.awoken || !b.enabled || !b.gameObject.InScene || !b.gameObject.activeInHierarchy) continue;
				if (pendingDestroy.Contains(b) || pendingDestroy.Contains(b.gameObject)) continue;
				b.started = true;
				Send(b, MessagesOf(b.GetType()).start, null);
			}
		}

		static void RunPass(Func<Messages, MethodInfo> pick) {
			foreach (MonoBehaviour b in behaviours.ToArray()) {
				MethodInfo m = pick(MessagesOf(b.GetType()));
				if (m != null && Runs(b)) Send(b, m, null);
			}
		}

		internal static bool Ready(GameObject go) {
			foreach (Component c in go.components) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && !b.started && b.enabled) return false;
			}
			return true;
		}

		internal static void SendTrigger(GameObject go, int kind, Collider other) {
			object[] args = new object[] { other };
			foreach (Component c in go.components.ToArray()) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || !Runs(b)) continue;
				Messages m = MessagesOf(b.GetType());
				Send(b, kind == TriggerEnter ? m.triggerEnter : kind == TriggerStay ? m.triggerStay : m.triggerExit, args);
			}
		}

		internal static void Destroy(Object obj) {
			if (Object.IsNull(obj)) return;
			pendingDestroy.Add(obj);
		}

		static void DestroyTree(GameObject go) {
			go.destroyed = true;
			foreach (Component c in go.components) c.destroyed = true;
			foreach (Transform child in go.transform.children) DestroyTree(child.gameObject);
		}

		static void DestroyNow(Object obj) {
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			Component c = obj as Component;
			if ((c != null && (object)c.gameObject != null && c.gameObject.asset) || (go != null && go.asset)) {
				Debug.LogError("Destroying assets is not permitted to avoid data loss.");
				return;
			}
			if (go != null) {
				DestroyTree(go);
				Transform parent = go.transform.parentTf;
				if ((object)parent != null) RemoveRef(parent.children, go.transform);
			} else if (c is Transform) {
				Debug.LogError("Can't destroy Transform component of '" + c.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
			} else if (c != null) {
				c.destroyed = true;
				if ((object)c.gameObject != null) RemoveRef(c.gameObject.components, c);
			} else {
				obj.destroyed = true;
			}
		}

		internal static void ProcessDestroys() {
			if (pendingDestroy.Count == 0) return;
			Object[] list = pendingDestroy.ToArray();
			pendingDestroy.Clear();
			foreach (Object obj in list) DestroyNow(obj);
			Compact();
			Physics.ForgetDestroyed();
		}

		internal static void LoadLevel(string name) {
			if (inFrame || loading) pendingLevel = name;
			else LoadScene(name);
		}

		internal static void LoadScene(string name) {
			KeyValuePair<string, Action> scene;
			if (name == null || !scenes.TryGetValue(name, out scene)) {
				Debug.LogError("Scene '" + name + "' is not in the scene table");
				return;
			}
			loading = true;
			foreach (GameObject go in objects.ToArray()) {
				if (go.InScene && (object)go.transform.parentTf == null && !go.kept) DestroyTree(go);
			}
			Compact();
			Physics.ForgetDestroyed();
			Application.loadedLevelName = scene.Key;
			Debug.Log("Loaded scene " + scene.Key);
			building = true;
			try {
				scene.Value();
			} catch (Exception e) {
				LogException(e);
			} finally {
				building = false;
			}
			AwakeAll(new List<GameObject>(objects));
			ProcessDestroys();
			loading = false;
		}

		internal static void RunFrame() {
			inFrame = true;
			Time.Advance();
			Input.NewFrame();
			RunStarts();
			fixedTime += Time.deltaTime;
			float frameDelta = Time.deltaTime;
			for (int i = 0; i < 4 && fixedTime >= Time.fixedDeltaTime - 1e-6; i++) {
				fixedTime -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				RunPass(m => m.fixedUpdate);
			}
			Time.deltaTime = frameDelta;
			RunPass(m => m.update);
			RunCoroutines();
			RunPass(m => m.lateUpdate);
			// Trigger messages go out once a frame, after LateUpdate. This is unlike Unity, which
			// sends them from its fixed-rate physics step before Update.
			Physics.UpdateTriggers();
			GUI.BeginFrame();
			RunPass(m => { GUI.color = Color.white; return m.onGUI; }); //each OnGUI starts with the GUI colour reset, as in Unity
			string text = GUI.EndFrame() + WorldText();
			guiChanged = text != guiText;
			guiText = text;
			RunEndOfFrame();
			ProcessDestroys();
			inFrame = false;
			if (pendingLevel != null) {
				string level = pendingLevel;
				pendingLevel = null;
				LoadScene(level);
			}
		}

		internal static void Reset() {
			foreach (GameObject go in objects) DestroyTree(go);
			foreach (GameObject go in assets) DestroyTree(go);
			objects.Clear();
			assets.Clear();
			behaviours.Clear();
			colliders.Clear();
			cameras.Clear();
			coroutines.Clear();
			pendingDestroy.Clear();
			scenes.Clear();
			pendingLevel = null;
			building = false;
			loading = false;
			inFrame = false;
			inEndOfFrame = false;
			fixedTime = 0;
			guiText = "";
			guiChanged = false;
			Physics.Reset();
			LayerMask.Reset();
			Resources.Reset();
			Input.Reset();
			Time.Reset();
			Application.Reset();
		}
	}
}
