// Stand-in for the Unity engine: colliders with bounds, trigger contacts, rigidbodies as plain state, raycasts and layers.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Collider : Component {
		public bool enabled { get; set; } = true;
		public bool isTrigger;

		public Bounds bounds {
			get {
				Vector3 center, extents;
				GetBox(out center, out extents);
				return new Bounds(center, extents * 2f);
			}
		}

		internal virtual void GetBox(out Vector3 center, out Vector3 extents) {
			center = transform.position;
			extents = Vector3.zero;
		}

		internal bool Usable {
			get { return !destroyed && enabled && gameObject.InScene && gameObject.activeInHierarchy; }
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override void GetBox(out Vector3 worldCenter, out Vector3 extents) {
			Transform t = transform;
			worldCenter = t.TransformPoint(center);
			Vector3 half = Vector3.Scale(t.lossyScale, size) * 0.5f;
			Quaternion r = t.rotation;
			Vector3 ax = r * new Vector3(half.x, 0f, 0f);
			Vector3 ay = r * new Vector3(0f, half.y, 0f);
			Vector3 az = r * new Vector3(0f, 0f, half.z);
			extents = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
		}
	}

	public class SphereCollider : Collider {
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		internal override void GetBox(out Vector3 worldCenter, out Vector3 extents) {
			Transform t = transform;
			worldCenter = t.TransformPoint(center);
			Vector3 s = t.lossyScale;
			float r = Math.Abs(radius) * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			extents = new Vector3(r, r, r);
		}
	}

	/// <summary>
	/// Only plain fields here: nothing applies gravity, forces or velocity to the body, unlike
	/// Unity, which simulates every non-kinematic Rigidbody.
	/// </summary>
	public class Rigidbody : Component {
		public bool isKinematic;
		public bool useGravity = true;
		public Vector3 velocity;
	}

	public struct RaycastHit {
		public Collider collider;
		public Vector3 point;
		public Vector3 normal;
		public float distance;

		public Transform transform {
			get { return collider == null ? null : collider.transform; }
		}
	}

	public struct LayerMask {
		static string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		static Dictionary<string, int> added = new Dictionary<string, int>();

		int mask;

		public int value {
			get { return mask; }
			set { mask = value; }
		}

		public static implicit operator int(LayerMask m) {
			return m.mask;
		}

		public static implicit operator LayerMask(int i) {
			LayerMask m = new LayerMask();
			m.mask = i;
			return m;
		}

		public static int NameToLayer(string layerName) {
			for (int i = 0; i < builtIn.Length; i++) {
				if (builtIn[i] != "" && builtIn[i] == layerName) return i;
			}
			// Any name that is not built in gets the next free layer from 8 upward, kept until
			// Reset, whereas Unity returns -1 for a layer the project does not define.
			int layer;
			if (!added.TryGetValue(layerName, out layer)) {
				if (8 + added.Count > 31) return -1;
				layer = 8 + added.Count;
				added[layerName] = layer;
			}
			return layer;
		}

		internal static void Reset() {
			added.Clear();
		}
	}

	public class Physics {
		public const int DefaultRaycastLayers = -5;

		class Contact {
			public Collider a;
			public Collider b;
			public bool seen;
		}

		static Dictionary<long, Contact> contacts = new Dictionary<long, Contact>();
		static List<Contact> contactOrder = new List<Contact>();
		static bool[,] ignoredLayers = new bool[32, 32];

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) {
			ignoredLayers[layer1, layer2] = ignore;
			ignoredLayers[layer2, layer1] = ignore;
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction) {
			return RaycastAll(origin, direction, Mathf.Infinity, DefaultRaycastLayers);
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance) {
			return RaycastAll(origin, direction, distance, DefaultRaycastLayers);
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask) {
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 d = direction.normalized;
			if (d == Vector3.zero) return hits.ToArray();
			float[] o = { origin.x, origin.y, origin.z };
			float[] dir = { d.x, d.y, d.z };
			// Each collider is tested as its world axis-aligned bounds, not its real shape as in
			// Unity, and the hit normal is left zero.
			foreach (Collider c in Engine.colliders) {
				if (!c.Usable || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Vector3 center, extents;
				c.GetBox(out center, out extents);
				float[] lo = { center.x - extents.x, center.y - extents.y, center.z - extents.z };
				float[] hi = { center.x + extents.x, center.y + extents.y, center.z + extents.z };
				float near = float.NegativeInfinity;
				float far = float.PositiveInfinity;
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++) {
					if (Math.Abs(dir[i]) < 1e-9f) {
						miss = o[i] < lo[i] || o[i] > hi[i];
						continue;
					}
					float t1 = (lo[i] - o[i]) / dir[i];
					float t2 = (hi[i] - o[i]) / dir[i];
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
					miss = near > far;
				}
				if (miss || near < 0f || near > distance) continue;
				RaycastHit hit = new RaycastHit();
				hit.collider = c;
				hit.distance = near;
				hit.point = origin + d * near;
				hits.Add(hit);
			}
			// Hits come back nearest first, while Unity leaves the order of RaycastAll results
			// undefined.
			hits.Sort((x, y) => x.distance.CompareTo(y.distance));
			return hits.ToArray();
		}

		static long Key(Collider a, Collider b) {
			long x = Math.Min(a.instanceID, b.instanceID);
			long y = Math.Max(a.instanceID, b.instanceID);
			return (x << 32) | y;
		}

		/// <summary>
		/// Pairs come from overlapping world bounds alone and need no Rigidbody on either side,
		/// whereas Unity sends trigger messages only when one of the pair has a Rigidbody.
		/// </summary>
		internal static void UpdateTriggers() {
			List<Collider> live = new List<Collider>();
			bool anyTrigger = false;
			foreach (Collider c in Engine.colliders) {
				if (!c.Usable) continue;
				live.Add(c);
				anyTrigger |= c.isTrigger;
			}
			List<Contact> enters = new List<Contact>();
			List<Contact> stays = new List<Contact>();
			if (anyTrigger) {
				int n = live.Count;
				float[] lo = new float[n * 3];
				float[] hi = new float[n * 3];
				bool[] ready = new bool[n];
				for (int i = 0; i < n; i++) {
					Vector3 center, extents;
					live[i].GetBox(out center, out extents);
					lo[i * 3] = center.x - extents.x;
					lo[i * 3 + 1] = center.y - extents.y;
					lo[i * 3 + 2] = center.z - extents.z;
					hi[i * 3] = center.x + extents.x;
					hi[i * 3 + 1] = center.y + extents.y;
					hi[i * 3 + 2] = center.z + extents.z;
					ready[i] = Engine.Ready(live[i].gameObject);
				}
				for (int i = 0; i < n; i++) {
					if (!live[i].isTrigger) continue;
					int a = i * 3;
					for (int j = 0; j < n; j++) {
						int b = j * 3;
						if (lo[b] >= hi[a] || hi[b] <= lo[a] || lo[b + 1] >= hi[a + 1] || hi[b + 1] <= lo[a + 1] || lo[b + 2] > hi[a + 2] || hi[b + 2] < lo[a + 2]) continue;
						if (i == j || (j < i && live[j].isTrigger) || ignoredLayers[live[i].gameObject.layer, live[j].gameObject.layer]) continue;
						long key = Key(live[i], live[j]);
						Contact contact;
						if (contacts.TryGetValue(key, out contact)) {
							stays.Add(contact);
						} else if (ready[i] && ready[j]) {
							contact = new Contact();
							contact.a = live[i];
							contact.b = live[j];
							contacts[key] = contact;
							contactOrder.Add(contact);
							enters.Add(contact);
						} else {
							continue;
						}
						contact.seen = true;
					}
				}
			}
			List<Contact> exits = new List<Contact>();
			foreach (Contact contact in contactOrder) {
				if (!contact.seen) exits.Add(contact);
				contact.seen = false;
			}
			foreach (Contact contact in exits) {
				contacts.Remove(Key(contact.a, contact.b));
				contactOrder.Remove(contact);
			}
			Send(exits, Engine.TriggerExit);
			Send(enters, Engine.TriggerEnter);
			Send(stays, Engine.TriggerStay);
		}

		static void Send(List<Contact> list, int kind) {
			foreach (Contact contact in list) {
				Engine.SendTrigger(contact.a.gameObject, kind, contact.b);
				Engine.SendTrigger(contact.b.gameObject, kind, contact.a);
			}
		}

		internal static void ForgetDestroyed() {
			foreach (Contact contact in contactOrder.ToArray()) {
				if (contact.a.destroyed || contact.b.destroyed) {
					contacts.Remove(Key(contact.a, contact.b));
					contactOrder.Remove(contact);
				}
			}
		}

		internal static void Reset() {
			contacts.Clear();
			contactOrder.Clear();
			ignoredLayers = new bool[32, 32];
		}
	}
}
