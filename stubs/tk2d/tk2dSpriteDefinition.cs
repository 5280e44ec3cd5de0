// Stand-in for the 2D sprite toolkit's tk2dSpriteDefinition: one sprite of a collection, its UVs, bounds and material.
using System;
using UnityEngine;

[Serializable]
public class tk2dSpriteDefinition
{
	/// <summary>Tk2d: the sprite lies turned in the atlas.</summary>
	public enum FlipMode
	{
		None,
		Tk2d
	}

	public string		name;
	public Vector2[]	uvs;
	public FlipMode		flipped;

	/// <summary>[0] centre, [1] size, in world units; untrimmed is the sprite before empty borders were cut.</summary>
	public Vector3[]	boundsData;
	public Vector3[]	untrimmedBoundsData;

	/// <summary>World units per texel.</summary>
	public Vector2		texelSize;
	public Material		material;
}
