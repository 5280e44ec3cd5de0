// Stand-in for the skeletal animation plug-in's Bone (Spine): a bone of a live skeleton with its world transform.
using System;

namespace Spine
{
	/// <summary>
	/// World values are relative to the skeleton's own object (rotation in degrees). No timelines
	/// are kept, so a bone stays in its setup pose.
	/// </summary>
	public class Bone
	{
		public BoneData	Data;
		public Bone		Parent;

		public float	WorldX;
		public float	WorldY;
		public float	WorldRotation;
		public float	worldScaleX;
		public float	worldScaleY;

		public Bone(BoneData data, Bone parent)
		{
			Data	= data;
			Parent	= parent;
		}

		/// <summary>Computes the world transform from the setup pose; the parent must be done first.</summary>
		public void UpdateWorldTransform()
		{
			if(Parent == null)
			{
				WorldX			= Data.x;
				WorldY			= Data.y;
				WorldRotation	= 0;
				worldScaleX		= 1;
				worldScaleY		= 1;
				return;
			}
			double radians	= Parent.WorldRotation * Math.PI / 180;
			float cos		= (float)Math.Cos(radians);
			float sin		= (float)Math.Sin(radians);
			float px		= Data.x * Parent.worldScaleX;
			float py		= Data.y * Parent.worldScaleY;
			WorldX			= Parent.WorldX + px * cos - py * sin;
			WorldY			= Parent.WorldY + px * sin + py * cos;
			WorldRotation	= Parent.WorldRotation;
			worldScaleX		= Parent.worldScaleX;
			worldScaleY		= Parent.worldScaleY;
		}
	}
}
