// Stand-in for the skeletal animation plug-in's Attachment (Spine): the base of what a skin puts in a slot.

namespace Spine
{
	public abstract class Attachment
	{
	}
}
