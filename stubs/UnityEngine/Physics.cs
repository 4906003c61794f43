// Stand-in for the Unity engine (not Unity's code): Physics (rays over colliders, rigidbody steps, trigger/collision messages, mouse messages under the cursor).
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		static readonly Vector3 DefaultGravity = new Vector3(0f, -9.81f, 0f);

		public static Vector3 gravity = DefaultGravity;

		// ignoredLayers[a] has bit b set when layers a and b do not collide.
		static readonly int[] ignoredLayers = new int[32];

		sealed class PairComparer : IEqualityComparer<Pair>
		{
			public bool Equals(Pair x, Pair y)
			{
				return ReferenceEquals(x.A, y.A) && ReferenceEquals(x.B, y.B);
			}

			public int GetHashCode(Pair p)
			{
				return RuntimeHelpers.GetHashCode(p.A) * 397 ^ RuntimeHelpers.GetHashCode(p.B);
			}
		}

		struct Pair
		{
			public Collider A;
			public Collider B;
			public bool Trigger;
		}

		static Dictionary<Pair, bool> touching = new Dictionary<Pair, bool>(new PairComparer());
		static GameObject hovered;
		static GameObject pressed;

		// ---------------- layers ----------------

		public static void IgnoreLayerCollision(int layer1, int layer2)
		{
			IgnoreLayerCollision(layer1, layer2, true);
		}

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31)
				throw new System.ArgumentException("layer numbers must be between 0 and 31");
			if (ignore)
			{
				ignoredLayers[layer1] |= 1 << layer2;
				ignoredLayers[layer2] |= 1 << layer1;
			}
			else
			{
				ignoredLayers[layer1] &= ~(1 << layer2);
				ignoredLayers[layer2] &= ~(1 << layer1);
			}
		}

		public static bool GetIgnoreLayerCollision(int layer1, int layer2)
		{
			if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31)
				return false;
			return (ignoredLayers[layer1] & (1 << layer2)) != 0;
		}

		// ---------------- rays ----------------

		static List<Collider> LiveColliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider c = o as Collider;
				if (c != null && c.IsLive)
					list.Add(c);
			}
			return list;
		}

		static List<RaycastHit> AllHits(Ray ray, float maxDistance, int layerMask)
		{
			Ray r = new Ray(ray.origin, ray.direction.normalized);
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in LiveColliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0)
					continue;
				RaycastHit hit;
				if (c.RayTest(r, maxDistance, out hit))
					hits.Add(hit);
			}
			hits.Sort((x, y) => x.distance.CompareTo(y.distance));
			return hits;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = AllHits(ray, maxDistance, layerMask);
			hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
			return hits.Count > 0;
		}

		// ---------------- host: the physics step ----------------

		static bool Alive(Object o)
		{
			return o != null;
		}

		// Rigidbodies move, then overlapping collider pairs get enter / stay / exit messages.
		public static void HostSimulate(float dt)
		{
			foreach (Object o in Object.FindObjectsOfType(typeof(Rigidbody)))
			{
				Rigidbody rb = o as Rigidbody;
				if (rb != null && rb.gameObject.activeInHierarchy)
					rb.Step(dt);
			}

			List<Collider> colliders = LiveColliders();
			int n = colliders.Count;
			Bounds[] bounds = new Bounds[n];
			Rigidbody[] bodies = new Rigidbody[n];
			for (int i = 0; i < n; i++)
			{
				bounds[i] = colliders[i].bounds;
				bodies[i] = colliders[i].attachedRigidbody;
			}

			Dictionary<Pair, bool> now = new Dictionary<Pair, bool>(new PairComparer());
			List<KeyValuePair<Pair, string>> messages = new List<KeyValuePair<Pair, string>>();
			for (int i = 0; i < n; i++)
			{
				for (int j = i + 1; j < n; j++)
				{
					Rigidbody ra = bodies[i], rb = bodies[j];
					if (ra == null && rb == null)
						continue;
					if (ra != null && ReferenceEquals(ra, rb))
						continue;
					Collider a = colliders[i], b = colliders[j];
					if (GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer))
						continue;
					// The test uses the axis-aligned bounds boxes only, so two spheres or capsules
					// whose boxes overlap get contact messages and are pushed apart even when
					// their shapes do not touch. Unity tests the real collider shapes.
					if (!bounds[i].Intersects(bounds[j]))
						continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && (ra == null || ra.isKinematic) && (rb == null || rb.isKinematic))
						continue;
					// Keep one order per pair so that it is found again next step.
					Pair pair = RuntimeHelpers.GetHashCode(a) <= RuntimeHelpers.GetHashCode(b)
						? new Pair { A = a, B = b, Trigger = trigger }
						: new Pair { A = b, B = a, Trigger = trigger };
					now[pair] = true;
					bool wasTouching = touching.ContainsKey(pair);
					messages.Add(new KeyValuePair<Pair, string>(pair, trigger ? (wasTouching ? "OnTriggerStay" : "OnTriggerEnter") : (wasTouching ? "OnCollisionStay" : "OnCollisionEnter")));
					if (!trigger)
						Separate(pair.A, pair.B, bounds[i], bounds[j], ReferenceEquals(pair.A, a));
				}
			}
			// Pairs that moved apart; pairs whose collider was disabled, deactivated or destroyed end silently, as in Unity.
			foreach (Pair old in touching.Keys)
			{
				if (now.ContainsKey(old))
					continue;
				if (!old.A.IsLive || !old.B.IsLive)
					continue;
				messages.Add(new KeyValuePair<Pair, string>(old, old.Trigger ? "OnTriggerExit" : "OnCollisionExit"));
			}
			touching = now;

			foreach (KeyValuePair<Pair, string> m in messages)
			{
				Pair p = m.Key;
				if (!Alive(p.A) || !Alive(p.B))
					continue;
				if (p.Trigger)
				{
					SendContact(p.A, m.Value, p.B);
					SendContact(p.B, m.Value, p.A);
				}
				else
				{
					SendContact(p.A, m.Value, MakeCollision(p.A, p.B));
					SendContact(p.B, m.Value, MakeCollision(p.B, p.A));
				}
			}
		}

		static Collision MakeCollision(Collider self, Collider other)
		{
			Rigidbody mine = self.attachedRigidbody;
			Rigidbody theirs = other.attachedRigidbody;
			Vector3 v = (Alive(mine) ? mine.velocity : Vector3.zero) - (Alive(theirs) ? theirs.velocity : Vector3.zero);
			return new Collision { other = other, relative = v };
		}

		// To the collider's object, and to its rigidbody's object when that is another one.
		static void SendContact(Collider self, string message, object argument)
		{
			GameObject go = self.gameObject;
			go.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
			Rigidbody body = self.attachedRigidbody;
			if (Alive(body) && !ReferenceEquals(body.gameObject, go) && Alive(self) && Alive(body))
				body.gameObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
		}

		// A simple stop: moving bodies are pushed out along the axis of least overlap and lose their velocity into each other.
		static void Separate(Collider a, Collider b, Bounds boundsOfFirst, Bounds boundsOfSecond, bool firstIsA)
		{
			Bounds ba = firstIsA ? boundsOfFirst : boundsOfSecond;
			Bounds bb = firstIsA ? boundsOfSecond : boundsOfFirst;
			Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
			bool movesA = ra != null && !ra.isKinematic;
			bool movesB = rb != null && !rb.isKinematic;
			if (!movesA && !movesB)
				return;
			int axis = 0;
			float overlap = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float o = Mathf.Min(ba.max[i], bb.max[i]) - Mathf.Max(ba.min[i], bb.min[i]);
				if (o < overlap)
				{
					overlap = o;
					axis = i;
				}
			}
			// Direction from b to a along the axis.
			float dir = ba.center[axis] >= bb.center[axis] ? 1f : -1f;
			// Two moving bodies each take half the overlap, and one moving body takes all of it.
			// Only the velocity part heading into the other body is zeroed: there is no bounce or
			// friction from physic materials and no mass weighting, unlike Unity's solver.
			float shareA = movesA && movesB ? 0.5f : (movesA ? 1f : 0f);
			float shareB = 1f - shareA;
			if (movesA)
			{
				Vector3 push = Vector3.zero;
				push[axis] = dir * overlap * shareA;
				ra.transform.position = ra.transform.position + push;
				Vector3 v = ra.velocity;
				if (v[axis] * dir < 0f)
				{
					v[axis] = 0f;
					ra.velocity = v;
				}
			}
			if (movesB)
			{
				Vector3 push = Vector3.zero;
				push[axis] = -dir * overlap * shareB;
				rb.transform.position = rb.transform.position + push;
				Vector3 v = rb.velocity;
				if (v[axis] * dir > 0f)
				{
					v[axis] = 0f;
					rb.velocity = v;
				}
			}
		}

		// ---------------- host: mouse messages ----------------

		static void SendMouse(GameObject go, string message)
		{
			if (Alive(go))
				go.SendMessage(message, null, SendMessageOptions.DontRequireReceiver);
		}

		// The nearest collider under the mouse (through Camera.main, its culling mask, never "Ignore Raycast")
		// gets OnMouseEnter / Over / Exit as it changes, and OnMouseDown / Drag / Up for the left button.
		public static void HostMouseEvents()
		{
			GameObject now = null;
			// Only Camera.main is raycast, so objects seen only through other cameras never get
			// mouse messages here. Unity's mouse events check the other cameras too.
			Camera cam = Camera.main;
			if (cam != null)
			{
				RaycastHit hit;
				Ray ray = cam.ScreenPointToRay(Input.mousePosition);
				if (Raycast(ray, out hit, cam.farClipPlane, cam.cullingMask & DefaultRaycastLayers))
					now = hit.collider.gameObject;
			}

			if (!ReferenceEquals(now, hovered))
			{
				GameObject before = hovered;
				hovered = now;
				SendMouse(before, "OnMouseExit");
				SendMouse(now, "OnMouseEnter");
			}
			SendMouse(now, "OnMouseOver");

			if (Input.GetMouseButtonDown(0))
			{
				pressed = now;
				SendMouse(now, "OnMouseDown");
			}
			else if (Input.GetMouseButton(0))
			{
				SendMouse(pressed, "OnMouseDrag");
			}
			if (Input.GetMouseButtonUp(0) && pressed != null)
			{
				GameObject released = pressed;
				pressed = null;
				SendMouse(released, "OnMouseUp");
				if (ReferenceEquals(released, now))
					SendMouse(released, "OnMouseUpAsButton");
			}
		}

		public static void HostReset()
		{
			gravity = DefaultGravity;
			for (int i = 0; i < ignoredLayers.Length; i++)
				ignoredLayers[i] = 0;
			touching = new Dictionary<Pair, bool>(new PairComparer());
			hovered = null;
			pressed = null;
		}
	}
}
