// Stand-in for the Unity engine (not Unity): box colliders, trigger and collision messages, line
// casts, rigidbodies and navmesh agents, kept plain. No physical response: nothing is pushed apart,
// there is no gravity, and agents walk straight lines with no navmesh.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool isTrigger;
		public bool enabled { get; set; } = true;
	}

	// An axis-aligned box at the object's position + center, of size (rotation and scale ignored).
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = new Vector3(1, 1, 1);

		Vector3 Centre
		{
			get { return transform.position + center; }
		}

		internal bool Overlaps(BoxCollider other)
		{
			Vector3 d = Centre - other.Centre;
			return Math.Abs(d.x) < (size.x + other.size.x) / 2 && Math.Abs(d.y) < (size.y + other.size.y) / 2 && Math.Abs(d.z) < (size.z + other.size.z) / 2;
		}

		internal bool Holds(Vector3 p)
		{
			Vector3 d = p - Centre;
			return Math.Abs(d.x) <= size.x / 2 && Math.Abs(d.y) <= size.y / 2 && Math.Abs(d.z) <= size.z / 2;
		}

		// Where along the segment a to b it enters the box, 0 to 1, or MaxValue if it misses.
		internal float Entry(Vector3 a, Vector3 b)
		{
			float enter = 0, leave = 1;
			for (int i = 0; i < 3; i++)
			{
				float min = Centre[i] - size[i] / 2, max = Centre[i] + size[i] / 2, d = b[i] - a[i];
				if (Math.Abs(d) < 1e-9f)
				{
					if (a[i] < min || a[i] > max)
						return float.MaxValue;
					continue;
				}
				float u = (min - a[i]) / d, v = (max - a[i]) / d;
				enter = Math.Max(enter, Math.Min(u, v));
				leave = Math.Min(leave, Math.Max(u, v));
				if (enter > leave)
					return float.MaxValue;
			}
			return enter;
		}
	}

	public class Collision
	{
		public Transform transform { get; internal set; }
	}

	public struct RaycastHit
	{
		public Transform transform { get; internal set; }
	}

	public class Rigidbody : Component
	{
		internal Vector3 velocity;

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public void MovePosition(Vector3 position)
		{
			transform.position = position;
		}

		public void MoveRotation(Quaternion rot)
		{
			transform.rotation = rot;
		}

		// A velocity away from the point, as one 0.02 s push on a body of mass 1, falling off to zero
		// at the radius.
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
		{
			Vector3 away = transform.position - explosionPosition;
			float falloff = 1 - away.magnitude / explosionRadius;
			if (falloff > 0)
				velocity += (away == Vector3.zero ? Vector3.up : away.normalized) * explosionForce * 0.02f * falloff;
		}
	}

	// Walks a straight line toward its destination at speed; there is no navmesh.
	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		Vector3 destination;
		Vector3 motion;
		bool moving;

		public Vector3 velocity
		{
			get { return motion; }
		}

		public void SetDestination(Vector3 target)
		{
			destination = target;
			moving = true;
		}

		public void Stop()
		{
			moving = false;
			motion = Vector3.zero;
		}

		internal void Move(float deltaTime)
		{
			motion = Vector3.zero;
			if (!enabled || !moving)
				return;
			Vector3 way = destination - transform.position;
			if (way.magnitude <= speed * deltaTime)
			{
				transform.position = destination;
				moving = false;
				return;
			}
			motion = way.normalized * speed;
			transform.position += motion * deltaTime;
		}
	}

	public static class Physics
	{
		internal static List<BoxCollider[]> contacts = new List<BoxCollider[]>();

		// The nearest enabled non-trigger collider that the segment enters, leaving out those that
		// hold the start point.
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			float nearest = float.MaxValue;
			foreach (BoxCollider box in Engine.All<BoxCollider>())
			{
				if (!box.enabled || box.isTrigger || box.Holds(start))
					continue;
				float t = box.Entry(start, end);
				if (t < nearest)
				{
					nearest = t;
					hitInfo.transform = box.transform;
				}
			}
			return nearest <= 1;
		}

		// Moves agents and bodies, then sends trigger and collision messages for overlapping pairs.
		internal static void Simulate(float deltaTime)
		{
			foreach (NavMeshAgent agent in Engine.All<NavMeshAgent>())
				agent.Move(deltaTime);
			foreach (Rigidbody body in Engine.All<Rigidbody>())
				body.transform.position += body.velocity * deltaTime;
			List<BoxCollider> boxes = Engine.All<BoxCollider>().FindAll(b => b.enabled);
			List<Rigidbody> bodies = boxes.ConvertAll(b => b.GetComponentInParent<Rigidbody>());
			List<BoxCollider[]> now = new List<BoxCollider[]>();
			for (int i = 0; i < boxes.Count; i++)
				for (int j = i + 1; j < boxes.Count; j++)
					if (boxes[i].gameObject != boxes[j].gameObject && (bodies[i] != null || bodies[j] != null) && bodies[i] != bodies[j] && boxes[i].Overlaps(boxes[j]))
						now.Add(new[] { boxes[i], boxes[j] });
			foreach (BoxCollider[] pair in contacts)
				if (!now.Exists(p => p[0] == pair[0] && p[1] == pair[1]) && Live(pair) && (pair[0].isTrigger || pair[1].isTrigger))
					Tell(pair, "OnTriggerExit", false);
			foreach (BoxCollider[] pair in now)
			{
				bool known = contacts.Exists(p => p[0] == pair[0] && p[1] == pair[1]);
				if (pair[0].isTrigger || pair[1].isTrigger)
					Tell(pair, known ? "OnTriggerStay" : "OnTriggerEnter", false);
				else if (!known)
					Tell(pair, "OnCollisionEnter", true);
			}
			contacts = now;
		}

		static bool Live(BoxCollider[] pair)
		{
			return pair[0] && pair[1] && pair[0].enabled && pair[1].enabled && pair[0].gameObject.activeInHierarchy && pair[1].gameObject.activeInHierarchy;
		}

		static void Tell(BoxCollider[] pair, string message, bool collision)
		{
			for (int i = 0; i < 2; i++)
			{
				BoxCollider other = pair[1 - i];
				if (Live(pair))
					Engine.Send(pair[i].gameObject, message, collision ? new Collision { transform = other.transform } : (object)other);
			}
		}
	}
}
