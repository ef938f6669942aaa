// Stands in for the Unity 3.x engine: Transform (hierarchy, local and world pose).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = new Quaternion(0f, 0f, 0f, 1f);
		public Vector3 localScale = new Vector3(1f, 1f, 1f);

		public Vector3 position
		{
			get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return _parent == null ? localRotation : Mul(_parent.rotation, localRotation); }
			set { localRotation = _parent == null ? value : Mul(Inv(_parent.rotation), value); }
		}
		public Vector3 eulerAngles { get { return ToEuler(rotation); } set { rotation = Euler(value); } }
		public Vector3 localEulerAngles { get { return ToEuler(localRotation); } set { localRotation = Euler(value); } }
		/// <summary>
		/// This is the product of the local scales along the chain, ignoring rotations. Unity's
		/// value also accounts for rotations, so the two can differ when a rotated child sits under
		/// a non-uniformly scaled parent.
		/// </summary>
		public Vector3 lossyScale { get { return _parent == null ? localScale : Scale(_parent.lossyScale, localScale); } }
		public Vector3 up { get { return Rot(rotation, new Vector3(0f, 1f, 0f)); } set { rotation = FromTo(new Vector3(0f, 1f, 0f), value); } }
		public Vector3 right { get { return Rot(rotation, new Vector3(1f, 0f, 0f)); } set { rotation = FromTo(new Vector3(1f, 0f, 0f), value); } }
		public Vector3 forward { get { return Rot(rotation, new Vector3(0f, 0f, 1f)); } set { rotation = FromTo(new Vector3(0f, 0f, 1f), value); } }

		public Transform parent
		{
			get { return _parent; }
			set
			{
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				if (_parent != null) _parent.children.Remove(this);
				_parent = value;
				if (value != null) value.children.Add(this);
				position = p; rotation = r;
				localScale = value == null ? s : Div(s, value.lossyScale);
			}
		}
		public Transform root { get { return _parent == null ? this : _parent.root; } }
		public int childCount { get { return children.Count; } }
		public int GetChildCount() { return children.Count; }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
		public bool IsChildOf(Transform p) { return this == p || (_parent != null && _parent.IsChildOf(p)); }

		public Transform FindChild(string name) { return Find(name); }
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.children)
					if (c.gameObject.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 q = localPosition + Rot(localRotation, Scale(localScale, p));
			return _parent == null ? q : _parent.TransformPoint(q);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = _parent == null ? p : _parent.InverseTransformPoint(p);
			return Div(Rot(Inv(localRotation), q - localPosition), localScale);
		}

		static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z); }
		static Quaternion Inv(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }
		static Quaternion Mul(Quaternion a, Quaternion b)
		{
			return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}
		static Vector3 Rot(Quaternion q, Vector3 v)
		{
			Quaternion r = Mul(Mul(q, new Quaternion(v.x, v.y, v.z, 0f)), Inv(q));
			return new Vector3(r.x, r.y, r.z);
		}
		// Unity's order: z, then x, then y.
		static Quaternion Euler(Vector3 e)
		{
			double d = Math.PI / 360.0;
			var qx = new Quaternion((float)Math.Sin(e.x * d), 0f, 0f, (float)Math.Cos(e.x * d));
			var qy = new Quaternion(0f, (float)Math.Sin(e.y * d), 0f, (float)Math.Cos(e.y * d));
			var qz = new Quaternion(0f, 0f, (float)Math.Sin(e.z * d), (float)Math.Cos(e.z * d));
			return Mul(Mul(qy, qx), qz);
		}
		static Vector3 ToEuler(Quaternion q)
		{
			double x = Math.Asin(Math.Max(-1.0, Math.Min(1.0, -2.0 * (q.y * q.z - q.w * q.x))));
			double y = Math.Atan2(2.0 * (q.x * q.z + q.w * q.y), 1.0 - 2.0 * (q.x * q.x + q.y * q.y));
			double z = Math.Atan2(2.0 * (q.x * q.y + q.w * q.z), 1.0 - 2.0 * (q.x * q.x + q.z * q.z));
			return new Vector3(Deg(x), Deg(y), Deg(z));
		}
		static float Deg(double r) { double d = r * 180.0 / Math.PI; return (float)(d < 0 ? d + 360.0 : d); }
		static Quaternion FromTo(Vector3 a, Vector3 b)
		{
			double lb = Math.Sqrt(b.x * b.x + b.y * b.y + b.z * b.z);
			if (lb == 0) return new Quaternion(0f, 0f, 0f, 1f);
			var n = new Vector3((float)(b.x / lb), (float)(b.y / lb), (float)(b.z / lb));
			var c = new Vector3(a.y * n.z - a.z * n.y, a.z * n.x - a.x * n.z, a.x * n.y - a.y * n.x);
			double w = 1.0 + a.x * n.x + a.y * n.y + a.z * n.z;
			if (w < 1e-6) return a.x != 0f ? new Quaternion(0f, 0f, 1f, 0f) : new Quaternion(1f, 0f, 0f, 0f);
			double l = Math.Sqrt(c.x * c.x + c.y * c.y + c.z * c.z + w * w);
			return new Quaternion((float)(c.x / l), (float)(c.y / l), (float)(c.z / l), (float)(w / l));
		}
	}
}
