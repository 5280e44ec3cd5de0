/*
 * Keeps a static registry of pauses, each named by a string id. While any id is active
 * Time.timeScale is 0, and the scale saved at the first pause is restored when the last one is
 * released. Each id records whether it also paused sound, and AudioListener.pause is only cleared
 * once no remaining id paused sound. dontChangeSoundPauseState blocks all these sound changes.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Syletix.Utils
{
	public class TimePause
	{
		/// <summary>
		/// When true, pausing and unpausing leave AudioListener.pause alone.
		/// </summary>
		public static bool dontChangeSoundPauseState = false;

		private	static	float game_time_scale = 1f;
		/// <summary>
		/// Value is whether that pause also paused sound.
		/// </summary>
		private static	Dictionary<string,bool>	pause_ids = new Dictionary<string, bool>();

		public static bool isSoundPaused {
			get {
				return AudioListener.pause;
			}
		}
		/// <summary>
		/// Changes the Sound Pause State.
		/// </summary>
		/// <param name="_pause">If set to <c>true</c> pauses the sound.</param>
		public static	void	forceChangeSoundPause(bool _pause)
		{
			AudioListener.pause = _pause;
		}
		/// <summary>
		/// Gets if this sound is paused from the id.
		/// </summary>
		public static	bool	getSoundPauseFromID(string _pause_id)
		{
			// Throws for an id that is not currently paused.
			return pause_ids[_pause_id];
		}
	
		public static float gameTimeScale {
			get {
				return game_time_scale;
			}
			set {
				game_time_scale = value;
				// While paused, the scale is only stored and is applied when the last pause is
				// released.
				if(!isAnyPauseActive) {
					Time.timeScale = game_time_scale;
				}
			}
		}
		public	static bool isAnyPauseActive {
			get {
				return (pause_ids.Count > 0);
			}
		}
		/// <summary>
		/// Gets if this time pause id is active.
		/// </summary>
		public static	bool	getPauseFromID(string _pause_id)
		{
			return pause_ids.ContainsKey(_pause_id);
		}
		public static	bool	changePauseState(string _pause_id = "default", bool _with_sounds = true)
		{
			// Toggles the pause: an inactive "menu" id becomes paused and the call returns true.
			bool paused = !getPauseFromID(_pause_id);
			setPause(paused, _pause_id, _with_sounds);
			return paused;
		}
		public static	void	setPause(bool _pause, string _pause_id = "default", bool _with_sounds = true)
		{
			if(_pause) {
				setPauseON(_pause_id, _with_sounds);
			} else {
				setPauseOFF(_pause_id);
			}
		}
		public static	void	setPauseON(string _pause_id = "default", bool _with_sounds = true)
		{
			// A repeated id is ignored, so the sound flag from its first call stays.
			if(pause_ids.ContainsKey(_pause_id)) {
				return;
			}
			if(pause_ids.Count == 0) {
				// Only the first pause saves the running scale.
				game_time_scale = Time.timeScale;
				Time.timeScale = 0;
			}
			if(_with_sounds && !dontChangeSoundPauseState) {
				AudioListener.pause = true;
			}
			pause_ids.Add(_pause_id, _with_sounds);
		}
		public static	void	setPauseOFF(string _pause_id = "default")
		{
			if(!pause_ids.ContainsKey(_pause_id)) {
				return;
			}
			bool paused_sounds = pause_ids[_pause_id];
			pause_ids.Remove(_pause_id);
			if(pause_ids.Count == 0) {
				Time.timeScale = game_time_scale;
			}
			if(paused_sounds && !dontChangeSoundPauseState) {
				// Another active pause that paused sound keeps the audio paused.
				foreach(KeyValuePair<string, bool> kvp in pause_ids) {
					if(kvp.Value) {
						return;
					}
				}
				AudioListener.pause = false;
			}
		}
	
		/// <summary>
		/// Resets the time and sound.
		/// </summary>
		public static	void	resetAllPauses()
		{
			// Iterates over a copy because setPauseOFF removes entries.
			foreach(string key in new List<string>(pause_ids.Keys)) {
				setPauseOFF(key);
			}
		}
	}
}
