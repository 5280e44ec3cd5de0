/*
 * Read-only touch snapshot that can be built from a Unity Touch or from explicit values, such as
 * for mouse input.
 */
using UnityEngine;

public struct tk2dUITouch
{
	/// <summary>
	/// A fixed finger id that marks the mouse pointer apart from real touches.
	/// </summary>
	public const int MOUSE_POINTER_FINGER_ID = 9999;

	public TouchPhase phase { get; private set; }

	public int fingerId { get; private set; }

	public Vector2 position { get; private set; }

	public Vector2 deltaPosition { get; private set; }

	public float deltaTime { get; private set; }

	public tk2dUITouch(TouchPhase _phase, int _fingerId, Vector2 _position, Vector2 _deltaPosition, float _deltaTime)
	{
		// A struct with auto-properties must be fully assigned before its setters can be called,
		// so it is zeroed first.
		this = default(tk2dUITouch);
		phase = _phase;
		fingerId = _fingerId;
		position = _position;
		deltaPosition = _deltaPosition;
		deltaTime = _deltaTime;
	}

	public tk2dUITouch(Touch touch)
	{
		this = default(tk2dUITouch);
		phase = touch.phase;
		fingerId = touch.fingerId;
		position = touch.position;
		deltaPosition = touch.deltaPosition;
		deltaTime = touch.deltaTime;
	}

	public override string ToString()
	{
		// Fields are joined with commas in declaration order.
		return phase.ToString() + "," + fingerId + "," + position + "," + deltaPosition + "," + deltaTime;
	}
}
