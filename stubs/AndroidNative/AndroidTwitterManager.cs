// Stand-in for the social sharing plug-in's AndroidTwitterManager: no network; init, sign-in and post succeed at once as for a signed-in account.
using UnityEngine;

public class AndroidTwitterManager : SocialEventDispatcher, TwitterManagerInterface
{
	public static readonly AndroidTwitterManager	instance	= new AndroidTwitterManager();

	public bool	IsAuthed	{ get; private set; }

	public void Init(string consumerKey, string consumerSecret)
	{
		dispatch("twitter_inited", null);
	}

	public void AuthenticateUser()
	{
		IsAuthed	= true;
		dispatch("authentication_succeeded", null);
	}

	public void LogOut()
	{
		IsAuthed	= false;
	}

	public void Post(string status)
	{
		dispatch("post_succeeded", new TWResult("{\"id\":\"tweet_1\"}"));
	}

	public void Post(string status, Texture2D image)
	{
		dispatch("post_succeeded", new TWResult("{\"id\":\"tweet_1\"}"));
	}
}
