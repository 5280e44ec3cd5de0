// Stand-in for the 2D sprite toolkit's tk2dSpriteAnimator: plays a sprite clip, advanced each frame in LateUpdate.
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour
{
	/// <summary>Seconds the clip has played (no frames are kept; tests read this).</summary>
	public float	clipTime;

	public virtual void LateUpdate()
	{
		UpdateAnimation(Time.deltaTime);
	}

	public void UpdateAnimation(float deltaTime)
	{
		clipTime	+= deltaTime;
	}
}
