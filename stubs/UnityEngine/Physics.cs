// Stand-in for the Unity engine, which cannot be had here: box colliders, rigidbodies and the ray
// and sphere queries. Only what the game's scripts, the start and the tests call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>An axis-aligned box round its object's position, sized by its world scale.</summary>
	public class Collider : Component
	{
		internal Vector3 min { get { return transform.position - Half; } }
		internal Vector3 max { get { return transform.position + Half; } }
		Vector3 Half { get { Vector3 s = transform.lossyScale; return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) / 2; } }
	}

	public enum ForceMode { Force, Impulse }

	public class Rigidbody : Component
	{
		public float mass = 1;
		public float drag;
		public bool useGravity = true;
		public Vector3 velocity;
		public Vector3 angularVelocity;
		internal Vector3 force;

		/// <summary>A force acts over the next physics step; an impulse changes the velocity at once.</summary>
		public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
		{
			if (mode == ForceMode.Impulse)
				velocity += f / mass;
			else
				force += f;
		}

		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }

		/// <summary>
		/// The angular velocity is stored, but Step never turns a body, unlike Unity, which rotates
		/// it.
		/// </summary>
		public void AddTorque(Vector3 torque) { angularVelocity += torque / mass * Time.deltaTime; }
	}

	public class CharacterController : Component
	{
		/// <summary>
		/// The motion is applied in full with no collision test, unlike Unity's
		/// CharacterController.Move, which stops at colliders.
		/// </summary>
		public void Move(Vector3 motion) { transform.position += motion; }
	}

	public struct Ray
	{
		public Vector3 origin, direction;

		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Transform transform;
		public Rigidbody rigidbody;
	}

	public struct ContactPoint
	{
		public Vector3 normal;
	}

	public class Collision
	{
		public ContactPoint[] contacts;
	}

	public static class Physics
	{
		internal static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();

		internal static List<Collider> Colliders()
		{
			return Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider>()).ToList();
		}

		/// <summary>Gravity and forces change each body's velocity, drag slows it, it moves, and it is pushed
		/// out of the boxes it overlaps; a pair newly touching sends OnCollisionEnter to both.</summary>
		internal static void Step()
		{
			float dt = Time.deltaTime;
			List<Collider> colliders = Colliders();
			var now = new HashSet<Tuple<Collider, Collider>>();
			foreach (Rigidbody body in Engine.objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Rigidbody>()).Where(b => b).ToList())
			{
				if (body.useGravity)
					body.velocity += new Vector3(0, -9.81f, 0) * dt;
				body.velocity = (body.velocity + body.force / body.mass * dt) * Math.Max(0, 1 - body.drag * dt);
				body.force = Vector3.zero;
				body.transform.position += body.velocity * dt;
				Collider own = body.GetComponent<Collider>();
				if (!own)
					continue;
				foreach (Collider other in colliders)
				{
					if (Within(other.transform, body.transform))
						continue;
					Vector3 a = own.min, b = own.max, c = other.min, d = other.max;
					float[] overlaps = { Math.Min(b.x, d.x) - Math.Max(a.x, c.x), Math.Min(b.y, d.y) - Math.Max(a.y, c.y), Math.Min(b.z, d.z) - Math.Max(a.z, c.z) };
					if (overlaps.Min() <= 0)
						continue;
					int axis = Array.IndexOf(overlaps, overlaps.Min());
					Vector3 centre = (a + b) / 2 - (c + d) / 2;
					Vector3 normal = axis == 0 ? Vector3.right * (centre.x < 0 ? -1 : 1) : axis == 1 ? Vector3.up * (centre.y < 0 ? -1 : 1) : Vector3.forward * (centre.z < 0 ? -1 : 1);
					body.transform.position += normal * overlaps[axis];
					float into = Vector3.Dot(body.velocity, normal);
					if (into < 0)
						body.velocity -= normal * into;
					var pair = Tuple.Create(own, other);
					now.Add(pair);
					if (touching.Contains(pair))
						continue;
					Engine.Send(own.gameObject, "OnCollisionEnter", new Collision { contacts = new[] { new ContactPoint { normal = normal } } });
					Engine.Send(other.gameObject, "OnCollisionEnter", new Collision { contacts = new[] { new ContactPoint { normal = -normal } } });
				}
			}
			touching = now;
		}

		static bool Within(Transform t, Transform ancestor)
		{
			for (; !(t is null); t = t.up)
				if (ReferenceEquals(t, ancestor))
					return true;
			return false;
		}

		/// <summary>The nearest box, within the distance and layer mask, that the ray meets and does not start inside.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance = float.PositiveInfinity, int layerMask = ~0)
		{
			hit = new RaycastHit();
			direction = direction.normalized;
			float nearest = distance;
			// The default mask ~0 tests every layer. Unity's default, DefaultRaycastLayers, leaves
			// out the Ignore Raycast layer.
			foreach (Collider c in Colliders().Where(c => (layerMask & 1 << c.gameObject.layer) != 0))
			{
				float[] o = { origin.x, origin.y, origin.z }, d = { direction.x, direction.y, direction.z };
				float[] low = { c.min.x, c.min.y, c.min.z }, high = { c.max.x, c.max.y, c.max.z };
				float enter = 0, leave = float.PositiveInfinity;
				bool inside = true;
				for (int i = 0; i < 3; i++)
				{
					inside &= o[i] > low[i] && o[i] < high[i];
					if (d[i] == 0)
					{
						if (o[i] < low[i] || o[i] > high[i])
							leave = -1;
						continue;
					}
					float t1 = (low[i] - o[i]) / d[i], t2 = (high[i] - o[i]) / d[i];
					enter = Math.Max(enter, Math.Min(t1, t2));
					leave = Math.Min(leave, Math.Max(t1, t2));
				}
				if (inside || enter > leave || enter > nearest)
					continue;
				nearest = enter;
				hit = new RaycastHit { point = origin + direction * enter, transform = c.transform, rigidbody = c.rigidbody };
			}
			return hit.transform;
		}

		public static bool Raycast(Ray ray, out RaycastHit hit, float distance) { return Raycast(ray.origin, ray.direction, out hit, distance); }

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask)
		{
			RaycastHit hit;
			return Raycast(start, end - start, out hit, (end - start).magnitude, layerMask);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			return Colliders().Where(c =>
			{
				Vector3 low = c.min, high = c.max;
				Vector3 closest = new Vector3(Math.Clamp(position.x, low.x, high.x), Math.Clamp(position.y, low.y, high.y), Math.Clamp(position.z, low.z, high.z));
				return (closest - position).magnitude <= radius;
			}).ToArray();
		}
	}
}
