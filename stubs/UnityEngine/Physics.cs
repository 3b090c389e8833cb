// Stand-in for the Unity engine's physics (not Unity itself): colliders are axis-aligned boxes; raycasts, trigger messages,
// a CharacterController that stands on what is below it, and rigidbodies that keep their values but move nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Colliders are axis-aligned boxes built from position and lossy scale, so rotation is
	/// ignored; in Unity, colliders turn with their transform and a CharacterController is a
	/// capsule.
	/// </summary>
	public struct RaycastHit
	{
		public Vector3 point;
		public Collider collider;
	}

	// a collider is a box: the object's position and scale (times the box's center and size)
	public class Collider : Component
	{
		public bool isTrigger;
		public bool enabled = true;

		internal virtual Vector3 LocalSize { get { return Vector3.one; } }
		internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }

		internal void Box(out Vector3 min, out Vector3 max)
		{
			Vector3 s = transform.lossyScale;
			Vector3 c = transform.position + Vector3.Scale(s, LocalCenter);
			Vector3 h = Vector3.Scale(s, LocalSize) * 0.5f;
			h = new Vector3(Math.Abs(h.x), Math.Abs(h.y), Math.Abs(h.z));
			min = c - h;
			max = c + h;
		}

		internal bool Live { get { return enabled && this && !gameObject.m_prefab && gameObject.activeInHierarchy; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		internal override Vector3 LocalSize { get { return size; } }
		internal override Vector3 LocalCenter { get { return center; } }
	}

	public class CharacterController : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		public float stepOffset = 0.3f;
		private bool m_grounded;

		internal override Vector3 LocalSize { get { return new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2); } }
		internal override Vector3 LocalCenter { get { return center; } }
		public bool isGrounded { get { return m_grounded; } }

		// moves; a solid collider below stops the fall (the bottom rests on its top)
		public void Move(Vector3 motion)
		{
			// Unlike Unity's Move, sideways motion passes through colliders and nothing is
			// returned; only ground within stepOffset below stops the fall.
			Vector3 min, max;
			Box(out min, out max);
			float bottom = min.y;
			transform.position += motion;
			Box(out min, out max);
			m_grounded = false;
			float top = float.NegativeInfinity;
			foreach (Collider c in Physics.All())
			{
				if (c == this || c.isTrigger || c.transform.IsChildOf(transform))
					continue;
				Vector3 cmin, cmax;
				c.Box(out cmin, out cmax);
				if (cmin.x >= max.x || cmax.x <= min.x || cmin.z >= max.z || cmax.z <= min.z)
					continue;
				if (cmax.y >= min.y - 0.01f && cmax.y <= bottom + stepOffset + 0.01f)
					top = Math.Max(top, cmax.y);
			}
			if (top > float.NegativeInfinity)
			{
				m_grounded = true;
				if (min.y < top)
					transform.position += new Vector3(0, top - min.y, 0);
			}
		}
	}

	// holds its values; moves nothing
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool useGravity = true;

		// tips the body over, away from the blast, when it is within reach
		public void AddExplosionForce(float force, Vector3 position, float radius)
		{
			// Unity would add force to the velocity; this stub tilts the transform instead.
			Vector3 away = transform.position - position;
			if (radius > 0 && away.magnitude > radius)
				return;
			away.y = 0;
			if (away.sqrMagnitude < 1e-6f)
				away = transform.forward;
			away.y = 0;
			away = away.sqrMagnitude < 1e-6f ? Vector3.right : away.normalized;
			transform.rotation = Quaternion.FromToRotation(transform.up, away) * transform.rotation;
		}
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		internal static List<Collider> All()
		{
			List<Collider> list = new List<Collider>();
			foreach (GameObject go in Engine.s_objects)
				foreach (Component c in go.m_components)
					if (c is Collider && ((Collider)c).Live)
						list.Add((Collider)c);
			return list;
		}

		public static bool Raycast(Ray ray, out RaycastHit hit, float distance) { return Raycast(ray.origin, ray.direction, out hit, distance); }

		// the nearest box the ray enters (or starts in)
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance)
		{
			hit = new RaycastHit();
			direction = direction.normalized;
			float best = distance;
			bool found = false;
			foreach (Collider c in All())
			{
				Vector3 min, max;
				c.Box(out min, out max);
				// A ray that starts inside a box hits it at 0; Unity's raycasts skip colliders
				// they start inside.
				float near = 0, far = best;
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++)
				{
					float o = i == 0 ? origin.x : i == 1 ? origin.y : origin.z;
					float d = i == 0 ? direction.x : i == 1 ? direction.y : direction.z;
					float lo = i == 0 ? min.x : i == 1 ? min.y : min.z;
					float hi = i == 0 ? max.x : i == 1 ? max.y : max.z;
					if (Math.Abs(d) < 1e-8f)
					{
						miss = o < lo || o > hi;
						continue;
					}
					float t1 = (lo - o) / d, t2 = (hi - o) / d;
					if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
					if (t1 > near) near = t1;
					far = Math.Min(far, t2);
					miss = near > far;
				}
				if (miss || near > best || (found && near == best))
					continue;
				found = true;
				best = near;
				hit.collider = c;
				hit.point = origin + direction * near;
			}
			return found;
		}

		// OnTriggerEnter to both sides when two boxes start to overlap and one is a trigger
		internal static void CheckTriggers(HashSet<long> touching)
		{
			// No Rigidbody is needed and only OnTriggerEnter is sent; Unity needs a Rigidbody or
			// CharacterController on one side and also sends Stay and Exit.
			List<Collider> all = All();
			HashSet<long> now = new HashSet<long>();
			List<Collider[]> enter = new List<Collider[]>();
			for (int i = 0; i < all.Count; i++)
			{
				Vector3 amin, amax;
				all[i].Box(out amin, out amax);
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject)
						continue;
					Vector3 bmin, bmax;
					b.Box(out bmin, out bmax);
					if (amin.x > bmax.x || bmin.x > amax.x || amin.y > bmax.y || bmin.y > amax.y || amin.z > bmax.z || bmin.z > amax.z)
						continue;
					long key = Math.Min(a.m_id, b.m_id) * 100000000L + Math.Max(a.m_id, b.m_id);
					now.Add(key);
					if (!touching.Contains(key))
						enter.Add(new Collider[] { a, b });
				}
			}
			touching.Clear();
			touching.UnionWith(now);
			foreach (Collider[] pair in enter)
			{
				Notify(pair[0], pair[1]);
				Notify(pair[1], pair[0]);
			}
		}

		private static void Notify(Collider self, Collider other)
		{
			if (!self || !other)
				return;
			foreach (Component c in self.gameObject.m_components.ToArray())
				if (c is MonoBehaviour && c)
					Engine.Send(c, "OnTriggerEnter", other);
		}
	}
}
