// Stand-in for the game engine's Camera and Screen (UnityEngine): orthographic cameras whose pixel size
// is the screen's (float, as in the engine API the scripts use), screen/world conversion, main/current.
namespace UnityEngine
{
	public static class Screen
	{
		internal static int w = 1280;
		internal static int h = 720;

		public static int width { get { return w; } }
		public static int height { get { return h; } }
	}

	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f;

		public float pixelWidth { get { return Screen.w; } }
		public float pixelHeight { get { return Screen.h; } }
		public float aspect { get { return pixelWidth / pixelHeight; } }

		// The first enabled camera on an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach(Object o in Runtime.FindActive(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if(c.enabled && c.gameObject.tag == "MainCamera")
					{
						return c;
					}
				}
				return null;
			}
		}

		// The main camera, else the first enabled camera.
		public static Camera current
		{
			get
			{
				Camera m = main;
				if(m != null)
				{
					return m;
				}
				foreach(Object o in Runtime.FindActive(typeof(Camera)))
				{
					if(((Camera)o).enabled)
					{
						return (Camera)o;
					}
				}
				return null;
			}
		}

		// Screen pixels (origin bottom left) to world; z is the distance in front of the camera.
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float hx = orthographicSize * aspect;
			Vector3 local = new Vector3((p.x / pixelWidth * 2f - 1f) * hx, (p.y / pixelHeight * 2f - 1f) * orthographicSize, p.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float hx = orthographicSize * aspect;
			return new Vector3((local.x / hx + 1f) / 2f * pixelWidth, (local.y / orthographicSize + 1f) / 2f * pixelHeight, local.z);
		}

		public Ray ScreenPointToRay(Vector3 p)
		{
			// From the near clip plane, 0.3 in front of the camera.
			Vector3 origin = ScreenToWorldPoint(new Vector3(p.x, p.y, 0.3f));
			return new Ray(origin, transform.rotation * Vector3.forward);
		}

		// The world rectangle the camera sees (x, y only).
		internal Bounds ViewBounds()
		{
			return new Bounds(transform.position, new Vector3(orthographicSize * aspect * 2f, orthographicSize * 2f, float.MaxValue));
		}
	}
}
