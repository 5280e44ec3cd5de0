// Stand-in for the skeletal animation plug-in's BoneData (Spine): a bone's name, parent and setup position.

namespace Spine
{
	public class BoneData
	{
		public string	Name;
		public BoneData	Parent;

		/// <summary>Setup position relative to the parent bone; bones are neither rotated nor scaled.</summary>
		public float	x;
		public float	y;

		public BoneData(string name, BoneData parent)
		{
			Name	= name;
			Parent	= parent;
		}
	}
}
