// Stand-in for the skeletal animation plug-in's RegionAttachment (Spine): a textured quad placed on a bone.
using System;

namespace Spine
{
	/// <summary>
	/// Corners in offset and uvs run bottom-left, top-left, top-right, bottom-right, as x,y pairs.
	/// </summary>
	public class RegionAttachment : Attachment
	{
		public float	x;
		public float	y;
		public float	rotation;
		public float	scaleX	= 1;
		public float	scaleY	= 1;
		public float	width;
		public float	height;

		public float[]	offset	= new float[8];
		public float[]	uvs		= new float[8];

		/// <summary>The texture region, as SpinePerson records it from a sprite definition (texels).</summary>
		public float	RegionOffsetX;
		public float	RegionOffsetY;
		public float	RegionWidth;
		public float	RegionHeight;
		public float	RegionOriginalWidth;
		public float	RegionOriginalHeight;
		public object	RendererObject;

		public RegionAttachment(string name)
		{
		}

		/// <summary>
		/// (u, v) and (u2, v2) are opposite texture corners: u on the left, v on the top. A rotated
		/// region lies turned a quarter in the texture, so each corner takes the next corner's UV.
		/// </summary>
		public void SetUVs(float u, float v, float u2, float v2, bool rotate)
		{
			float[] corners	= { u, v2, u, v, u2, v, u2, v2 };
			int shift		= rotate ? 2 : 0;
			for(int i=0;i<8;i++)
			{
				uvs[i]		= corners[(i + shift) % 8];
			}
		}

		/// <summary>
		/// The quad is width x height centred on (x, y), scaled by scaleX/scaleY, then turned by
		/// rotation degrees about (x, y).
		/// </summary>
		public void UpdateOffset()
		{
			float halfW		= width / 2 * scaleX;
			float halfH		= height / 2 * scaleY;
			double radians	= rotation * Math.PI / 180;
			float cos		= (float)Math.Cos(radians);
			float sin		= (float)Math.Sin(radians);
			float[] local	= { -halfW, -halfH, -halfW, halfH, halfW, halfH, halfW, -halfH };
			for(int i=0;i<8;i+=2)
			{
				offset[i]		= x + local[i] * cos - local[i + 1] * sin;
				offset[i + 1]	= y + local[i] * sin + local[i + 1] * cos;
			}
		}
	}
}
