// Stand-in for the game engine's colliders and physics queries (UnityEngine): Physics2D.OverlapPoint over
// box and polygon colliders, Physics.Raycast against box colliders. No simulation.
using System;

namespace UnityEngine
{
	public class Collider : Behaviour
	{
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
	}

	public class Collider2D : Behaviour
	{
		// True when the world point lies inside (tested in the object's local space).
		internal virtual bool Contains(Vector2 point)
		{
			return false;
		}

		internal Vector2 LocalPoint(Vector2 point)
		{
			return transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		public Vector2 center = Vector2.zero;

		public Vector2 offset
		{
			get { return center; }
			set { center = value; }
		}

		internal override bool Contains(Vector2 point)
		{
			Vector2 p = LocalPoint(point) - center;
			return Math.Abs(p.x) <= Math.Abs(size.x) / 2f && Math.Abs(p.y) <= Math.Abs(size.y) / 2f;
		}
	}

	public class PolygonCollider2D : Collider2D
	{
		public Vector2[] points = new Vector2[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
		public Vector2 offset = Vector2.zero;
		// The paths beyond the first are not kept; the stand-in tests the points of path 0.
		public int pathCount = 1;

		internal override bool Contains(Vector2 point)
		{
			Vector2 p = LocalPoint(point) - offset;
			bool inside = false;
			Vector2[] pts = points ?? new Vector2[0];
			for(int i = 0, j = pts.Length - 1; i < pts.Length; j = i++)
			{
				Vector2 a = pts[i], b = pts[j];
				if((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x)
				{
					inside = !inside;
				}
			}
			return inside;
		}
	}

	public struct RaycastHit
	{
		internal Collider m_Collider;
		internal float m_Distance;

		public Transform transform { get { return m_Collider == null ? null : m_Collider.transform; } }
	}

	public static class Physics
	{
		// The nearest enabled BoxCollider on an active object that the ray enters (or starts in).
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach(Object o in Runtime.FindActive(typeof(BoxCollider)))
			{
				BoxCollider box = (BoxCollider)o;
				if(!box.enabled)
				{
					continue;
				}
				Transform t = box.transform;
				Vector3 lo = t.InverseTransformPoint(ray.origin);
				Vector3 ld = t.InverseTransformPoint(ray.origin + ray.direction) - lo;
				float near = 0f, far = maxDistance;
				if(Slab(lo.x, ld.x, box.center.x, box.size.x, ref near, ref far)
					&& Slab(lo.y, ld.y, box.center.y, box.size.y, ref near, ref far)
					&& Slab(lo.z, ld.z, box.center.z, box.size.z, ref near, ref far)
					&& (!found || near < hitInfo.m_Distance))
				{
					found = true;
					hitInfo.m_Collider = box;
					hitInfo.m_Distance = near;
				}
			}
			return found;
		}

		private static bool Slab(float o, float d, float c, float size, ref float near, ref float far)
		{
			float lo = c - Math.Abs(size) / 2f, hi = c + Math.Abs(size) / 2f;
			if(Math.Abs(d) < 1e-9f)
			{
				return o >= lo && o <= hi;
			}
			float t1 = (lo - o) / d, t2 = (hi - o) / d;
			if(t1 > t2)
			{
				float s = t1;
				t1 = t2;
				t2 = s;
			}
			near = Math.Max(near, t1);
			far = Math.Min(far, t2);
			return near <= far;
		}
	}

	public static class Physics2D
	{
		// Of the enabled 2D colliders on active objects that hold the point, the one with the lowest z.
		public static Collider2D OverlapPoint(Vector2 point)
		{
			Collider2D best = null;
			float bestZ = 0f;
			foreach(Object o in Runtime.FindActive(typeof(Collider2D)))
			{
				Collider2D c = (Collider2D)o;
				if(c.enabled && c.Contains(point))
				{
					float z = c.transform.position.z;
					if(best == null || z < bestZ)
					{
						best = c;
						bestZ = z;
					}
				}
			}
			return best;
		}
	}
}
