/*
 * Wraps SPFacebook's event-based init, login and post calls in chained callbacks that report an
 * integer result: 0 on success, 1 on failure or cancel. Awake subscribes handlers to SPFacebook
 * event names, and those handlers set the static progress flags and fire the private Event_f
 * fields. Post logs in first when not authorized, and Login initializes first when not initiated;
 * each retries itself from the callback once the earlier step reports 0. The per-call post and
 * auth callbacks are added to their Event_f fields and remove themselves after their first run.
 */
using System;
using System.Collections.Generic;
using ANMiniJSON;
using UnityEngine;

public class FBTest : MonoBehaviour
{
    /// <summary>
    /// Result callback used by the helpers below: 0 means success, 1 is passed for a failed init
    /// chain, failed auth, failed post or cancelled post.
    /// </summary>
    public delegate void Event_f(Int32 _err_type);
	
	/// <summary>
	/// Static, so shared by every instance; set by the SPFacebook event handlers and partly cleared
	/// by LogOut.
	/// </summary>
	static bool IsFriendsInfoLoaded;
	static bool IsAuthorized;
	static bool IsInitiated;
	static bool IsUserInfoLoaded = false;

    /// <summary>
    /// Formats an FBResult as its error and text; any other value goes through string
    /// concatenation, so null becomes an empty string.
    /// </summary>
    string CEventDataToStr(object _data)
    {
        FBResult _res = _data as FBResult;

        if ( _res != null)
            return String.Concat("{ error:", _res.Error, ", text:", _res.Text," }");

        return _data + string.Empty;
    }

    private void LogOutput(String _text, string _separator = "\n")
    {
    }

    private Event_f OnInitEvent;
    private Event_f OnPostEvent;
    private Event_f OnAuthEvent;

	#region __Default_methods________________________________________

    void Awake()
    {
		SPFacebook.instance.addEventListener("facebook_inited", OnInit);
		SPFacebook.instance.addEventListener("authentication_succeeded", OnAuth);
		SPFacebook.instance.addEventListener("authentication_failed", OnAuthFailed);
		SPFacebook.instance.addEventListener("user_data_loaded", OnUserDataLoaded);
        SPFacebook.instance.addEventListener("user_data_failed_to_load", OnUserDataLoadFailed);
		SPFacebook.instance.addEventListener("friends_data_loaded", OnFriendsDataLoaded);
        SPFacebook.instance.addEventListener("friends_failed_to_load", OnFriendDataLoadFailed);
		SPFacebook.instance.addEventListener("post_failed", OnPostFailed);
		SPFacebook.instance.addEventListener("post_succeeded", OnPost);
		SPFacebook.instance.addEventListener("game_focus_changed", OnFocusChanged);
    }

	void OnPost(CEvent e)
    {
        LogOutput(String.Concat("Post Complete! [ id=", e.id, ", name=", e.name, ", data=", CEventDataToStr(e.data), "]"));
        FBResult _res = e.data as FBResult;

        if (_res != null)
        {
            LogOutput(String.Concat("FBResult [ Texture=", _res.Texture, ", Text=", _res.Text, ", Error=", _res.Error, "]"));
            // A reply whose JSON holds cancelled: true reports 1; every other reply, including an
            // event without an FBResult, reports 0.
            var _response = Json.Deserialize(_res.Text) as Dictionary<string, object>;

            if (_response.ContainsKey("cancelled") && (bool)_response["cancelled"]){
                if (OnPostEvent != null)
                    OnPostEvent(1);

                return;
            }
        }
        if (OnPostEvent != null)
            OnPostEvent(0);
    }

	void OnPostFailed(CEvent e)
    {
        LogOutput(String.Concat("Opps, post failed, something was wrong [ id=", e.id, ", name=", e.name, ", data=", CEventDataToStr(e.data), "]"));
		if (OnPostEvent != null)
			OnPostEvent(1);
    }

	void OnUserDataLoadFailed(CEvent e)
    {
	    LogOutput(String.Concat("Opps, user data load failed, something was wrong [ id=", e.id, ", name=", e.name, ", data=", CEventDataToStr(e.data), "]"));
    }

    void OnUserDataLoaded(CEvent e)
    {
        IsUserInfoLoaded = true;
    }

	void OnFriendDataLoadFailed(CEvent e)
    {
	    LogOutput(String.Concat("Opps, friends data load failed, something was wrong [ id=", e.id, ", name=", e.name, ", data=", CEventDataToStr(e.data), "]"));
    }

	void OnFriendsDataLoaded(CEvent e)
    {
        IsFriendsInfoLoaded = true;
    }
	#endregion

	#region __Function_Helper________________________________________

		void Init(Event_f _onInit = null) {
			LogOutput("Start Init");
			
		// Calls the caller's callback, then clears OnInitEvent so a later facebook_inited event
		// calls nothing; a second Init replaces this handler rather than adding to it.
		Event_f _init_event = (Int32 _err_type) => {
				LogOutput("_init_event " + _err_type);
				if (_onInit != null) _onInit(_err_type);
            OnInitEvent = null;
			};
			
		OnInitEvent = _init_event;
            
            SPFacebook.instance.Init();
		}

	    void OnInit(CEvent e) {
			LogOutput(String.Concat("Init Complete [ id=", e.id, ", name=", e.name, ", data=", CEventDataToStr(e.data), "]"));
			IsInitiated = true;
			if (OnInitEvent != null)
				OnInitEvent(0);
	    }
		
		internal void Post(Event_f _onPost = null
		    , String _toId = ""
		    , String _link = ""
		    , String _linkName = ""
		    , String _linkCaption = ""
		    , String _linkDescription = ""
		    , String _picture = ""
		    , String _actionName = ""
		    , String _actionLink = ""
		    , String _reference = ""
		    ) {
			LogOutput("Try Post");
			if (!IsAuthorized) {
				
			// On login success the whole Post is repeated; IsAuthorized is then true, so the retry
			// goes straight to SPFacebook.
			Event_f _auth_event = (Int32 _err_type) => {
					LogOutput("_auth_event from post " + _err_type);
					if (_err_type == 0) {
						Post(_onPost, _toId, _link, _linkName, _linkCaption, _linkDescription, _picture, _actionName, _actionLink, _reference);
					}
						else if (_onPost != null)
						_onPost(_err_type);
				};
				
				Login(_auth_event);
				return;
			}
			
			// Declared as null first so the lambda can refer to itself and unsubscribe after its
			// first run.
			Event_f _post_event = null;

			_post_event = (Int32 _err_type) => {
				LogOutput("_post_event " + _err_type);
				if (_onPost != null)
					_onPost(_err_type);
				OnPostEvent -= _post_event;
			};
			
			OnPostEvent += _post_event;

			SPFacebook.instance.Post(_toId, _link, _linkName, _linkCaption, _linkDescription, _picture, _actionName, _actionLink, _reference);
		}
		
		void PostImage(string _caption, Texture2D _tex) {
			SPFacebook.instance.PostImage(_caption, _tex);
		}

		void Login(Event_f _onAuth = null) {
			LogOutput("Try Login");
			
			if (!IsInitiated) {
				
				// Same retry pattern as in Post: once init reports 0, IsInitiated is true and the
				// repeated Login proceeds to authentication.
				Event_f _init_event = (Int32 _err_type) => {
					LogOutput("_init_event from auth " + _err_type);
					if (_err_type == 0){
						Login(_onAuth);
					} 
					else if (_onAuth != null)
						_onAuth(_err_type);
				};

                Init(_init_event);

				return;
			}
			
			Event_f _auth_event = null;

			_auth_event = (Int32 _err_type) => {
				LogOutput("_auth_event " + _err_type);
				if (_onAuth != null)
					_onAuth(_err_type);
				OnAuthEvent -= _auth_event;
			};

			OnAuthEvent += _auth_event;
		
            // With an existing SPFacebook session, OnAuth is called directly with a constructed
            // event, so IsAuthorized is set and the callback above still fires with 0.
            if (!SPFacebook.instance.IsLoggedIn)
            {
                SPFacebook.instance.Login(string.Empty);
            }
            else
            {
               OnAuth( new CEvent(-1,"OnAuth", "App was already authorized!", null));

            }
		}

		void OnAuth(CEvent e) {
			LogOutput(String.Concat("Auth Complete [ id=", e.id, ", name=", e.name, ", data=", CEventDataToStr(e.data), "]"));
			IsAuthorized = true;
			if (OnAuthEvent != null)
				OnAuthEvent(0);
		}

		void OnAuthFailed(CEvent e) {
			LogOutput(String.Concat("Auth Failed [ id=", e.id, ", name=", e.name, ", data=", CEventDataToStr(e.data), "]"));
			if (OnAuthEvent != null)
				OnAuthEvent(1);
		}
		
		/// <summary>
		/// IsInitiated stays set, so the next Login skips Init and goes straight to authentication.
		/// </summary>
		void LogOut() {
			LogOutput("Try LogOut");

            IsUserInfoLoaded = false;
		    IsAuthorized = false;
            SPFacebook.instance.Logout();

		}
	
		void OnFocusChanged(CEvent e) {
			// The cast requires e.data to be a boxed bool and throws otherwise.
			Boolean _is_focused = (Boolean)e.data;
			LogOutput(String.Concat("FocusChanged to ", _is_focused, " [ id=", e.id, ", name=", e.name, ", data=", CEventDataToStr(e.data), "]"));
		}
	#endregion
}
