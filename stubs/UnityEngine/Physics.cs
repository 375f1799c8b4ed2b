// Stand-in for Unity's 2D physics as the game uses it: axis-aligned box colliders, contacts sent
// as OnTrigger*2D / OnCollision*2D (Enter, Stay, Exit) each fixed step, Raycast, OnMouseDown and
// OnBecameVisible/Invisible. No forces are simulated: the game moves its objects itself.
// A plain stand-in written for this project, not Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;
		public Rigidbody2D attachedRigidbody => gameObject.GetComponentInParent<Rigidbody2D>();
		/// <summary>
		/// A plain Collider2D reports a zero-size box at its transform's position in this stub,
		/// unlike Unity, which gives the world bounds of the collider's shape.
		/// </summary>
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);
		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				Vector3 c = transform.TransformPoint(offset);
				// Rotation is ignored, so the box stays axis-aligned with its size scaled by
				// lossyScale, whereas Unity turns a box collider with its transform.
				return new Bounds(c, new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0));
			}
		}
	}

	public class Rigidbody2D : Component
	{
		// Forces are not simulated: a push is kept as velocity, which nothing applies.
		public Vector2 velocity;
		public float angularVelocity;
		public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
		/// <summary>
		/// The force is added straight to velocity, ignoring mass, the time step and the point of
		/// application, unlike Unity, which also applies torque when that point is off the centre
		/// of mass.
		/// </summary>
		public void AddForceAtPosition(Vector2 force, Vector2 position) => velocity += force;
	}

	public class Collision2D
	{
		internal Collider2D collider;
		public GameObject gameObject => collider.attachedRigidbody != null ? collider.attachedRigidbody.gameObject : collider.gameObject;
		public Transform transform => gameObject.transform;
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
	}

	public static class Physics2D
	{
		static HashSet<(BoxCollider2D, BoxCollider2D)> touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();
		internal static void Reset() => touching.Clear();

		static List<BoxCollider2D> Live() => World.objects.Where(g => !g.destroyed && g.activeInHierarchy)
			.SelectMany(g => g.GetComponents<BoxCollider2D>()).Where(c => c.enabled).ToList();

		// Compares the boxes that overlap now with the last step and sends Enter, Stay and Exit.
		internal static void Step()
		{
			List<BoxCollider2D> all = Live();
			HashSet<(BoxCollider2D, BoxCollider2D)> now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
			for (int i = 0; i < all.Count; i++)
			{
				Rigidbody2D ri = all[i].attachedRigidbody;
				Bounds bi = all[i].bounds;
				for (int j = i + 1; j < all.Count; j++)
				{
					Rigidbody2D rj = all[j].attachedRigidbody;
					if ((ri == null && rj == null) || ri == rj) continue;
					if (bi.Intersects(all[j].bounds)) now.Add((all[i], all[j]));
				}
			}
			foreach (var pair in now) Contact(pair.Item1, pair.Item2, touching.Contains(pair) ? "Stay" : "Enter");
			foreach (var pair in touching.Where(p => !now.Contains(p)).ToList()) Contact(pair.Item1, pair.Item2, "Exit");
			touching = now;
		}
		static void Contact(BoxCollider2D a, BoxCollider2D b, string phase)
		{
			bool trigger = a.isTrigger || b.isTrigger;
			if (phase != "Exit" && (Object.Dead(a) || Object.Dead(b))) return;
			Deliver(a, b, trigger, phase);
			Deliver(b, a, trigger, phase);
		}
		static void Deliver(BoxCollider2D self, BoxCollider2D other, bool trigger, string phase)
		{
			if (Object.Dead(self)) return;
			object arg = trigger ? (object)other : new Collision2D { collider = other };
			string message = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
			World.SendToObject(self.gameObject, message, arg);
			Rigidbody2D body = self.attachedRigidbody;
			if (body != null && body.gameObject != self.gameObject && !body.gameObject.destroyed) World.SendToObject(body.gameObject, message, arg);
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => Raycast(origin, direction, float.PositiveInfinity, -5);
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) => Raycast(origin, direction, distance, -5);
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			RaycastHit2D best = new RaycastHit2D();
			float nearest = float.PositiveInfinity;
			Vector2 d = direction.normalized;
			foreach (BoxCollider2D c in Live())
			{
				if ((layerMask & 1 << c.gameObject.layer) == 0) continue;
				float t = Enter(c.bounds, origin, d);
				if (t >= 0 && t <= distance && t < nearest) { nearest = t; best = new RaycastHit2D { collider = c, point = origin + d * t }; }
			}
			return best;
		}
		// Distance along the ray at which it enters the box (0 when it starts inside), or -1.
		static float Enter(Bounds b, Vector2 o, Vector2 d)
		{
			float tmin = 0, tmax = float.PositiveInfinity;
			float[] os = { o.x, o.y }, ds = { d.x, d.y }, mins = { b.min.x, b.min.y }, maxs = { b.max.x, b.max.y };
			for (int k = 0; k < 2; k++)
			{
				if (Math.Abs(ds[k]) < 1e-7f) { if (os[k] < mins[k] || os[k] > maxs[k]) return -1; continue; }
				float t1 = (mins[k] - os[k]) / ds[k], t2 = (maxs[k] - os[k]) / ds[k];
				tmin = Math.Max(tmin, Math.Min(t1, t2)); tmax = Math.Min(tmax, Math.Max(t1, t2));
			}
			return tmin <= tmax ? tmin : -1;
		}

		// A press sends OnMouseDown to the collider under the pointer.
		internal static void MousePress()
		{
			Camera cam = Camera.main;
			if (cam == null) return;
			Vector3 p = cam.ScreenToWorldPoint(Input.mousePosition);
			BoxCollider2D hit = Live().LastOrDefault(c => c.bounds.Contains(new Vector3(p.x, p.y, 0)));
			if (hit != null) World.SendToObject(hit.gameObject, "OnMouseDown");
		}

		// Renderers entering or leaving the main camera's view.
		internal static void Visibility()
		{
			Camera cam = Camera.main;
			if (cam == null) return;
			Bounds view = cam.view;
			foreach (Renderer r in World.objects.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.GetComponents<Renderer>()).ToList())
			{
				bool inView = r.enabled && view.Intersects(new Bounds(r.transform.position, r.transform.lossyScale));
				if (inView == r.seen) continue;
				r.seen = inView;
				World.SendToObject(r.gameObject, inView ? "OnBecameVisible" : "OnBecameInvisible");
			}
		}
	}
}
