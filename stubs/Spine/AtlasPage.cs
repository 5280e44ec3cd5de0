// Stand-in for the skeletal animation plug-in's AtlasPage (Spine): named only by the TextureLoader interface in src/Spine.

namespace Spine
{
	public class AtlasPage
	{
	}
}
