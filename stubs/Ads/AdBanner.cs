// Stand-in for the ads plug-in's banner: nothing is shown or fetched, it only records whether the banner shows.

public static class AdBanner
{
	/// <summary>True while the banner shows.</summary>
	public static bool shown;

	public static void Show()
	{
		shown	= true;
	}

	public static void Hide()
	{
		shown	= false;
	}
}
