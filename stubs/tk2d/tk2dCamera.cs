// Stand-in for the 2D sprite toolkit's tk2dCamera: marks the UI camera; Instance.camera is its Camera.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
	private static tk2dCamera	instance;

	/// <summary>The live tk2dCamera in the scene (found again after a scene load).</summary>
	public static tk2dCamera Instance
	{
		get
		{
			if(instance == null)
			{
				instance	= FindObjectOfType<tk2dCamera>();
			}
			return instance;
		}
	}
}
