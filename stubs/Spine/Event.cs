// Stand-in for the skeletal animation plug-in's Event (Spine): named only by the Timeline interface in src/Spine.

namespace Spine
{
	public class Event
	{
	}
}
