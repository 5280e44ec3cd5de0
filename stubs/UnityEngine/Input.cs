// Stand-in for the game engine's Input (UnityEngine): touches as the host sets them
// (EngineHost.SetTouches), taking effect at the start of the next frame. The host has no mouse.
namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch
	{
		internal int m_FingerId;
		internal Vector2 m_Position;
		internal Vector2 m_PositionDelta;
		internal TouchPhase m_Phase;

		public int fingerId { get { return m_FingerId; } }
		public Vector2 position { get { return m_Position; } }
		public Vector2 deltaPosition { get { return m_PositionDelta; } }
		public TouchPhase phase { get { return m_Phase; } }
		public float deltaTime { get { return Time.unscaledDeltaTime; } }
	}

	public static class Input
	{
		private static Touch[] current = new Touch[0];
		private static Touch[] next = new Touch[0];

		public static int touchCount { get { return current.Length; } }
		public static Vector3 mousePosition { get { return Vector3.zero; } }

		public static Touch GetTouch(int index)
		{
			return current[index];
		}

		// No mouse: no button is ever down.
		public static bool GetMouseButton(int button)
		{
			return false;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return false;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return false;
		}

		internal static void SetTouches(Touch[] touches)
		{
			next = touches ?? new Touch[0];
		}

		internal static void BeginFrame()
		{
			current = next;
		}

		internal static void Reset()
		{
			current = new Touch[0];
			next = new Touch[0];
		}
	}
}
