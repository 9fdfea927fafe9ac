// Stand-in for the Unity engine: plain box physics, no gravity and no rotation; not Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		internal bool hasTarget;
		internal Vector3 target;

		public Vector3 velocity { get; set; }
		public bool isKinematic { get; set; }

		// The body is at this position after the next physics step.
		public void MovePosition(Vector3 position)
		{
			target = position;
			hasTarget = true;
		}
	}

	public class Collider : Component
	{
		public bool isTrigger { get; set; }
		public bool enabled { get; set; } = true;
		/// <summary>
		/// Looks only on the collider's own object; Unity's attachedRigidbody also finds a
		/// Rigidbody on a parent, so a child collider here counts as static.
		/// </summary>
		public Rigidbody attachedRigidbody => gameObject.GetComponent<Rigidbody>();

		// An axis-aligned box in world space; rotation is ignored.
		internal virtual void GetBox(out Vector3 min, out Vector3 max)
		{
			Vector3 half = Abs(transform.lossyScale) * 0.5f;
			min = transform.position - half;
			max = transform.position + half;
		}

		internal static Vector3 Abs(Vector3 v)
		{
			return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override void GetBox(out Vector3 min, out Vector3 max)
		{
			Vector3 scale = transform.lossyScale;
			Vector3 centre = transform.position + Vector3.Scale(scale, center);
			Vector3 half = Abs(Vector3.Scale(scale, size)) * 0.5f;
			min = centre - half;
			max = centre + half;
		}
	}

	// Treated as the cube around the sphere.
	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		internal override void GetBox(out Vector3 min, out Vector3 max)
		{
			Vector3 scale = Abs(transform.lossyScale);
			Vector3 centre = transform.position + Vector3.Scale(transform.lossyScale, center);
			float r = radius * Mathf.Max(scale.x, Mathf.Max(scale.y, scale.z));
			min = centre - new Vector3(r, r, r);
			max = centre + new Vector3(r, r, r);
		}
	}

	/// <summary>
	/// Only the other object and collider are set; Unity's Collision also carries contact points,
	/// relative velocity and impulse.
	/// </summary>
	public class Collision
	{
		public GameObject gameObject { get; internal set; }
		public Collider collider { get; internal set; }
	}

	public static class Physics
	{
		internal static readonly HashSet<int> ignored = new HashSet<int>();

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			if (ignore)
			{
				ignored.Add(Key(layer1, layer2));
			}
			else
			{
				ignored.Remove(Key(layer1, layer2));
			}
		}

		private static int Key(int a, int b)
		{
			return Math.Min(a, b) * 64 + Math.Max(a, b);
		}
	}

	// One fixed step: bodies lose the velocity that points into static colliders they touch, move,
	// then overlaps are compared with the last step's to send the Enter and Exit messages.
	internal static partial class Engine
	{
		private const float Touch = -0.001f;
		private static readonly int[] AxisOrder = { 1, 0, 2 };

		private sealed class Contact
		{
			internal Collider a;
			internal Collider b;
		}

		private static Dictionary<long, Contact> contacts = new Dictionary<long, Contact>();
		private static Dictionary<long, Contact> nextContacts = new Dictionary<long, Contact>();
		private static readonly List<Collider> stepColliders = new List<Collider>();
		private static readonly List<Collider> statics = new List<Collider>();
		private static readonly List<Rigidbody> stepBodies = new List<Rigidbody>();

		private static bool Overlap(Vector3 amin, Vector3 amax, Vector3 bmin, Vector3 bmax)
		{
			return amax.x - bmin.x >= Touch && bmax.x - amin.x >= Touch
				&& amax.y - bmin.y >= Touch && bmax.y - amin.y >= Touch
				&& amax.z - bmin.z >= Touch && bmax.z - amin.z >= Touch;
		}

		// OnTriggerEnter/Exit when either side is a trigger, else OnCollisionEnter/Exit, to both sides.
		private static void Notify(Contact c, string phase)
		{
			if (c.a.isTrigger || c.b.isTrigger)
			{
				SendAll(c.a.gameObject, "OnTrigger" + phase, c.b);
				SendAll(c.b.gameObject, "OnTrigger" + phase, c.a);
			}
			else
			{
				SendAll(c.a.gameObject, "OnCollision" + phase, new Collision { gameObject = c.b.gameObject, collider = c.b });
				SendAll(c.b.gameObject, "OnCollision" + phase, new Collision { gameObject = c.a.gameObject, collider = c.a });
			}
		}

		private static bool Usable(Collider c)
		{
			return !c.destroyed && c.enabled && c.gameObject.IsActiveLive;
		}

		private static bool IsStatic(Rigidbody body)
		{
			return body is null || body.isKinematic;
		}

		internal static void PhysicsStep(float dt)
		{
			stepColliders.Clear();
			statics.Clear();
			foreach (Collider c in colliders)
			{
				if (Usable(c))
				{
					stepColliders.Add(c);
					if (!c.isTrigger && IsStatic(c.attachedRigidbody))
					{
						statics.Add(c);
					}
				}
			}
			int n = stepColliders.Count;
			Vector3[] smin = new Vector3[statics.Count];
			Vector3[] smax = new Vector3[statics.Count];
			for (int i = 0; i < statics.Count; i++)
			{
				statics[i].GetBox(out smin[i], out smax[i]);
			}

			stepBodies.Clear();
			foreach (Rigidbody body in bodies)
			{
				if (!body.destroyed && body.gameObject.IsActiveLive)
				{
					stepBodies.Add(body);
				}
			}
			foreach (Rigidbody body in stepBodies)
			{
				if (!body.isKinematic)
				{
					Vector3 v = body.velocity;
					foreach (Component own in body.gameObject.components)
					{
						if (own is Collider c && !c.isTrigger && Usable(c))
						{
							c.GetBox(out Vector3 min, out Vector3 max);
							for (int i = 0; i < statics.Count; i++)
							{
								Collider s = statics[i];
								if (s.gameObject != body.gameObject && !Physics.ignored.Contains(LayerKey(c, s)) && Overlap(min, max, smin[i], smax[i]))
								{
									v = Block(v, min, max, smin[i], smax[i]);
								}
							}
						}
					}
					body.velocity = v;
					if (!body.hasTarget)
					{
						body.transform.position += v * dt;
					}
				}
				if (body.hasTarget)
				{
					body.transform.position = body.target;
					body.hasTarget = false;
				}
			}

			// Sorted by the boxes' lowest z, a collider only meets those that start before its end.
			Vector3[] min2 = new Vector3[n];
			Vector3[] max2 = new Vector3[n];
			Rigidbody[] rb = new Rigidbody[n];
			float[] order = new float[n];
			Collider[] sorted = stepColliders.ToArray();
			for (int i = 0; i < n; i++)
			{
				sorted[i].GetBox(out min2[i], out max2[i]);
				order[i] = min2[i].z;
			}
			int[] index = new int[n];
			for (int i = 0; i < n; i++)
			{
				index[i] = i;
			}
			Array.Sort(order, index);
			for (int i = 0; i < n; i++)
			{
				rb[i] = sorted[i].attachedRigidbody;
			}
			nextContacts.Clear();
			List<Contact> began = new List<Contact>();
			for (int ii = 0; ii < n; ii++)
			{
				int i = index[ii];
				Collider a = sorted[i];
				for (int jj = ii + 1; jj < n && order[jj] - max2[i].z <= -Touch; jj++)
				{
					int j = index[jj];
					Collider b = sorted[j];
					// Only static-static pairs are skipped here, so two touching non-trigger
					// colliders where one is kinematic and the other kinematic or static still get
					// OnCollisionEnter and Exit, which Unity does not send.
					if (rb[i] is null && rb[j] is null || ReferenceEquals(a.gameObject, b.gameObject) || !Overlap(min2[i], max2[i], min2[j], max2[j]))
					{
						continue;
					}
					if (Physics.ignored.Contains(LayerKey(a, b)))
					{
						continue;
					}
					long key = a.id < b.id ? ((long)a.id << 32) | (uint)b.id : ((long)b.id << 32) | (uint)a.id;
					if (!contacts.TryGetValue(key, out Contact contact))
					{
						contact = new Contact { a = a, b = b };
						began.Add(contact);
					}
					nextContacts[key] = contact;
				}
			}
			List<Contact> ended = new List<Contact>();
			foreach (KeyValuePair<long, Contact> pair in contacts)
			{
				if (!nextContacts.ContainsKey(pair.Key))
				{
					ended.Add(pair.Value);
				}
			}
			Dictionary<long, Contact> swap = contacts;
			contacts = nextContacts;
			nextContacts = swap;

			foreach (Contact c in began)
			{
				if (!Usable(c.a) || !Usable(c.b))
				{
					continue;
				}
				Rigidbody ra = c.a.attachedRigidbody;
				Rigidbody rbb = c.b.attachedRigidbody;
				if (!c.a.isTrigger && !c.b.isTrigger && !IsStatic(ra) && !IsStatic(rbb))
				{
					// The struck body takes the velocity of the faster one.
					float sa = ra.velocity.sqrMagnitude;
					float sb = rbb.velocity.sqrMagnitude;
					if (sa > sb)
					{
						rbb.velocity = ra.velocity;
					}
					else if (sb > sa)
					{
						ra.velocity = rbb.velocity;
					}
				}
				Notify(c, "Enter");
			}
			foreach (Contact c in ended)
			{
				// Destroyed, disabled or deactivated colliders just drop out.
				if (Usable(c.a) && Usable(c.b))
				{
					Notify(c, "Exit");
				}
			}
		}

		private static int LayerKey(Collider a, Collider b)
		{
			int la = a.gameObject.layer;
			int lb = b.gameObject.layer;
			return Math.Min(la, lb) * 64 + Math.Max(la, lb);
		}

		// Removes the part of v that points into the static box, along the axis where the boxes
		// overlap least (y first on a tie).
		private static Vector3 Block(Vector3 v, Vector3 min, Vector3 max, Vector3 smin, Vector3 smax)
		{
			int axis = -1;
			float least = float.MaxValue;
			bool below = false;
			foreach (int k in AxisOrder)
			{
				float fromBelow = max[k] - smin[k];
				float fromAbove = smax[k] - min[k];
				float pen = Math.Min(fromBelow, fromAbove);
				if (pen < least)
				{
					least = pen;
					axis = k;
					below = fromBelow < fromAbove;
				}
			}
			if (below ? v[axis] > 0 : v[axis] < 0)
			{
				v[axis] = 0;
			}
			return v;
		}
	}
}
