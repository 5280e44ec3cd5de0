/*
 * Gives UI code frame time that ignores timeScale. Init must be called first, then Update once
 * each frame.
 */
using UnityEngine;

public static class tk2dUITime
{
	private static double lastRealTime = 0.0;

	private static float _deltaTime = 1f / 60f;

	public static float deltaTime
	{
		get
		{
			return _deltaTime;
		}
	}

	public static void Init()
	{
		lastRealTime = Time.realtimeSinceStartup;
		_deltaTime = Time.maximumDeltaTime;
	}

	public static void Update()
	{
		float realtimeSinceStartup = Time.realtimeSinceStartup;
		// Near-zero timeScale would make the division blow up, so real elapsed time is used
		// instead, capped at 1/15 s. Otherwise the scaling is undone: deltaTime 0.01 at timeScale
		// 0.5 gives 0.02.
		if (Time.timeScale < 0.001f)
		{
			_deltaTime = Mathf.Min(1f / 15f, (float)(realtimeSinceStartup - lastRealTime));
		}
		else
		{
			_deltaTime = Time.deltaTime / Time.timeScale;
		}
		lastRealTime = realtimeSinceStartup;
	}
}
