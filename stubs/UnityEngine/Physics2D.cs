// Stand-in for Unity's 2D physics: bodies move under their forces and drag each fixed step, circle overlaps raise the
// collision and trigger messages; no contact response. Written here so the game runs without Unity.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode2D { Force, Impulse }

	public sealed class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float drag, mass = 1;
		public bool isKinematic;
		internal Vector2 force;

		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
		{
			if (mode == ForceMode2D.Impulse)
				velocity += force / mass;
			else
				this.force += force;
		}
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;

		public Rigidbody2D attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t; t = t.parent)
					if (t.GetComponent<Rigidbody2D>() is Rigidbody2D body && body)
						return body;
				return null;
			}
		}
	}

	public sealed class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal float worldRadius => radius * Mathf.Max(Mathf.Abs(transform.lossyScale.x), Mathf.Abs(transform.lossyScale.y));
	}

	public sealed class Collision2D
	{
		public Collider2D collider { get; internal set; }
	}

	public static class Physics2D
	{
		internal static HashSet<(CircleCollider2D, CircleCollider2D)> contacts = new HashSet<(CircleCollider2D, CircleCollider2D)>();

		static IEnumerable<T> Live<T>() => Host.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToList();

		internal static void Simulate(float dt)
		{
			foreach (Rigidbody2D body in Live<Rigidbody2D>().Where(b => !b.isKinematic))
			{
				// No gravity is added in this stub, unlike Unity, where a dynamic body falls under
				// Physics2D.gravity by default.
				body.velocity = body.velocity + body.force / body.mass * dt - body.velocity * body.drag * dt;
				body.force = Vector2.zero;
				body.transform.position += (Vector3)(body.velocity * dt);
			}
			var colliders = Live<CircleCollider2D>().Where(c => c.enabled).ToList();
			var now = new HashSet<(CircleCollider2D, CircleCollider2D)>();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
				{
					CircleCollider2D a = colliders[i], b = colliders[j];
					Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					bool trigger = a.isTrigger || b.isTrigger;
					bool dynamic = ra && !ra.isKinematic || rb && !rb.isKinematic;
					if (ra == rb || !(trigger ? ra || rb : dynamic) || !a || !b || !a.enabled || !b.enabled ||
						(a.transform.position - b.transform.position).magnitude >= a.worldRadius + b.worldRadius)
						continue;
					now.Add((a, b));
					if (contacts.Contains((a, b)))
						continue;
					if (trigger)
					{
						Host.SendTo(a.gameObject, "OnTriggerEnter2D", b);
						Host.SendTo(b.gameObject, "OnTriggerEnter2D", a);
					}
					else
					{
						Host.SendTo(a.gameObject, "OnCollisionEnter2D", new Collision2D { collider = b });
						Host.SendTo(b.gameObject, "OnCollisionEnter2D", new Collision2D { collider = a });
					}
				}
			// Only trigger pairs get an exit message here. Unity also sends OnCollisionExit2D when
			// colliding pairs part.
			foreach (var (a, b) in contacts.Where(p => !now.Contains(p) && (p.Item1.isTrigger || p.Item2.isTrigger) && p.Item1 && p.Item2))
			{
				Host.SendTo(a.gameObject, "OnTriggerExit2D", b);
				Host.SendTo(b.gameObject, "OnTriggerExit2D", a);
			}
			contacts = now;
		}
	}
}
