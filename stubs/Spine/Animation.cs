// Stand-in for the skeletal animation plug-in's Animation (Spine): a named clip of a given length; no timelines are kept.

namespace Spine
{
	public class Animation
	{
		public string	Name;
		public float	Duration;

		public Animation(string name, float duration)
		{
			Name		= name;
			Duration	= duration;
		}
	}
}
