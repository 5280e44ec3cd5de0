/*
 * Chains social login and posting on top of the Android manager's events. Post needs authorization
 * and Login needs initialization. When a step is missing, that step runs first with a
 * continuation. On code 0 the continuation retries the original call; otherwise it passes the code
 * to the caller. The state flags are static, so they are shared across instances. Each Login or
 * Post callback removes itself from its multicast field after firing.
 */
using System;
using UnityEngine;

public class TwitTest : MonoBehaviour
{
	/// <summary>
	/// Callback codes in this class are 0 for success and 1 for failure, from OnAuthFailed and
	/// OnPostFailed.
	/// </summary>
	public delegate void Event_f(int _err_type);

	private TwitterManagerInterface instance;

	private static bool IsUserInfoLoaded;

	private static bool IsFriendsInfoLoaded;

	private static bool IsAuthorized;

	private static bool IsInitiated;

	private Event_f OnInitEvent;

	private Event_f OnAuthEvent;

	private Event_f OnPostEvent;

	private static string TWITTER_CONSUMER_KEY = "YOUR_TWITTER_CONSUMER_KEY";

	private static string TWITTER_CONSUMER_SECRET = "YOUR_TWITTER_CONSUMER_SECRET";

	private void LogOutput(string _text, string _separator = "\n")
	{
	}

	private string CEventDataToStr(object _data)
	{
		TWResult tWResult = _data as TWResult;
		if (tWResult != null)
		{
			return "{ text:" + tWResult.data + " }";
		}
		// Other data is converted through string concatenation, so null becomes an empty string.
		return _data + string.Empty;
	}

	private void Awake()
	{
		// Awake must run before Init, Login or Post, since they all call through instance.
		instance = AndroidTwitterManager.instance;
		instance.addEventListener("twitter_inited", OnInit);
		instance.addEventListener("authentication_succeeded", OnAuth);
		instance.addEventListener("authentication_failed", OnAuthFailed);
		instance.addEventListener("post_succeeded", OnPost);
		instance.addEventListener("post_failed", OnPostFailed);
		instance.addEventListener("user_data_loaded", OnUserDataLoaded);
		instance.addEventListener("user_data_failed_to_load", OnUserDataLoadFailed);
	}

	private void Init(Event_f _onInit = null)
	{
		LogOutput("Start Init");
		Event_f _init_event = null;
		// OnInitEvent holds only one callback, and it is cleared after one call. A second Init
		// before the event arrives replaces the first caller's callback.
		_init_event = delegate(int _err_type)
		{
			LogOutput("_init_event " + _err_type);
			if (_onInit != null)
			{
				_onInit(_err_type);
			}
			OnInitEvent = null;
		};
		OnInitEvent = _init_event;
		instance.Init(TWITTER_CONSUMER_KEY, TWITTER_CONSUMER_SECRET);
	}

	private void OnInit(CEvent e)
	{
		LogOutput(string.Concat("Init Complete [ id=", e.id, ", name=", e.name, ", data=", CEventDataToStr(e.data), "]"));
		IsInitiated = true;
		if (OnInitEvent != null)
		{
			OnInitEvent(0);
		}
	}

	private void Login(Event_f _onAuth = null)
	{
		Event_f _auth_event = null;
		LogOutput("Try Login");
		if (!IsInitiated)
		{
			Event_f _init_event = null;
			_init_event = delegate(int _err_type)
			{
				LogOutput("_init_event from auth " + _err_type);
				if (_err_type == 0)
				{
					// Re-entering Login after a successful init now finds IsInitiated set and goes
					// on to authentication.
					Login(_onAuth);
				}
				else if (_onAuth != null)
				{
					_onAuth(_err_type);
				}
			};
			Init(_init_event);
			return;
		}
		_auth_event = delegate(int _err_type)
		{
			LogOutput("_auth_event " + _err_type);
			if (_onAuth != null)
			{
				_onAuth(_err_type);
			}
			// Each auth callback fires once and then detaches itself, so later auth events skip
			// it.
			OnAuthEvent = (Event_f)Delegate.Remove(OnAuthEvent, _auth_event);
		};
		OnAuthEvent = (Event_f)Delegate.Combine(OnAuthEvent, _auth_event);
		if (!instance.IsAuthed)
		{
			instance.AuthenticateUser();
		}
		else
		{
			// When already authorized, a synthetic event with id -1 runs the same path, so the
			// pending callbacks still fire.
			OnAuth(new CEvent(-1, "OnAuth", "App was already authorized!", null));
		}
	}

	private void OnAuth(CEvent e)
	{
		LogOutput(string.Concat("Auth Complete [ id=", e.id, ", name=", e.name, ", data=", CEventDataToStr(e.data), "]"));
		IsAuthorized = true;
		if (OnAuthEvent != null)
		{
			OnAuthEvent(0);
		}
	}

	private void OnAuthFailed(CEvent e)
	{
		LogOutput(string.Concat("Auth Failed [ id=", e.id, ", name=", e.name, ", data=", CEventDataToStr(e.data), "]"));
		if (OnAuthEvent != null)
		{
			OnAuthEvent(1);
		}
	}

	private void LogOut()
	{
		LogOutput("Try LogOut");
		// IsInitiated is left set, so the next Login skips Init.
		IsUserInfoLoaded = false;
		IsAuthorized = false;
		instance.LogOut();
	}

	internal void Post(Event_f _onPost = null, string _text = "", Texture2D _image = null)
	{
		Event_f _post_event = null;
		LogOutput("Try Post");
		if (!IsAuthorized)
		{
			Event_f _auth_event = null;
			_auth_event = delegate(int _err_type)
			{
				LogOutput("_auth_event from post " + _err_type);
				if (_err_type == 0)
				{
					// Re-entering Post after successful auth now finds IsAuthorized set and
					// reaches the actual post.
					Post(_onPost, _text, _image);
				}
				else if (_onPost != null)
				{
					_onPost(_err_type);
				}
			};
			Login(_auth_event);
			return;
		}
		_post_event = delegate(int _err_type)
		{
			LogOutput("_post_event " + _err_type);
			if (_onPost != null)
			{
				_onPost(_err_type);
			}
			OnPostEvent = (Event_f)Delegate.Remove(OnPostEvent, _post_event);
		};
		OnPostEvent = (Event_f)Delegate.Combine(OnPostEvent, _post_event);
		// A non-null image selects the overload that attaches it.
		if (_image != null)
		{
			instance.Post(_text, _image);
		}
		else
		{
			instance.Post(_text);
		}
	}

	private void OnPost(CEvent e)
	{
		LogOutput(string.Concat("Post Complete! [ id=", e.id, ", name=", e.name, ", data=", CEventDataToStr(e.data), "]"));
		if (OnPostEvent != null)
		{
			OnPostEvent(0);
		}
	}

	private void OnPostFailed(CEvent e)
	{
		LogOutput(string.Concat("Opps, post failed, something was wrong [ id=", e.id, ", name=", e.name, ", data=", CEventDataToStr(e.data), "]"));
		if (OnPostEvent != null)
		{
			OnPostEvent(1);
		}
	}

	private void OnUserDataLoadFailed(CEvent e)
	{
		LogOutput(string.Concat("Opps, user data load failed, something was wrong [ id=", e.id, ", name=", e.name, ", data=", CEventDataToStr(e.data), "]"));
	}

	private void OnUserDataLoaded(CEvent e)
	{
		// Only this flag is set. A failed load is just logged by OnUserDataLoadFailed.
		IsUserInfoLoaded = true;
	}
}
