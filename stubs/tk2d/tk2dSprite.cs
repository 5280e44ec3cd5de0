// Stand-in for the 2D sprite toolkit's tk2dSprite: a sprite component; the scripts only tint it.
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
	public Color	color	= Color.white;
}
