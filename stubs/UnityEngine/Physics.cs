// Stand-in for Unity 4's physics (Collider kinds, Rigidbody, Physics.RaycastAll, RaycastHit,
// LayerMask): exact ray tests against spheres, oriented boxes and capsules; at fixed steps gravity
// and velocity move non-kinematic bodies (resting on the first solid static collider they fall
// onto, the only contact) and OnTriggerEnter fires when bounds first overlap a
// trigger's. No other collision response.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Unity's Acceleration and Impulse modes are absent from this stub; only Force and
	/// VelocityChange exist, with Unity's values.
	/// </summary>
	public enum ForceMode { Force = 0, VelocityChange = 2 }

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		/// <summary>
		/// This stub always gives the collider's own transform, while Unity gives the attached
		/// rigidbody's transform when there is one.
		/// </summary>
		public Transform transform { get { return (object)collider == null ? null : collider.transform; } }
	}

	public struct LayerMask
	{
		/// <summary>The layer's index in EngineHost.Layers, or -1.</summary>
		public static int NameToLayer(string layerName) { return Array.IndexOf(EngineHost.Layers, layerName); }
	}

	public class Collider : Component
	{
		public bool isTrigger;

		/// <summary>World-space axis-aligned box around the collider.</summary>
		public Bounds bounds { get { return Bounds.FromPoints(WorldExtremes()); } }

		internal virtual Vector3[] WorldExtremes() { return new[] { transform.position }; }

		/// <summary>Distance along the normalised ray to the surface; false when missed or starting inside.</summary>
		internal virtual bool Intersect(Vector3 origin, Vector3 dir, out float t, out Vector3 normal)
		{
			t = 0;
			normal = Vector3.zero;
			return false;
		}

		internal override void CopyFrom(Component src, Dictionary<Object, Object> map)
		{
			isTrigger = ((Collider)src).isTrigger;
		}

		internal static float MaxAbs(float a, float b) { return Math.Max(Math.Abs(a), Math.Abs(b)); }

		/// <summary>Nearest non-negative root of a t^2 + b t + c = 0 (a &gt; 0), if any.</summary>
		internal static bool SolveNearest(float a, float b, float c, out float t)
		{
			t = 0;
			float disc = b * b - 4 * a * c;
			if (disc < 0)
				return false;
			float sq = (float)Math.Sqrt(disc);
			t = (-b - sq) / (2 * a);
			return t >= 0;
		}
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		/// <summary>
		/// Unity's SphereCollider has a center offset; this stub has none, so the sphere always
		/// sits at the transform's position.
		/// </summary>
		Vector3 WorldCenter { get { return transform.position; } }

		float WorldRadius
		{
			get { Vector3 s = transform.lossyScale; return radius * Math.Max(MaxAbs(s.x, s.y), Math.Abs(s.z)); }
		}

		internal override Vector3[] WorldExtremes()
		{
			Vector3 c = WorldCenter, r = Vector3.one * WorldRadius;
			return new[] { c - r, c + r };
		}

		internal override bool Intersect(Vector3 origin, Vector3 dir, out float t, out Vector3 normal)
		{
			Vector3 c = WorldCenter, oc = origin - c;
			float r = WorldRadius;
			normal = Vector3.zero;
			if (!SolveNearest(1f, 2f * Vector3.Dot(oc, dir), oc.sqrMagnitude - r * r, out t))
				return false;
			normal = (origin + dir * t - c).normalized;
			return true;
		}

		internal override void CopyFrom(Component src, Dictionary<Object, Object> map)
		{
			base.CopyFrom(src, map);
			radius = ((SphereCollider)src).radius;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;

		internal override Vector3[] WorldExtremes()
		{
			Vector3[] corners = new Vector3[8];
			for (int i = 0; i < 8; i++)
			{
				Vector3 h = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
				corners[i] = transform.TransformPoint(Vector3.Scale(h, size));
			}
			return corners;
		}

		/// <summary>Slab test in the box's local space; the ray parameter stays the world distance.</summary>
		internal override bool Intersect(Vector3 origin, Vector3 dir, out float t, out Vector3 normal)
		{
			Transform tr = transform;
			Vector3 o = tr.InverseTransformPoint(origin);
			Vector3 d = tr.InverseTransformPoint(origin + dir) - tr.InverseTransformPoint(origin);
			float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity;
			int axis = 0;
			float sign = 0;
			t = 0;
			normal = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
				float h = (i == 0 ? size.x : i == 1 ? size.y : size.z) * 0.5f;
				if (Math.Abs(di) < 1E-9f)
				{
					if (oi < -h || oi > h)
						return false;
					continue;
				}
				float t1 = (-h - oi) / di, t2 = (h - oi) / di;
				float s = -1f;
				if (t1 > t2)
				{
					float tmp = t1; t1 = t2; t2 = tmp;
					s = 1f;
				}
				if (t1 > tNear)
				{
					tNear = t1;
					axis = i;
					sign = s;
				}
				tFar = Math.Min(tFar, t2);
			}
			if (tNear > tFar || tNear < 0)
				return false;
			t = tNear;
			Vector3 local = new Vector3(axis == 0 ? sign : 0, axis == 1 ? sign : 0, axis == 2 ? sign : 0);
			Vector3 s3 = tr.lossyScale;
			normal = (tr.rotation * new Vector3(local.x / s3.x, local.y / s3.y, local.z / s3.z)).normalized;
			return true;
		}

		internal override void CopyFrom(Component src, Dictionary<Object, Object> map)
		{
			base.CopyFrom(src, map);
			size = ((BoxCollider)src).size;
		}
	}

	public class CapsuleCollider : Collider
	{
		public float radius = 0.5f;
		public float height = 2f;

		/// <summary>World segment ends and radius (Unity: radius scales with the larger other axis).</summary>
		void World(out Vector3 a, out Vector3 b, out float r)
		{
			Vector3 s = transform.lossyScale;
			r = radius * MaxAbs(s.x, s.z);
			float half = Math.Max(height * Math.Abs(s.y) * 0.5f - r, 0f);
			// The segment always runs along the local up axis through the transform's position;
			// Unity's CapsuleCollider also has direction and center, which this stub lacks.
			Vector3 c = transform.position, w = transform.up;
			a = c - w * half;
			b = c + w * half;
		}

		internal override Vector3[] WorldExtremes()
		{
			Vector3 a, b;
			float r;
			World(out a, out b, out r);
			Vector3 e = Vector3.one * r;
			return new[] { a - e, a + e, b - e, b + e };
		}

		internal override bool Intersect(Vector3 origin, Vector3 dir, out float t, out Vector3 normal)
		{
			Vector3 a, b;
			float r;
			World(out a, out b, out r);
			t = float.PositiveInfinity;
			normal = Vector3.zero;
			Vector3 ab = b - a;
			float len = ab.magnitude;
			Vector3 axis = len > 1E-6f ? ab / len : Vector3.up;
			// starting inside: no hit, as Unity
			float k0 = Mathf.Clamp(Vector3.Dot(origin - a, axis), 0f, len);
			if ((origin - (a + axis * k0)).sqrMagnitude <= r * r)
				return false;
			// the side: the ray against the infinite cylinder, kept within the segment
			Vector3 ao = origin - a;
			Vector3 dPerp = dir - axis * Vector3.Dot(dir, axis), oPerp = ao - axis * Vector3.Dot(ao, axis);
			float tc;
			if (dPerp.sqrMagnitude > 1E-12f && SolveNearest(dPerp.sqrMagnitude, 2f * Vector3.Dot(dPerp, oPerp), oPerp.sqrMagnitude - r * r, out tc))
			{
				float k = Vector3.Dot(origin + dir * tc - a, axis);
				if (k >= 0 && k <= len)
				{
					t = tc;
					normal = (origin + dir * tc - (a + axis * k)).normalized;
				}
			}
			// the caps
			foreach (Vector3 end in new[] { a, b })
			{
				Vector3 oc = origin - end;
				float ts;
				if (SolveNearest(1f, 2f * Vector3.Dot(oc, dir), oc.sqrMagnitude - r * r, out ts) && ts < t)
				{
					t = ts;
					normal = (origin + dir * ts - end).normalized;
				}
			}
			return !float.IsPositiveInfinity(t);
		}

		internal override void CopyFrom(Component src, Dictionary<Object, Object> map)
		{
			base.CopyFrom(src, map);
			CapsuleCollider c = (CapsuleCollider)src;
			radius = c.radius;
			height = c.height;
		}
	}

	public class Rigidbody : Component
	{
		public bool isKinematic;
		public Vector3 velocity;
		Vector3 m_Force;

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

		/// <summary>Force/Acceleration act over the next fixed step, Impulse at it; VelocityChange at once.</summary>
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic)
				return;
			if (mode == ForceMode.VelocityChange)
				velocity += force;
			else
				m_Force += force;
		}

		internal void Integrate(float dt)
		{
			if (isKinematic)
			{
				m_Force = Vector3.zero;
				return;
			}
			// There is no mass in this stub, so a force changes velocity as it would on a Unity
			// body of mass 1.
			velocity += m_Force * dt;
			m_Force = Vector3.zero;
			// Gravity always applies here; Unity's useGravity switch is absent.
			velocity += Physics.gravity * dt;
			Vector3 step = velocity * dt;
			// The one contact kept: a falling body comes to rest on the first solid static collider below.
			if (step.y < 0f)
			{
				foreach (RaycastHit hit in Physics.RaycastAll(transform.position, step, step.magnitude, Physics.DefaultRaycastLayers))
				{
					if (!hit.collider.isTrigger && hit.collider.GetComponent<Rigidbody>() == null)
					{
						transform.position = hit.point;
						velocity = Vector3.zero;
						return;
					}
				}
			}
			transform.position += step;
		}

		internal override void CopyFrom(Component src, Dictionary<Object, Object> map)
		{
			Rigidbody r = (Rigidbody)src;
			isKinematic = r.isKinematic;
			velocity = r.velocity;
		}
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		static HashSet<long> s_Overlaps = new HashSet<long>();

		public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray.origin, ray.direction, float.PositiveInfinity, DefaultRaycastLayers); }

		/// <summary>Every enabled collider of an active in-scene object hit within distance (triggers
		/// included, as Unity 4); objects on "Ignore Raycast" are never hit.</summary>
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 dir = direction.normalized;
			if (dir == Vector3.zero)
				return hits.ToArray();
			foreach (Collider c in EngineHost.LiveComponents<Collider>())
			{
				float t;
				Vector3 n;
				int layerBit = 1 << c.gameObject.layer;
				if ((layerMask & layerBit) != 0 && (layerBit & IgnoreRaycastLayer) == 0 && c.Intersect(origin, dir, out t, out n) && t <= distance)
					hits.Add(new RaycastHit { point = origin + dir * t, normal = n, distance = t, collider = c });
			}
			return hits.ToArray();
		}

		/// <summary>The fixed step: rigidbodies move, then trigger entries are sent.</summary>
		internal static void Step(float dt)
		{
			foreach (Rigidbody rb in EngineHost.LiveComponents<Rigidbody>())
				rb.Integrate(dt);
			List<Collider> colliders = EngineHost.LiveComponents<Collider>();
			Bounds[] bounds = colliders.ConvertAll(c => c.bounds).ToArray();
			HashSet<long> overlaps = new HashSet<long>();
			List<KeyValuePair<Collider, Collider>> entered = new List<KeyValuePair<Collider, Collider>>();
			// Unity sends trigger messages only when one of the pair has a Rigidbody or
			// CharacterController, and tests the real shapes; this stub counts any two colliders
			// on different objects whose axis-aligned bounds overlap, and sends no OnTriggerStay
			// or OnTriggerExit.
			for (int i = 0; i < colliders.Count; i++)
			{
				Collider trigger = colliders[i];
				if (!trigger.isTrigger)
					continue;
				for (int j = 0; j < colliders.Count; j++)
				{
					Collider other = colliders[j];
					if (other.gameObject == (object)trigger.gameObject || !bounds[i].Intersects(bounds[j]))
						continue;
					int a = trigger.GetInstanceID(), b = other.GetInstanceID();
					long key = ((long)Math.Min(a, b) << 32) | (uint)Math.Max(a, b);
					if (overlaps.Add(key) && !s_Overlaps.Contains(key))
						entered.Add(new KeyValuePair<Collider, Collider>(trigger, other));
				}
			}
			s_Overlaps = overlaps;
			foreach (KeyValuePair<Collider, Collider> p in entered)
			{
				if (p.Key.gameObject.IsLive)
					p.Key.gameObject.SendMessage("OnTriggerEnter", p.Value, SendMessageOptions.DontRequireReceiver);
				if (p.Value.gameObject.IsLive)
					p.Value.gameObject.SendMessage("OnTriggerEnter", p.Key, SendMessageOptions.DontRequireReceiver);
			}
		}

		internal static void Clear() { s_Overlaps.Clear(); }
	}
}
