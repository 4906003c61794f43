// Stand-in for the Unity engine (not Unity's code): Camera (a real perspective / orthographic projection from its transform; renders nothing).
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float depth;
		public int cullingMask = -1;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		float customAspect;

		// Unity 4's old name of fieldOfView.
		public float fov
		{
			get { return fieldOfView; }
			set { fieldOfView = value; }
		}

		public Rect pixelRect
		{
			get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
		}

		// Width / height of the camera's view: from the screen unless set.
		public float aspect
		{
			get
			{
				if (customAspect > 0f)
					return customAspect;
				Rect p = pixelRect;
				return p.height > 0f ? p.width / p.height : 1f;
			}
			set { customAspect = value; }
		}

		// The first enabled camera tagged "MainCamera" on an active object, else the first enabled camera.
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Object o in Object.FindObjectsOfType(typeof(Camera)))
				{
					Camera c = o as Camera;
					if (c == null || !c.enabled || !c.gameObject.activeInHierarchy)
						continue;
					if (c.gameObject.tag == "MainCamera")
						return c;
					if (first == null)
						first = c;
				}
				return first;
			}
		}

		// --- camera space: x right, y up, z along the view (scale of the transform ignored, like Unity's view matrix) ---

		Vector3 WorldToCamera(Vector3 world)
		{
			return Quaternion.Inverse(transform.rotation) * (world - transform.position);
		}

		Vector3 CameraToWorld(Vector3 local)
		{
			return transform.position + transform.rotation * local;
		}

		// Half extents of the view at distance 1 (perspective) or absolute (orthographic).
		float HalfHeightAt(float distance)
		{
			if (orthographic)
				return orthographicSize;
			return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 c = WorldToCamera(position);
			float depthAlong = c.z;
			float halfH = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * depthAlong;
			float halfW = halfH * aspect;
			if (halfH == 0f)
				return new Vector3(0.5f, 0.5f, depthAlong);
			return new Vector3(0.5f + 0.5f * c.x / halfW, 0.5f + 0.5f * c.y / halfH, depthAlong);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float halfH = HalfHeightAt(position.z);
			float halfW = halfH * aspect;
			Vector3 local = new Vector3((position.x * 2f - 1f) * halfW, (position.y * 2f - 1f) * halfH, position.z);
			return CameraToWorld(local);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.width > 0f ? (position.x - p.x) / p.width : 0f, p.height > 0f ? (position.y - p.y) / p.height : 0f, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 onNear = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			if (orthographic)
				return new Ray(onNear, transform.rotation * Vector3.forward);
			return new Ray(onNear, (onNear - transform.position).normalized);
		}

		// Screen pixels (bottom-left origin, as Input.mousePosition) to a ray from the near plane into the scene.
		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}
	}
}
