// Stand-in for the Unity engine: Transform, the position, rotation, scale and hierarchy of a GameObject.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component, IEnumerable {
		internal Transform parentTf;
		internal List<Transform> children = new List<Transform>();
		Vector3 localPos = Vector3.zero;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;

		internal Transform() {
		}

		public Vector3 localPosition {
			get { return localPos; }
			set { localPos = value; }
		}

		public Quaternion localRotation {
			get { return localRot; }
			set { localRot = value; }
		}

		public Vector3 localScale {
			get { return localScl; }
			set { localScl = value; }
		}

		/// <summary>
		/// A plain per-axis product of scales, which leaves out how a rotated child under a
		/// non-uniformly scaled parent gets skewed, as Unity's world matrix includes.
		/// </summary>
		public Vector3 lossyScale {
			get { return (object)parentTf == null ? localScl : Vector3.Scale(parentTf.lossyScale, localScl); }
		}

		public Vector3 position {
			get { return (object)parentTf == null ? localPos : parentTf.TransformPoint(localPos); }
			set { localPos = (object)parentTf == null ? value : parentTf.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return (object)parentTf == null ? localRot : parentTf.rotation * localRot; }
			set { localRot = (object)parentTf == null ? value : Quaternion.Inverse(parentTf.rotation) * value; }
		}

		public Vector3 eulerAngles {
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 TransformPoint(Vector3 point) {
			return rotation * Vector3.Scale(lossyScale, point) + position;
		}

		public Vector3 InverseTransformPoint(Vector3 point) {
			return Divide(Quaternion.Inverse(rotation) * (point - position), lossyScale);
		}

		static Vector3 Divide(Vector3 a, Vector3 b) {
			return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
		}

		public Transform parent {
			get { return parentTf; }
			set { SetParent(value); }
		}

		public void SetParent(Transform p) {
			if (ReferenceEquals(p, parentTf)) return;
			for (Transform t = p; (object)t != null; t = t.parentTf) {
				if (ReferenceEquals(t, this)) return;
			}
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			if ((object)parentTf != null) Engine.RemoveRef(parentTf.children, this);
			parentTf = p;
			if ((object)p != null) p.children.Add(this);
			position = pos;
			rotation = rot;
			localScl = (object)p == null ? scale : Divide(scale, p.lossyScale);
			if ((object)p != null && p.gameObject.asset && !gameObject.asset) Engine.MakeAsset(gameObject);
			else if (gameObject.InScene && !Engine.building && gameObject.activeInHierarchy) Engine.AwakeTree(gameObject);
		}

		public Transform root {
			get {
				Transform t = this;
				while ((object)t.parentTf != null) t = t.parentTf;
				return t;
			}
		}

		/// <summary>
		/// A bad index throws the list's ArgumentOutOfRangeException, whereas Unity throws a
		/// UnityException saying the child is out of bounds.
		/// </summary>
		public Transform GetChild(int index) {
			return children[index];
		}

		public Transform Find(string name) {
			Transform t = this;
			foreach (string part in name.Split('/')) {
				Transform found = null;
				foreach (Transform child in t.children) {
					if (child.gameObject.name == part) {
						found = child;
						break;
					}
				}
				if (found == null) return null;
				t = found;
			}
			return t;
		}

		public void Rotate(Vector3 axis, float angle) {
			localRot = localRot * Quaternion.AngleAxis(angle, axis);
		}

		public void Rotate(Vector3 eulerAngles) {
			localRot = localRot * Quaternion.Euler(eulerAngles);
		}

		public IEnumerator GetEnumerator() {
			return children.ToArray().GetEnumerator();
		}
	}
}
