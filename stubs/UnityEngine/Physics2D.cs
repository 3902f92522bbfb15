// Stand-in for the Unity engine: 2D physics for the shapes the game uses (box, circle, polygon).
// World-space shapes follow the Transform (position, rotation, scale). Physics2D.Step() runs once per
// frame from the engine loop: it moves bodies by their velocity and raises OnTriggerEnter2D/Exit2D
// between colliders where one is a trigger and one has a Rigidbody2D, as Unity does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point;
		public float distance;
	}

	/// <summary>A 3D collider: it only holds enabled.</summary>
	public class Collider : Component
	{
		private bool m_IsEnabled = true;
		public bool enabled { get { return m_IsEnabled; } set { m_IsEnabled = value; } }
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float gravityScale = 1f;
		public float mass = 1f;
		public bool isKinematic;
		[NonSerialized] private Vector2 m_Force;

		public void AddForce(Vector2 force)
		{
			if (!isKinematic) m_Force += force;
		}

		/// <summary>One step: gravity and forces change the velocity of a dynamic body; the velocity moves it.</summary>
		internal void Integrate(float dt)
		{
			if (!isKinematic)
			{
				velocity += (Physics2D.gravity * gravityScale + m_Force / mass) * dt;
				m_Force = Vector2.zero;
			}
			if (velocity != Vector2.zero) transform.position += (Vector3)(velocity * dt);
		}
	}

	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;

		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

		internal abstract Shape2D GetShape();

		internal Vector2 World(Vector2 local) { return transform.TransformPoint(local + offset); }

		internal float WorldScale()
		{
			float sx = 1f, sy = 1f;
			for (Transform t = transform; t != null; t = t.parent)
			{
				sx *= t.localScale.x;
				sy *= t.localScale.y;
			}
			return Mathf.Max(Mathf.Abs(sx), Mathf.Abs(sy));
		}

		internal static Vector2[] Box(Vector2 center, Vector2 size)
		{
			Vector2 h = size * 0.5f;
			return new[] { center + new Vector2(-h.x, -h.y), center + new Vector2(h.x, -h.y), center + new Vector2(h.x, h.y), center + new Vector2(-h.x, h.y) };
		}

		/// <summary>The object's sprite rectangle in local units (as adding the collider in Unity outlines an
		/// opaque sprite), or a unit square.</summary>
		internal Vector2[] SpriteBox()
		{
			var sr = GetComponent<SpriteRenderer>();
			if (sr == null || sr.sprite == null) return Box(Vector2.zero, Vector2.one);
			Bounds b = sr.sprite.bounds;
			return Box(b.center, b.size);
		}

		internal Shape2D WorldPolygon(Vector2[] local)
		{
			var w = new Vector2[local.Length];
			for (int i = 0; i < local.Length; i++) w[i] = World(local[i]);
			return Shape2D.Polygon(w);
		}
	}

	public class BoxCollider2D : Collider2D
	{
		/// <summary>Unset, the sprite's rectangle.</summary>
		public Vector2 size;

		internal override Shape2D GetShape()
		{
			return WorldPolygon(size != Vector2.zero ? Box(Vector2.zero, size) : SpriteBox());
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal override Shape2D GetShape()
		{
			return Shape2D.Circle(World(Vector2.zero), radius * WorldScale());
		}
	}

	public class PolygonCollider2D : Collider2D
	{
		/// <summary>Unset, the sprite's rectangle.</summary>
		public Vector2[] points;

		internal override Shape2D GetShape()
		{
			return WorldPolygon(points ?? SpriteBox());
		}
	}

	internal class Shape2D
	{
		public bool circle;
		public Vector2 center;
		public float radius;
		public Vector2[] pts;

		public static Shape2D Circle(Vector2 c, float r) { return new Shape2D { circle = true, center = c, radius = r }; }
		public static Shape2D Polygon(Vector2[] p) { return new Shape2D { pts = p }; }

		private void Edge(int i, out Vector2 a, out Vector2 b) { a = pts[i]; b = pts[(i + 1) % pts.Length]; }

		public bool Contains(Vector2 p)
		{
			if (circle) return (p - center).sqrMagnitude <= radius * radius;
			bool inside = false;
			for (int i = 0, j = pts.Length - 1; i < pts.Length; j = i++)
			{
				if ((pts[i].y > p.y) != (pts[j].y > p.y) &&
					p.x < (pts[j].x - pts[i].x) * (p.y - pts[i].y) / (pts[j].y - pts[i].y) + pts[i].x)
					inside = !inside;
			}
			return inside;
		}

		private static float SegmentDistance(Vector2 p, Vector2 a, Vector2 b)
		{
			Vector2 ab = b - a;
			float len = ab.sqrMagnitude;
			float t = len > 0 ? Mathf.Clamp01(Vector2.Dot(p - a, ab) / len) : 0f;
			return (p - (a + ab * t)).magnitude;
		}

		private static bool SegmentsCross(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
		{
			float d1 = Cross(d - c, a - c), d2 = Cross(d - c, b - c), d3 = Cross(b - a, c - a), d4 = Cross(b - a, d - a);
			if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0))) return true;
			return (d1 == 0 && OnSegment(c, d, a)) || (d2 == 0 && OnSegment(c, d, b)) || (d3 == 0 && OnSegment(a, b, c)) || (d4 == 0 && OnSegment(a, b, d));
		}

		private static bool OnSegment(Vector2 a, Vector2 b, Vector2 p)
		{
			return Mathf.Min(a.x, b.x) <= p.x && p.x <= Mathf.Max(a.x, b.x) && Mathf.Min(a.y, b.y) <= p.y && p.y <= Mathf.Max(a.y, b.y);
		}

		private static float Cross(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }

		public bool OverlapsCircle(Vector2 c, float r)
		{
			if (circle) return (c - center).sqrMagnitude <= (r + radius) * (r + radius);
			if (Contains(c)) return true;
			Vector2 a, b;
			for (int i = 0; i < pts.Length; i++)
			{
				Edge(i, out a, out b);
				if (SegmentDistance(c, a, b) <= r) return true;
			}
			return false;
		}

		public bool Overlaps(Shape2D o)
		{
			if (circle) return o.OverlapsCircle(center, radius);
			if (o.circle) return OverlapsCircle(o.center, o.radius);
			foreach (var p in pts) if (o.Contains(p)) return true;
			foreach (var p in o.pts) if (Contains(p)) return true;
			Vector2 a, b, c, d;
			for (int i = 0; i < pts.Length; i++)
			{
				Edge(i, out a, out b);
				for (int j = 0; j < o.pts.Length; j++)
				{
					o.Edge(j, out c, out d);
					if (SegmentsCross(a, b, c, d)) return true;
				}
			}
			return false;
		}

		/// <summary>Distance along dir (normalized) to the first point of the shape, or -1. A ray starting
		/// inside hits at its start.</summary>
		public float Raycast(Vector2 o, Vector2 dir, float maxDist)
		{
			if (Contains(o)) return 0f;
			float best = -1f;
			if (circle)
			{
				Vector2 m = o - center;
				float b = Vector2.Dot(m, dir), c = m.sqrMagnitude - radius * radius;
				float disc = b * b - c;
				if (disc < 0) return -1f;
				float t = -b - Mathf.Sqrt(disc);
				if (t < 0 || t > maxDist) return -1f;
				return t;
			}
			Vector2 a, e;
			for (int i = 0; i < pts.Length; i++)
			{
				Edge(i, out a, out e);
				Vector2 s = e - a;
				float den = Cross(dir, s);
				if (Mathf.Abs(den) < 1e-9f) continue;
				float t = Cross(a - o, s) / den;
				float u = Cross(a - o, dir) / den;
				if (t < 0 || t > maxDist || u < 0 || u > 1) continue;
				if (best < 0 || t < best) best = t;
			}
			return best;
		}
	}

	public static class Physics2D
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = ~0;

		public static Vector2 gravity = new Vector2(0f, -9.81f);

		/// <summary>Enabled colliders on active objects of the scene (templates are not in it).</summary>
		private static List<Collider2D> SceneColliders(int layerMask)
		{
			var list = new List<Collider2D>();
			foreach (GameObject go in Engine.ActiveSceneObjects())
				foreach (var c in go.GetComponents<Collider2D>())
					if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0) list.Add(c);
			return list;
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			var all = RaycastAll(origin, direction, distance, layerMask);
			return all.Length > 0 ? all[0] : new RaycastHit2D();
		}

		/// <summary>Every collider on the ray, nearest first.</summary>
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			var hits = new List<RaycastHit2D>();
			Vector2 dir = direction.normalized;
			if (dir == Vector2.zero) return hits.ToArray();
			foreach (var c in SceneColliders(layerMask))
			{
				float t = c.GetShape().Raycast(origin, dir, distance);
				if (t < 0) continue;
				hits.Add(new RaycastHit2D { collider = c, point = origin + dir * t, distance = t });
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
		{
			return SceneColliders(layerMask).FindAll(c => c.GetShape().OverlapsCircle(point, radius)).ToArray();
		}

		public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers)
		{
			return SceneColliders(layerMask).FindAll(c => c.GetShape().Contains(point)).ToArray();
		}

		// ---- the step (stand-in only: called once per frame by the engine loop) ----

		private static readonly HashSet<(Collider2D, Collider2D)> s_Touching = new HashSet<(Collider2D, Collider2D)>();

		/// <summary>Stand-in only: moves the bodies, then raises OnTriggerEnter2D for pairs that began to overlap
		/// and OnTriggerExit2D for pairs that stopped (or whose collider went away).</summary>
		public static void Step()
		{
			float dt = Time.fixedDeltaTime;
			foreach (GameObject go in Engine.ActiveSceneObjects())
				foreach (var rb in go.GetComponents<Rigidbody2D>())
					rb.Integrate(dt);

			var cols = SceneColliders(AllLayers);
			var shapes = new Shape2D[cols.Count];
			var bodies = new Rigidbody2D[cols.Count];
			for (int i = 0; i < cols.Count; i++)
			{
				shapes[i] = cols[i].GetShape();
				bodies[i] = cols[i].attachedRigidbody;
			}
			var now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < cols.Count; i++)
			{
				for (int j = i + 1; j < cols.Count; j++)
				{
					if (!cols[i].isTrigger && !cols[j].isTrigger) continue;
					if (bodies[i] == null && bodies[j] == null) continue;
					if (bodies[i] != null && bodies[i] == bodies[j]) continue;
					if (!shapes[i].Overlaps(shapes[j])) continue;
					var key = s_Touching.Contains((cols[j], cols[i])) ? (cols[j], cols[i]) : (cols[i], cols[j]);
					now.Add(key);
				}
			}
			var entered = new List<(Collider2D, Collider2D)>();
			foreach (var k in now) if (!s_Touching.Contains(k)) entered.Add(k);
			var exited = new List<(Collider2D, Collider2D)>();
			foreach (var k in s_Touching) if (!now.Contains(k)) exited.Add(k);
			foreach (var k in exited) s_Touching.Remove(k);
			foreach (var k in entered) s_Touching.Add(k);

			foreach (var k in exited)
			{
				// A collider destroyed or deactivated meanwhile gets no exit, nor sends one (Unity 5).
				if (!Alive(k.Item1) || !Alive(k.Item2)) continue;
				Send(k.Item1, k.Item2, "OnTriggerExit2D");
				Send(k.Item2, k.Item1, "OnTriggerExit2D");
			}
			foreach (var k in entered)
			{
				// An earlier callback of this step may have removed one of the two.
				if (!Alive(k.Item1) || !Alive(k.Item2)) continue;
				Send(k.Item1, k.Item2, "OnTriggerEnter2D");
				Send(k.Item2, k.Item1, "OnTriggerEnter2D");
			}
		}

		private static bool Alive(Collider2D c) { return c != null && c.gameObject.activeInHierarchy; }

		/// <summary>Calls the message on the scripts of the collider's object and of its body's object
		/// (also on disabled scripts, as Unity does for physics messages).</summary>
		private static void Send(Collider2D self, Collider2D other, string message)
		{
			if (!Alive(self)) return;
			var targets = new List<GameObject> { self.gameObject };
			var rb = self.attachedRigidbody;
			if (rb != null && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
			foreach (var go in targets)
			{
				foreach (var mb in go.GetComponents<MonoBehaviour>())
					Engine.SendMessageTo(mb, message, other);
			}
		}
	}
}
