// Stand-in for the game engine's Input (UnityEngine): touches and mouse as the host sets them
// (EngineHost.SetTouches / SetMouse), taking effect at the start of the next frame.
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
		private static bool mouseDown;
		private static bool mouseWasDown;
		private static bool nextMouseDown;
		private static Vector3 nextMousePosition;

		public static int touchCount { get { return current.Length; } }
		public static Vector3 mousePosition { get; private set; }

		public static Touch GetTouch(int index)
		{
			return current[index];
		}

		// Only button 0 (the host's one mouse button) is ever down.
		public static bool GetMouseButton(int button)
		{
			return button == 0 && mouseDown;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && mouseDown && !mouseWasDown;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button == 0 && !mouseDown && mouseWasDown;
		}

		internal static void SetTouches(Touch[] touches)
		{
			next = touches ?? new Touch[0];
		}

		internal static void SetMouse(Vector3 position, bool down)
		{
			nextMousePosition = position;
			nextMouseDown = down;
		}

		internal static void BeginFrame()
		{
			current = next;
			mouseWasDown = mouseDown;
			mouseDown = nextMouseDown;
			mousePosition = nextMousePosition;
		}

		internal static void Reset()
		{
			current = new Touch[0];
			next = new Touch[0];
			mouseDown = mouseWasDown = nextMouseDown = false;
			nextMousePosition = Vector3.zero;
			mousePosition = Vector3.zero;
		}
	}
}
