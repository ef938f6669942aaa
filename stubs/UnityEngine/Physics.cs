// Stands in for the Unity 3.x engine: Physics raycasts and colliders. Every collider is taken as a box in world space.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true, isTrigger;

		// The collider's box in its object's local space.
		internal virtual Bounds LocalBox { get { return new Bounds(Vector3.zero, Vector3.one); } }

		public Bounds bounds
		{
			get
			{
				Bounds local = LocalBox, b = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
				Vector3 e = local.extents;
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				return b;
			}
		}

		// Slab test against the box with its axes turned by the transform's rotation and scaled by its lossyScale.
		public bool Raycast(Ray ray, out RaycastHit hit, float distance)
		{
			hit = new RaycastHit();
			Bounds local = LocalBox;
			Quaternion rot = transform.rotation;
			Vector3 scale = transform.lossyScale, c = transform.position + rot * Vector3.Scale(local.center, scale) - ray.origin;
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			Vector3 normal = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				Vector3 axis = Vector3.zero;
				axis[i] = 1f;
				axis = rot * axis;
				float h = Mathf.Abs(local.extents[i] * scale[i]), e = Vector3.Dot(axis, c), f = Vector3.Dot(axis, ray.direction);
				if (Mathf.Abs(f) < 1e-6f)
				{
					if (-e - h > 0f || -e + h < 0f) return false;
					continue;
				}
				float t1 = (e + h) / f, t2 = (e - h) / f;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				if (t1 > tMin) { tMin = t1; normal = f > 0 ? -axis : axis; }
				if (t2 < tMax) tMax = t2;
				if (tMin > tMax || tMax < 0f) return false;
			}
			// A ray that starts inside the box hits it at distance 0 here, while Unity does not
			// report colliders that contain the ray's origin.
			float d = tMin >= 0f ? tMin : 0f;
			if (d > distance) return false;
			hit.distance = d;
			hit.point = ray.GetPoint(d);
			hit.normal = normal;
			hit.collider = this;
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		internal override Bounds LocalBox { get { return new Bounds(center, size); } }
	}

	/// <summary>
	/// This keeps the base unit box and ignores sharedMesh, where Unity tests against the mesh
	/// itself.
	/// </summary>
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;

		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider c = (Collider)o;
				RaycastHit hit;
				if (c.enabled && c.gameObject.active && ((1 << c.gameObject.layer) & layerMask) != 0 && c.Raycast(ray, out hit, distance))
					hits.Add(hit);
			}
			return hits.ToArray();
		}
		public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, Mathf.Infinity, DefaultRaycastLayers); }
		public static RaycastHit[] RaycastAll(Ray ray, float distance) { return RaycastAll(ray, distance, DefaultRaycastLayers); }

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool any = false;
			foreach (RaycastHit h in RaycastAll(ray, distance, layerMask))
				if (!any || h.distance < hitInfo.distance) { hitInfo = h; any = true; }
			return any;
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, float distance, int layerMask) { RaycastHit h; return Raycast(ray, out h, distance, layerMask); }
		public static bool Raycast(Ray ray, float distance) { RaycastHit h; return Raycast(ray, out h, distance, DefaultRaycastLayers); }
	}
}
