// Stand-in of the Unity engine: Camera. It renders nothing, but maps between screen and world points
// as a pinhole or orthographic camera does. Camera.main is the first enabled camera on an active
// object (scenes and their tags are not in this build).
namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Depth = 3
	}

	public sealed class Camera : Behaviour
	{
		public bool isOrthoGraphic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float depth;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType(typeof(Camera)))
					if (c.enabled)
						return c;
				return null;
			}
		}

		public static Camera mainCamera { get { return main; } }

		public float pixelWidth { get { return rect.width * Screen.width; } }
		public float pixelHeight { get { return rect.height * Screen.height; } }
		public float aspect { get { return pixelWidth / pixelHeight; } }

		// Half the view's height at a distance in front of the camera.
		float HalfHeight(float distance)
		{
			return isOrthoGraphic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float vx = (position.x - rect.x * Screen.width) / pixelWidth * 2f - 1f;
			float vy = (position.y - rect.y * Screen.height) / pixelHeight * 2f - 1f;
			float h = HalfHeight(position.z);
			return transform.position + transform.right * (vx * h * aspect) + transform.up * (vy * h) + transform.forward * position.z;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 d = position - transform.position;
			float z = Vector3.Dot(d, transform.forward);
			float h = HalfHeight(z);
			float vx = Vector3.Dot(d, transform.right) / (h * aspect);
			float vy = Vector3.Dot(d, transform.up) / h;
			return new Vector3((vx + 1f) * 0.5f * pixelWidth + rect.x * Screen.width, (vy + 1f) * 0.5f * pixelHeight + rect.y * Screen.height, z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 direction = isOrthoGraphic ? transform.forward : (near - transform.position).normalized;
			return new Ray(near, direction);
		}
	}
}
