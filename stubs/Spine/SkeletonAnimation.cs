// Stand-in for the skeletal animation plug-in's SkeletonAnimation component: a skeleton and its animation state, advanced each frame.
using System;
using UnityEngine;

/// <summary>
/// The skeleton and state are built by Reset() from skeletonDataAsset, which Awake calls (so
/// copies made by Instantiate get their own). A host that sets skeletonDataAsset after adding
/// the component calls Reset() itself.
/// </summary>
public class SkeletonAnimation : MonoBehaviour
{
	public SkeletonDataAsset		skeletonDataAsset;
	public float					timeScale	= 1;

	[NonSerialized]
	public Spine.Skeleton			skeleton;
	[NonSerialized]
	public Spine.AnimationState		state;

	void Awake()
	{
		Reset();
	}

	/// <summary>Builds a new skeleton in setup pose and a new state with no animation.</summary>
	public void Reset()
	{
		skeleton	= null;
		state		= null;
		if(skeletonDataAsset == null)
		{
			return;
		}
		Spine.SkeletonData data	= skeletonDataAsset.GetSkeletonData(false);
		if(data == null)
		{
			return;
		}
		skeleton	= new Spine.Skeleton(data);
		state		= new Spine.AnimationState();
	}

	public void Update()
	{
		UpdateSkeleton(Time.deltaTime);
	}

	/// <summary>Advances the state by deltaTime x timeScale.</summary>
	public void UpdateSkeleton(float deltaTime)
	{
		if(state == null)
		{
			return;
		}
		state.Update(deltaTime * timeScale);
	}
}
