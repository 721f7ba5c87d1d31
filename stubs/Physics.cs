// Stands in for Unity's physics: colliders as plain shapes (box, sphere; capsule, mesh and character controller as
// their bounds), Raycast, trigger enter/stay/exit by overlap each fixed step,
// OnCollisionEnter for moving rigidbodies (stopped by what lies on their path in a step, as continuous collision detection),
// Rigidbody (falls with gravity onto what is below) and CharacterController.Move.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public struct RaycastHit
	{
		internal Collider m_Collider;
		public Vector3 point { get; set; }
		public float distance { get; set; }
		public Collider collider => m_Collider;
		public Transform transform { get { Rigidbody rb = m_Collider != null ? m_Collider.attachedRigidbody : null; return rb != null ? rb.transform : m_Collider != null ? m_Collider.transform : null; } }
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
	}

	public class Collision
	{
		internal Collider m_Other;
		internal ContactPoint[] m_Contacts;
		public Collider collider => m_Other;
		public GameObject gameObject => m_Other.gameObject;
		public Transform transform => m_Other.transform;
		public ContactPoint[] contacts => m_Contacts;
	}

	public class Collider : Component
	{
		bool m_Enabled = true;
		public bool enabled { get => m_Enabled; set => m_Enabled = value; }
		public bool isTrigger;
		public Rigidbody attachedRigidbody
		{
			get { for (Transform t = transform; t != null; t = t.parent) { Rigidbody rb = t.gameObject.GetComponent<Rigidbody>(); if (rb != null) return rb; } return null; }
		}
		internal bool Live => m_Enabled && !m_Destroyed && gameObject.activeInHierarchy;
		// local box of the shape (centre, size)
		internal virtual Vector3 LocalCenter => Vector3.zero;
		internal virtual Vector3 LocalSize => Vector3.one;
		public Bounds bounds
		{
			get
			{
				Vector3 c = LocalCenter, e = LocalSize * 0.5f;
				var b = new Bounds(transform.TransformPoint(c), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				return b;
			}
		}
		// the ray in the shape's own space, so boxes keep their rotation
		internal virtual bool Cast(Ray ray, float max, out RaycastHit hit)
		{
			hit = default;
			Vector3 o = transform.InverseTransformPoint(ray.origin), far = transform.InverseTransformPoint(ray.origin + ray.direction);
			var local = new Ray(o, far - o);
			Bounds box = new Bounds(LocalCenter, LocalSize);
			// as in Unity, a ray that starts inside a collider does not detect it
			if (o.x > box.min.x && o.x < box.max.x && o.y > box.min.y && o.y < box.max.y && o.z > box.min.z && o.z < box.max.z) return false;
			if (!box.IntersectRay(local, out float d)) return false;
			Vector3 p = transform.TransformPoint(local.GetPoint(d));
			float dist = Vector3.Distance(ray.origin, p);
			if (dist > max) return false;
			hit = new RaycastHit { m_Collider = this, point = p, distance = dist };
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override Vector3 LocalCenter => center;
		internal override Vector3 LocalSize => size;
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal override Vector3 LocalCenter => center;
		internal override Vector3 LocalSize => Vector3.one * radius * 2f;
		float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }
		internal override bool Cast(Ray ray, float max, out RaycastHit hit)
		{
			hit = default;
			Vector3 c = transform.TransformPoint(center), oc = ray.origin - c;
			float r = WorldRadius, b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r;
			if (q > 0f && b > 0f) return false;
			float disc = b * b - q;
			if (disc < 0f) return false;
			float d = Mathf.Max(0f, -b - Mathf.Sqrt(disc));
			if (d > max) return false;
			Vector3 p = ray.GetPoint(d);
			hit = new RaycastHit { m_Collider = this, point = p, distance = d };
			return true;
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;
		internal override Vector3 LocalCenter => center;
		internal override Vector3 LocalSize { get { Vector3 s = Vector3.one * radius * 2f; s[direction] = Mathf.Max(height, radius * 2f); return s; } }
	}

	public class CharacterController : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		public float skinWidth = 0.08f;
		public bool isGrounded { get; private set; }
		internal override Vector3 LocalCenter => center;
		internal override Vector3 LocalSize => new Vector3(radius * 2f, Mathf.Max(height, radius * 2f), radius * 2f);

		// moves the transform; a downward move stops on the first solid collider below (the ground)
		public CollisionFlags Move(Vector3 motion)
		{
			Transform t = transform;
			t.position += new Vector3(motion.x, 0f, motion.z);
			float dy = Physics.Fall(this, motion.y, skinWidth, out bool grounded);
			t.position += Vector3.up * dy;
			isGrounded = grounded;
			return grounded ? CollisionFlags.Below : CollisionFlags.None;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool useGravity = true;
		public bool isKinematic;
		public bool freezeRotation;
		internal bool m_Moved;
		internal Vector3? m_From;   // where it stood before this fixed step's FixedUpdate: its path starts there
		public void MovePosition(Vector3 p) { transform.position = p; m_Moved = true; }
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
		internal static readonly List<Collider> s_Colliders = new List<Collider>();
		// pairs touching in the last step: (a, b) with a the trigger (or the moving body for collisions)
		internal static readonly HashSet<(Collider, Collider)> s_Contacts = new HashSet<(Collider, Collider)>();

		// triggers are hit too (Unity's default)
		static bool Hits(Collider c, int mask) => c.Live && ((1 << c.gameObject.layer) & mask) != 0;

		static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			var hits = new List<RaycastHit>();
			foreach (Collider c in s_Colliders.ToArray())
				if (Hits(c, layerMask) && c.Cast(ray, maxDistance, out RaycastHit h)) hits.Add(h);
			return hits.OrderBy(h => h.distance).ToArray();
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit[] all = RaycastAll(ray, maxDistance, layerMask);
			hitInfo = all.Length > 0 ? all[0] : default;
			return all.Length > 0;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
			Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);

		// how far a body may move by dy (downward moves stop on the first solid collider under its bounds)
		internal static float Fall(Collider self, float dy, float skin, out bool grounded)
		{
			grounded = false;
			if (dy > 0f) return dy;
			Bounds b = self.bounds;
			float toFeet = b.extents.y, reach = toFeet - dy + skin, best = float.MaxValue;
			Transform root = self.attachedRigidbody != null ? self.attachedRigidbody.transform : self.transform;
			foreach (Collider c in s_Colliders.ToArray())
			{
				if (!c.Live || c.isTrigger || c.transform.IsChildOf(root)) continue;
				if (c.Cast(new Ray(b.center, Vector3.down), reach, out RaycastHit h) && h.distance < best) best = h.distance;
			}
			if (best == float.MaxValue) return dy;
			float gap = best - toFeet;      // from the feet down to the ground
			grounded = gap + dy <= skin;
			return Mathf.Max(dy, -gap);
		}

		// before FixedUpdate: where each body starts its path this step
		internal static void MarkPaths()
		{
			foreach (Collider c in s_Colliders) { Rigidbody rb = c.attachedRigidbody; if (rb != null) rb.m_From = rb.transform.position; }
		}

		// how far a body goes along its path before it meets a solid collider there (continuous collision detection);
		// one that came onto it since the last step (and still holds it) meets it where it stands
		static float Reach(Collider self, Rigidbody rb, Vector3 path)
		{
			Bounds b = self.bounds, start = new Bounds(b.center - path, b.size);
			var ray = new Ray(start.center, path);
			float reach = path.magnitude;
			foreach (Collider c in s_Colliders)
			{
				if (!c.Live || c.isTrigger || c.attachedRigidbody == rb) continue;
				Bounds cb = c.bounds;
				if (start.Intersects(cb) && b.Intersects(cb) && !s_Contacts.Contains((self, c)) && !s_Contacts.Contains((c, self))) return 0f;
				if (new Bounds(cb.center, cb.size + b.size).IntersectRay(ray, out float d) && d > 0f && d + 0.01f < reach) reach = d + 0.01f;
			}
			return reach;
		}

		static bool Moves(Collider c) => c.attachedRigidbody != null || c is CharacterController;

		// one fixed step: bodies move, then trigger and collision messages by overlap of world bounds
		internal static void Step()
		{
			float dt = Time.fixedDeltaTime;
			var moved = new HashSet<Rigidbody>();
			foreach (Collider c in s_Colliders.ToArray())
			{
				Rigidbody rb = c.GetComponent<Rigidbody>();
				if (rb == null || !c.Live || rb.isKinematic || !moved.Add(rb)) continue;
				if (rb.useGravity) rb.velocity += gravity * dt;
				Vector3 step = rb.velocity * dt;
				rb.transform.position += new Vector3(step.x, 0f, step.z);
				float dy = Fall(c, step.y, 0.01f, out bool grounded);
				rb.transform.position += Vector3.up * dy;
				if (grounded && rb.velocity.y < 0f) rb.velocity = new Vector3(rb.velocity.x, 0f, rb.velocity.z);
				Vector3 path = rb.transform.position - (rb.m_From ?? rb.transform.position);
				if (path != Vector3.zero) rb.transform.position = rb.m_From.Value + path.normalized * Reach(c, rb, path);
			}
			Collider[] live = s_Colliders.Where(c => c.Live).ToArray();
			var bounds = live.ToDictionary(c => c, c => c.bounds);
			var now = new HashSet<(Collider, Collider)>();
			foreach (Collider a in live)
			{
				if (!Moves(a)) continue;
				Bounds ab = bounds[a];
				Rigidbody arb = a.attachedRigidbody;
				foreach (Collider b in live)
				{
					if (a == b || (arb != null && b.attachedRigidbody == arb)) continue;
					if (Moves(b) && b.GetInstanceID() < a.GetInstanceID()) continue; // each moving pair once
					if (!ab.Intersects(bounds[b])) continue;
					if (a.isTrigger || b.isTrigger) now.Add(a.isTrigger ? (a, b) : (b, a));
					else if (Pushes(arb) || Pushes(b.attachedRigidbody)) now.Add((a, b));
				}
			}
			foreach (Collider c in live) { Rigidbody rb = c.attachedRigidbody; if (rb != null) rb.m_Moved = false; }
			foreach (var pair in now)
			{
				bool trigger = pair.Item1.isTrigger || pair.Item2.isTrigger;
				if (!s_Contacts.Contains(pair))
				{
					if (trigger) SendPair(pair.Item1, pair.Item2, "OnTriggerEnter");
					else SendCollision(pair.Item1, pair.Item2);
				}
				else if (trigger) SendPair(pair.Item1, pair.Item2, "OnTriggerStay");
			}
			foreach (var pair in s_Contacts)
				if (!now.Contains(pair) && pair.Item1.Live && pair.Item2.Live && (pair.Item1.isTrigger || pair.Item2.isTrigger))
					SendPair(pair.Item1, pair.Item2, "OnTriggerExit");
			s_Contacts.Clear();
			s_Contacts.UnionWith(now);
		}

		static bool Pushes(Rigidbody rb) => rb != null && (!rb.isKinematic || rb.m_Moved);

		static void SendPair(Collider a, Collider b, string message)
		{
			Send(a, b, message);
			Send(b, a, message);
		}

		// to the collider's object and, if it differs, its rigidbody's object
		static void Send(Collider self, object arg, string message)
		{
			if (!self.Live) return;
			var targets = new List<GameObject> { self.gameObject };
			Rigidbody rb = self.attachedRigidbody;
			if (rb != null && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
			foreach (GameObject go in targets)
				foreach (Component c in go.m_Components.ToArray())
					if (c is MonoBehaviour mb && !mb.m_Destroyed && go.activeInHierarchy) PlayerLoop.Send(mb, message, arg);
		}

		static void SendCollision(Collider a, Collider b)
		{
			Vector3 p = b.bounds.ClosestPoint(a.bounds.center);
			var toA = new Collision { m_Other = b, m_Contacts = new[] { new ContactPoint { point = p } } };
			var toB = new Collision { m_Other = a, m_Contacts = new[] { new ContactPoint { point = p } } };
			Send(a, toA, "OnCollisionEnter");
			Send(b, toB, "OnCollisionEnter");
		}
	}
}
