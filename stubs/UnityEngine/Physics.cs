// Stand-in of the Unity engine: colliders, layers and ray casts. There is no physics simulation: a ray
// cast tests the ray against the world-space boxes and spheres of the enabled colliders on active
// objects (rotation is not taken into account), nearest first.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Ray casts work without a physics scene: each enabled collider whose layer bit is in the mask
	/// tests itself against the ray through Intersect, and RaycastAll gathers and sorts the hits by
	/// distance, whereas Unity returns RaycastAll hits in no set order.
	/// </summary>
	public struct LayerMask
	{
		int mask;

		public static implicit operator int(LayerMask m) { return m.mask; }

		public static implicit operator LayerMask(int i)
		{
			LayerMask m;
			m.mask = i;
			return m;
		}

		static readonly string[] builtInLayers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water" };

		/// <summary>Unity's built-in layers; a layer that the project settings would name is not known here (-1).</summary>
		public static int NameToLayer(string layerName) { return System.Array.IndexOf(builtInLayers, layerName); }
	}

	public struct RaycastHit
	{
		public Collider collider;
		/// <summary>
		/// Unity's RaycastHit.distance is public; here it is internal, so code outside this
		/// assembly cannot read it.
		/// </summary>
		internal float distance;
	}

	public class Collider : Component
	{
		public bool enabled = true;

		internal virtual bool Intersect(Ray ray, out float distance)
		{
			distance = 0f;
			return false;
		}
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override bool Intersect(Ray ray, out float distance)
		{
			Vector3 c = transform.TransformPoint(center);
			Vector3 s = transform.TransformPoint(center + size * 0.5f) - transform.TransformPoint(center - size * 0.5f);
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			distance = 0f;
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] mid = { c.x, c.y, c.z }, half = { Mathf.Abs(s.x) * 0.5f, Mathf.Abs(s.y) * 0.5f, Mathf.Abs(s.z) * 0.5f };
			for (int axis = 0; axis < 3; axis++)
			{
				float min = mid[axis] - half[axis], max = mid[axis] + half[axis];
				if (Mathf.Abs(d[axis]) < 1e-8f)
				{
					if (o[axis] < min || o[axis] > max)
						return false;
					continue;
				}
				float t1 = (min - o[axis]) / d[axis], t2 = (max - o[axis]) / d[axis];
				near = Mathf.Max(near, Mathf.Min(t1, t2));
				far = Mathf.Min(far, Mathf.Max(t1, t2));
			}
			if (near > far || far < 0f)
				return false;
			distance = Mathf.Max(near, 0f);
			return true;
		}
	}

	public sealed class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		internal override bool Intersect(Ray ray, out float distance)
		{
			Vector3 c = transform.TransformPoint(center);
			// The radius is scaled by the largest local scale axis only, while Unity uses the
			// world scale, so a scaled parent grows a Unity sphere but not this one.
			float r = radius * Mathf.Max(Mathf.Abs(transform.localScale.x), Mathf.Max(Mathf.Abs(transform.localScale.y), Mathf.Abs(transform.localScale.z)));
			Vector3 oc = ray.origin - c;
			float b = Vector3.Dot(oc, ray.direction), q = Vector3.Dot(oc, oc) - r * r;
			float disc = b * b - q;
			distance = 0f;
			if (disc < 0f)
				return false;
			float t = -b - Mathf.Sqrt(disc);
			if (t < 0f)
				t = -b + Mathf.Sqrt(disc);
			distance = Mathf.Max(t, 0f);
			return t >= 0f;
		}
	}

	public static class Physics
	{
		const int DefaultRaycastLayers = ~(1 << 2);

		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider c = (Collider)o;
				float d;
				if (c.enabled && ((1 << c.gameObject.layer) & layerMask) != 0 && c.Intersect(ray, out d) && d <= distance)
				{
					RaycastHit hit;
					hit.collider = c;
					hit.distance = d;
					hits.Add(hit);
				}
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			RaycastHit[] hits = RaycastAll(ray, float.PositiveInfinity, DefaultRaycastLayers);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
		{
			return Raycast(new Ray(origin, direction), out hitInfo);
		}
	}
}
