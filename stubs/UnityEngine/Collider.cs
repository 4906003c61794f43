// Stand-in for the Unity engine (not Unity's code): colliders (box, sphere, capsule, mesh as a box) with world bounds and ray tests, RaycastHit and Collision.
namespace UnityEngine
{
	public struct RaycastHit
	{
		Vector3 hitPoint;
		/// <summary>
		/// The normal is kept but no property here returns it, unlike Unity's RaycastHit, which
		/// also offers normal, transform and rigidbody.
		/// </summary>
		Vector3 hitNormal;
		float hitDistance;
		Collider hitCollider;

		internal RaycastHit(Vector3 point, Vector3 normal, float distance, Collider collider)
		{
			hitPoint = point;
			hitNormal = normal;
			hitDistance = distance;
			hitCollider = collider;
		}

		public Vector3 point { get { return hitPoint; } set { hitPoint = value; } }
		public float distance { get { return hitDistance; } set { hitDistance = value; } }
		public Collider collider { get { return hitCollider; } }
	}

	public class Collision
	{
		internal Collider other;
		/// <summary>
		/// No public property here returns relative; Unity's Collision also offers
		/// relativeVelocity, contacts, gameObject, transform and rigidbody, which this stub lacks.
		/// </summary>
		internal Vector3 relative;

		public Collider collider { get { return other; } }
	}

	public class Collider : Component
	{
		bool colliderEnabled = true;
		public bool isTrigger;

		public bool enabled
		{
			get { return colliderEnabled; }
			set { colliderEnabled = value; }
		}

		// The Rigidbody on this object or the nearest parent that has one.
		public Rigidbody attachedRigidbody
		{
			get
			{
				Transform t = transform;
				while (t != null)
				{
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb != null)
						return rb;
					t = t.parent;
				}
				return null;
			}
		}

		// Enabled and on an active object: takes part in rays, triggers and collisions.
		internal bool IsLive
		{
			get { return this != null && colliderEnabled && gameObject.activeInHierarchy; }
		}

		// World-space axis-aligned box around the collider.
		public Bounds bounds
		{
			// The box is computed even when the collider is disabled or its object inactive,
			// unlike Unity, which gives an empty box in those cases.
			get { return ComputeBounds(); }
		}

		internal virtual Bounds ComputeBounds()
		{
			return BoxBounds(Vector3.zero, Vector3.one);
		}

		internal virtual bool RayTest(Ray ray, float maxDistance, out RaycastHit hit)
		{
			return RayBox(ray, maxDistance, Vector3.zero, Vector3.one, out hit);
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			if (!IsLive)
				return false;
			return RayTest(new Ray(ray.origin, ray.direction.normalized), maxDistance, out hitInfo);
		}

		// --- shared shapes ---

		// The box (center, size) of the local space, through the transform's position, rotation and scale.
		internal Bounds BoxBounds(Vector3 center, Vector3 size)
		{
			Vector3 h = size * 0.5f;
			Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z);
				b.Encapsulate(transform.TransformPoint(center + corner));
			}
			return b;
		}

		// Slab test in local space; the ray's parameter is the same in both spaces since the mapping is affine.
		internal bool RayBox(Ray ray, float maxDistance, Vector3 center, Vector3 size, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Vector3 o = transform.InverseTransformPoint(ray.origin);
			Vector3 p1 = transform.InverseTransformPoint(ray.origin + ray.direction);
			Vector3 d = p1 - o;
			Vector3 min = center - size * 0.5f;
			Vector3 max = center + size * 0.5f;
			float tNear = float.NegativeInfinity;
			float tFar = float.PositiveInfinity;
			int axis = -1;
			float sign = 0f;
			for (int i = 0; i < 3; i++)
			{
				float oi = o[i], di = d[i], lo = min[i], hi = max[i];
				if (Mathf.Abs(di) < 1e-9f)
				{
					if (oi < lo || oi > hi)
						return false;
					continue;
				}
				float t1 = (lo - oi) / di;
				float t2 = (hi - oi) / di;
				float s = -1f;
				if (t1 > t2)
				{
					float tmp = t1;
					t1 = t2;
					t2 = tmp;
					s = 1f;
				}
				if (t1 > tNear)
				{
					tNear = t1;
					axis = i;
					sign = s;
				}
				if (t2 < tFar)
					tFar = t2;
				if (tNear > tFar)
					return false;
			}
			// A ray starting inside the collider does not hit it (as in Unity).
			if (axis < 0 || tNear < 0f || tNear > maxDistance)
				return false;
			Vector3 localNormal = Vector3.zero;
			localNormal[axis] = sign;
			Vector3 s3 = transform.lossyScale;
			Vector3 n = new Vector3(s3.x != 0f ? localNormal.x / s3.x : 0f, s3.y != 0f ? localNormal.y / s3.y : 0f, s3.z != 0f ? localNormal.z / s3.z : 0f);
			Vector3 worldNormal = (transform.rotation * n).normalized;
			hit = new RaycastHit(ray.GetPoint(tNear), worldNormal, tNear, this);
			return true;
		}

		internal static bool RaySphere(Ray ray, Vector3 c, float r, out float t)
		{
			t = 0f;
			Vector3 oc = ray.origin - c;
			float b = Vector3.Dot(oc, ray.direction);
			float cc = Vector3.Dot(oc, oc) - r * r;
			float disc = b * b - cc;
			if (disc < 0f || cc < 0f)
				return false;
			t = -b - Mathf.Sqrt(disc);
			return t >= 0f;
		}

		internal static float MaxAbs(float a, float b)
		{
			return Mathf.Max(Mathf.Abs(a), Mathf.Abs(b));
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override Bounds ComputeBounds()
		{
			return BoxBounds(center, size);
		}

		internal override bool RayTest(Ray ray, float maxDistance, out RaycastHit hit)
		{
			return RayBox(ray, maxDistance, center, size, out hit);
		}
	}

	// Ray tests and bounds use the box of the mesh's bounds, or a unit box when it has none.
	public class MeshCollider : Collider
	{
		/// <summary>
		/// Rays and bounds use only the box around the mesh's bounds, unlike Unity, which tests the
		/// mesh's own triangles.
		/// </summary>
		public Mesh sharedMesh;

		void LocalBox(out Vector3 center, out Vector3 size)
		{
			center = Vector3.zero;
			size = Vector3.one;
			if (sharedMesh != null)
			{
				Bounds b = sharedMesh.bounds;
				if (b.size != Vector3.zero)
				{
					center = b.center;
					size = b.size;
				}
			}
		}

		internal override Bounds ComputeBounds()
		{
			Vector3 c, s;
			LocalBox(out c, out s);
			return BoxBounds(c, s);
		}

		internal override bool RayTest(Ray ray, float maxDistance, out RaycastHit hit)
		{
			Vector3 c, s;
			LocalBox(out c, out s);
			return RayBox(ray, maxDistance, c, s, out hit);
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return Mathf.Abs(radius) * Mathf.Max(Mathf.Abs(s.x), MaxAbs(s.y, s.z));
			}
		}

		internal override Bounds ComputeBounds()
		{
			float r = WorldRadius;
			return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
		}

		internal override bool RayTest(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Vector3 c = transform.TransformPoint(center);
			float t;
			if (!RaySphere(ray, c, WorldRadius, out t) || t > maxDistance)
				return false;
			Vector3 p = ray.GetPoint(t);
			hit = new RaycastHit(p, (p - c).normalized, t, this);
			return true;
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		// 0 = X, 1 = Y, 2 = Z axis.
		public int direction = 1;

		// The segment between the two end spheres' centres, and the radius, in world space.
		void WorldShape(out Vector3 a, out Vector3 b, out float r)
		{
			Vector3 s = transform.lossyScale;
			int axis = Mathf.Clamp(direction, 0, 2);
			Vector3 localAxis = Vector3.zero;
			localAxis[axis] = 1f;
			float axisScale = Mathf.Abs(s[axis]);
			float radiusScale = axis == 0 ? MaxAbs(s.y, s.z) : (axis == 1 ? MaxAbs(s.x, s.z) : MaxAbs(s.x, s.y));
			r = Mathf.Abs(radius) * radiusScale;
			float half = Mathf.Max(0f, Mathf.Abs(height) * axisScale * 0.5f - r);
			Vector3 c = transform.TransformPoint(center);
			Vector3 worldAxis = (transform.rotation * localAxis).normalized;
			a = c - worldAxis * half;
			b = c + worldAxis * half;
		}

		internal override Bounds ComputeBounds()
		{
			Vector3 a, b;
			float r;
			WorldShape(out a, out b, out r);
			Bounds result = new Bounds(a, new Vector3(r, r, r) * 2f);
			result.Encapsulate(new Bounds(b, new Vector3(r, r, r) * 2f));
			return result;
		}

		internal override bool RayTest(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Vector3 a, b;
			float r;
			WorldShape(out a, out b, out r);
			float best = float.PositiveInfinity;
			Vector3 bestNormal = Vector3.zero;
			float t;
			if (RaySphere(ray, a, r, out t) && t < best)
			{
				best = t;
				bestNormal = (ray.GetPoint(t) - a).normalized;
			}
			if (RaySphere(ray, b, r, out t) && t < best)
			{
				best = t;
				bestNormal = (ray.GetPoint(t) - b).normalized;
			}
			// The cylinder between the spheres.
			Vector3 ba = b - a;
			Vector3 oc = ray.origin - a;
			float baba = Vector3.Dot(ba, ba);
			if (baba > 1e-12f)
			{
				float bard = Vector3.Dot(ba, ray.direction);
				float baoc = Vector3.Dot(ba, oc);
				float k2 = baba - bard * bard;
				float k1 = baba * Vector3.Dot(oc, ray.direction) - baoc * bard;
				float k0 = baba * Vector3.Dot(oc, oc) - baoc * baoc - r * r * baba;
				float h = k1 * k1 - k2 * k0;
				if (k2 > 1e-12f && h >= 0f && k0 >= 0f)
				{
					t = (-k1 - Mathf.Sqrt(h)) / k2;
					float y = baoc + t * bard;
					if (t >= 0f && y > 0f && y < baba && t < best)
					{
						best = t;
						Vector3 p = ray.GetPoint(t);
						Vector3 onAxis = a + ba * (y / baba);
						bestNormal = (p - onAxis).normalized;
					}
				}
			}
			if (float.IsInfinity(best) || best > maxDistance)
				return false;
			hit = new RaycastHit(ray.GetPoint(best), bestNormal, best, this);
			return true;
		}
	}
}
