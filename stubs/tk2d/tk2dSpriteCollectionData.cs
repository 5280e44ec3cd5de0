// Stand-in for the 2D sprite toolkit's tk2dSpriteCollectionData: a sprite atlas, its sprite definitions by name and its pixel scale.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sprite pixels per world unit are invOrthoSize x halfTargetHeight (100 by default).
/// </summary>
public class tk2dSpriteCollectionData : ScriptableObject
{
	public List<tk2dSpriteDefinition>	spriteDefinitions	= new List<tk2dSpriteDefinition>();
	public float						invOrthoSize		= 1;
	public float						halfTargetHeight	= 100;

	public tk2dSpriteCollectionData inst
	{
		get { return this; }
	}

	/// <summary>Null when no sprite has that name.</summary>
	public tk2dSpriteDefinition GetSpriteDefinition(string name)
	{
		for(int i=0;i<spriteDefinitions.Count;i++)
		{
			if(spriteDefinitions[i].name == name)
			{
				return spriteDefinitions[i];
			}
		}
		return null;
	}
}
