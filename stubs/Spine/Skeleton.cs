// Stand-in for the skeletal animation plug-in's Skeleton (Spine): the live bones made from a SkeletonData.
using System.Collections.Generic;

namespace Spine
{
	public class Skeleton
	{
		public SkeletonData	Data;
		public List<Bone>	Bones	= new List<Bone>();

		public Skeleton(SkeletonData data)
		{
			Data	= data;
			for(int i=0;i<data.Bones.Count;i++)
			{
				BoneData boneData	= data.Bones[i];
				Bone parent			= boneData.Parent == null ? null : Bones[data.Bones.IndexOf(boneData.Parent)];
				Bones.Add(new Bone(boneData, parent));
			}
			SetToSetupPose();
		}

		public void SetToSetupPose()
		{
			for(int i=0;i<Bones.Count;i++)
			{
				Bones[i].UpdateWorldTransform();
			}
		}
	}
}
