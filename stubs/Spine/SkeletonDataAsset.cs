// Stand-in for the skeletal animation plug-in's SkeletonDataAsset: the asset a SkeletonAnimation builds from; the host hands it a SkeletonData made in code.
using UnityEngine;

public class SkeletonDataAsset : ScriptableObject
{
	/// <summary>Set by the host (see Spine.SkeletonData for how to build one).</summary>
	public Spine.SkeletonData			skeletonData;
	public tk2dSpriteCollectionData		spriteCollection;
	public float						scale	= 1;

	public Spine.SkeletonData GetSkeletonData(bool quiet)
	{
		if(skeletonData == null && !quiet)
		{
			Debug.LogError("SkeletonDataAsset '" + name + "' has no skeleton data.");
		}
		return skeletonData;
	}
}
