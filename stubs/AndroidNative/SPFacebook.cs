// Stand-in for the social sharing plug-in's SPFacebook: no network; init, login and post succeed at once as for a signed-in account (only a test may make the next post a cancelled dialog).
using UnityEngine;

public class SPFacebook : SocialEventDispatcher
{
	public static readonly SPFacebook	instance	= new SPFacebook();

	public bool	IsLoggedIn	{ get; private set; }

	public void Init()
	{
		dispatch("facebook_inited", null);
	}

	public void Login(string scopes)
	{
		IsLoggedIn	= true;
		dispatch("authentication_succeeded", null);
	}

	public void Logout()
	{
		IsLoggedIn	= false;
	}

	public void Post(string toId, string link, string linkName, string linkCaption, string linkDescription, string picture, string actionName, string actionLink, string reference)
	{
		bool cancelled	= cancelNextPost;
		cancelNextPost	= false;
		dispatch("post_succeeded", new FBResult(cancelled ? "{\"cancelled\":true}" : "{\"id\":\"post_1\"}"));
	}

	private bool	cancelNextPost;

	/// <summary>TEST ONLY (internal, seen by the test assembly): the next Post answers as a share dialog the user cancelled.</summary>
	internal void CancelNextPostForTest()
	{
		cancelNextPost	= true;
	}

	public void PostImage(string caption, Texture2D image)
	{
		dispatch("post_succeeded", new FBResult("{\"id\":\"photo_1\"}"));
	}
}
