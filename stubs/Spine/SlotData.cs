// Stand-in for the skeletal animation plug-in's SlotData (Spine): a named slot on a bone.

namespace Spine
{
	public class SlotData
	{
		public string	Name;
		public BoneData	BoneData;

		public SlotData(string name, BoneData boneData)
		{
			Name		= name;
			BoneData	= boneData;
		}
	}
}
