// Stand-in for the skeletal animation plug-in's BoneData (Spine): a bone's name, parent and setup pose.

namespace Spine
{
	public class BoneData
	{
		public string	Name;
		public BoneData	Parent;

		/// <summary>Setup pose relative to the parent bone (rotation in degrees).</summary>
		public float	x;
		public float	y;
		public float	rotation;
		public float	scaleX	= 1;
		public float	scaleY	= 1;

		public BoneData(string name, BoneData parent)
		{
			Name	= name;
			Parent	= parent;
		}
	}
}
