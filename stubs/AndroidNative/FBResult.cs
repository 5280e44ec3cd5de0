// Stand-in for the social sharing plug-in's FBResult: the answer of a Facebook call, its text being JSON.
using UnityEngine;

public class FBResult
{
	public string		Text;
	public string		Error;
	public Texture2D	Texture;

	public FBResult(string text)
	{
		Text	= text;
	}
}
