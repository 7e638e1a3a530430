// Stand-in for the Unity engine's physics (UnityEngine): Physics.Raycast against the colliders of active
// objects, each taken as a box in its object's transform (BoxCollider: center/size; SphereCollider: a box
// around the sphere; others: a unit box); Rigidbody keeps its state and turns its object by its angular
// velocity each physics step (forces at a point give a spin; no linear motion, no gravity).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, Acceleration = 5 }

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public float distance { get; internal set; }
	}

	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;
		public bool enabled { get => m_Enabled; set => m_Enabled = value; }
		internal virtual Vector3 BoxCenter => Vector3.zero;
		internal virtual Vector3 BoxSize => Vector3.one;

		// slab test in the collider's local space; returns the world distance along the (normalized) ray
		internal bool Hit(Ray ray, out float dist, out Vector3 normal)
		{
			dist = 0; normal = Vector3.zero;
			Vector3 o = transform.InverseTransformPoint(ray.origin);
			Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
			Vector3 lo = BoxCenter - BoxSize * 0.5f, hi = BoxCenter + BoxSize * 0.5f;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = -1;
			for (int a = 0; a < 3; a++)
			{
				if (Math.Abs(d[a]) < 1e-9f)
				{
					if (o[a] < lo[a] || o[a] > hi[a]) return false;
					continue;
				}
				float t1 = (lo[a] - o[a]) / d[a], t2 = (hi[a] - o[a]) / d[a];
				if (t1 > t2) (t1, t2) = (t2, t1);
				if (t1 > tmin) { tmin = t1; axis = a; }
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			if (tmin < 0) return false; // rays starting inside a collider do not hit it
			dist = tmin;
			if (axis >= 0)
			{
				Vector3 n = Vector3.zero;
				n[axis] = d[axis] > 0 ? -1 : 1;
				normal = transform.TransformDirection(n);
			}
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override Vector3 BoxCenter => center;
		internal override Vector3 BoxSize => size;
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal override Vector3 BoxCenter => center;
		internal override Vector3 BoxSize => Vector3.one * radius * 2;
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;

		public static RaycastHit[] RaycastAll(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			var hits = new List<RaycastHit>();
			foreach (Collider c in Engine.FindAll(typeof(Collider), false).Cast<Collider>())
			{
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				if (c.Hit(ray, out float d, out Vector3 n) && d <= distance)
					hits.Add(new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d), normal = n });
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit[] all = RaycastAll(ray, distance, layerMask);
			hitInfo = all.FirstOrDefault();
			return all.Length > 0;
		}
	}

	public class Rigidbody : Component
	{
		public float mass = 1f, angularDrag = 0.05f, maxAngularVelocity = 7f;
		public bool isKinematic;
		public Vector3 angularVelocity;

		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
		{
			Vector3 torque = Vector3.Cross(position - transform.position, force);
			AddTorque(torque, mode);
		}
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			// inertia of a solid box of the collider's size (a unit box when there is none)
			Collider c = GetComponent<Collider>();
			Vector3 s = Vector3.Scale(c != null ? c.BoxSize : Vector3.one, transform.lossyScale);
			float inertia = Math.Max(1e-4f, mass * (s.x * s.x + s.y * s.y + s.z * s.z) / 18f);
			float k = mode == ForceMode.Force ? Time.fixedDeltaTime / inertia : mode == ForceMode.Impulse ? 1f / inertia
				: mode == ForceMode.Acceleration ? Time.fixedDeltaTime : 1f;
			angularVelocity += torque * k;
		}

		internal static void Step(float dt)
		{
			foreach (Rigidbody r in Engine.FindAll(typeof(Rigidbody), false).Cast<Rigidbody>())
			{
				if (r.isKinematic) continue;
				Vector3 w = r.angularVelocity * (1f / (1f + r.angularDrag * dt));
				if (w.magnitude > r.maxAngularVelocity) w = w.normalized * r.maxAngularVelocity;
				r.angularVelocity = w;
				float ang = w.magnitude * dt * Mathf.Rad2Deg;
				if (ang > 0) r.transform.rotation = Quaternion.AngleAxis(ang, w) * r.transform.rotation;
			}
		}
	}
}
