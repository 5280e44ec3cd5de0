// Stand-in for the social sharing plug-in's TwitterManagerInterface: what the Twitter manager offers.
using UnityEngine;

public interface TwitterManagerInterface
{
	bool IsAuthed { get; }

	void addEventListener(string eventName, DataEventHandlerFunction handler);
	void Init(string consumerKey, string consumerSecret);
	void AuthenticateUser();
	void LogOut();
	void Post(string status);
	void Post(string status, Texture2D image);
}
