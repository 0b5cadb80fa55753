// Stand-in for the Unity engine (UnityEngine): Transform, the parent/child hierarchy with real
// position, rotation and scale math in local and world space.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		Transform parentTf;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition { get; set; } = Vector3.zero;
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent { get { return parentTf; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while (t.parentTf != null) t = t.parentTf; return t; } }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, parentTf)) return;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			bool wasActive = gameObject.activeInHierarchy;
			if (parentTf != null) parentTf.children.Remove(this);
			parentTf = p;
			if (p != null) p.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			if (wasActive != gameObject.activeInHierarchy) Engine.ActivationChanged(gameObject, !wasActive);
		}
		static float Div(float a, float b) { return b == 0 ? a : a / b; }

		public Vector3 lossyScale
		{
			get { return parentTf == null ? localScale : Vector3.Scale(parentTf.lossyScale, localScale); }
		}
		public Vector3 position
		{
			get { return parentTf == null ? localPosition : parentTf.TransformPoint(localPosition); }
			set { localPosition = parentTf == null ? value : parentTf.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentTf == null ? localRotation : parentTf.rotation * localRotation; }
			set { localRotation = parentTf == null ? value : Quaternion.Inverse(parentTf.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = localRotation * Vector3.Scale(localScale, p) + localPosition;
			return parentTf == null ? local : parentTf.TransformPoint(local);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 inParent = parentTf == null ? p : parentTf.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(localRotation) * (inParent - localPosition);
			return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
		}

		public void Translate(Vector3 d) { Translate(d, Space.Self); }
		public void Translate(Vector3 d, Space space) { position += space == Space.Self ? rotation * d : d; }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 euler) { Rotate(euler, Space.Self); }
		public void Rotate(Vector3 euler, Space space)
		{
			Quaternion q = Quaternion.Euler(euler);
			if (space == Space.Self) localRotation = localRotation * q; else rotation = q * rotation;
		}
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c && c.name == part);
				if (t == null) return null;
			}
			return t;
		}
		public Transform FindChild(string path) { return Find(path); }

		public new T GetComponentInChildren<T>()
		{
			if (!gameObject.activeInHierarchy) return default(T);
			T c = GetComponent<T>();
			if (c != null && !(c is Behaviour && !((Behaviour)(object)c).enabled)) return c;
			foreach (Transform t in children.ToList())
			{
				c = t.GetComponentInChildren<T>();
				if (c != null) return c;
			}
			return default(T);
		}
		public new T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> all = new List<T>();
			Collect(all, includeInactive);
			return all.ToArray();
		}
		void Collect<T>(List<T> all, bool includeInactive)
		{
			if (!includeInactive && !gameObject.activeInHierarchy) return;
			all.AddRange(gameObject.components.Where(c => c).OfType<T>());
			foreach (Transform t in children.ToList()) t.Collect(all, includeInactive);
		}
	}
}

namespace UnityEngine
{
	// A UI element's rectangle; the engine stand-in keeps it in local units around its position.
	public class RectTransform : Component
	{
		/// <summary>
		/// In Unity, RectTransform is a Transform with anchors and a pivot. Here it is a separate
		/// component: rect starts at a fixed 100 by 30, and anchoredPosition3D only reads and
		/// writes the transform's localPosition.
		/// </summary>
		public Rect rect = new Rect(0, 0, 100, 30);
		public Vector3 anchoredPosition3D { get { return transform.localPosition; } set { transform.localPosition = value; } }
	}

	// Editor drawing: nothing is drawn here.
	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawCube(Vector3 center, Vector3 size) { }
	}
}
