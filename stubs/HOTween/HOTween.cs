// Stand-in for the HOTween tweening plug-in: the scripts only import its namespace and call nothing of it.

namespace Holoville.HOTween
{
	internal static class Placeholder
	{
	}
}
