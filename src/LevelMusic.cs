/*
 * Keeps one persistent music player across scenes: Start destroys a new copy that has no track
 * when another copy exists, and in main_menu starts looping menu music. Each frame Update
 * recomputes the shared ref_volume from a duck factor and the global music volume, and in
 * game_level picks calm or battle clips and swaps tracks on completion or after 13 seconds.
 * toLevel and toMenu crossfade from the current track to a new one, while toIntro and toOutro fade
 * it out and then ask BgCycler to show the next scene.
 */
using UnityEngine;
using Syletix;
using Syletix.Sound;
using Syletix.Text;
using Syletix.Utils;
using Holoville.HOTween;

public class LevelMusicVolume : RefValue<float> {
	
	public LevelMusicVolume(float _value):
	base(_value) {}
	
}

public class LevelMusic : MonoBehaviour {
	
	public AudioClip clip0;
	public AudioClip clip1;
	public AudioClip clip2;
	public AudioClip clip3;
	
	public AudioClip end_battle;
	
	public AudioClip menu_clip;
	
	public AudioClip now_clip;
	public SoundTrack now_music;
	
	public static SoundTrack effect_music = null;
	
	public AudioClip next_clip = null;
	
	/// <summary>
	/// Seconds since the last track swap; above 13 it forces a swap, and toOutro sets it to -900 to
	/// hold that off.
	/// </summary>
	private float complete_test = 1f;
	
	private float now_volume = 1f;
	private LevelMusicVolume ref_volume = new LevelMusicVolume(1f);
	
	public int enemy_count2 = 1;
	
	// Use this for initialization
	void Start () {
		
		DontDestroyOnLoad(gameObject);
		
		if(now_music == null && FindObjectsOfType<LevelMusic>().Length>1) {
			Destroy(gameObject);
		} else if(Application.loadedLevelName == "main_menu") {
			now_music = SoundTrack.PlaySound(menu_clip, ref_volume, 1, -1);
		}
		
	}
	
	// Update is called once per frame
	void Update () {
		
		ref_volume.Value = now_volume * GameLevel.music_vol.Value;

		if(Application.loadedLevelName == "game_level") {
			levelMusic();
		}
		
		
		// While an effect track is set, music ducks by 0.05 a frame as long as it is above 0.3;
		// otherwise it climbs back by 0.05 a frame toward 1.
		if(effect_music!=null) {
			if(now_volume>0.3f) now_volume -= 0.05f;
		} else {
			if(now_volume < 1) now_volume += 0.05f;
		}
		
	}
	
	private void levelMusic() {
		
		// Alternates within a pair so the next pass differs from the current clip: battle uses
		// clip2 and clip3, calm uses clip1 and clip0, and from clip2 going calm it picks clip1.
		if(GameLevel.battle_objects.Count>enemy_count2) {
			if(now_clip == clip2) next_clip = clip3;
			else next_clip = clip2;
			
		} else {
			if(now_clip == clip1) next_clip = clip0;
			else next_clip = clip1;
			
		}
		
		complete_test += Time.deltaTime;
		// Switching is normally driven by the track's completion callback; re-armed every frame
		// because toMenu, toIntro and the 13-second fallback below clear it.
		if(now_music.complete_action ==  null) now_music.complete_action = testChangeTrack;
		if(complete_test>13f) {
			now_music.complete_action = null;
			testChangeTrack(now_music.time_position);
		}
		
	}
	
	public void toLevel() {
		
		SoundTrack _last_track = now_music;
		
		// Cleared first so playMusic does not destroy the old track, which is faded here instead.
		// Each processing call multiplies its volume by 0.97 and gives the new track the rest;
		// from 1 it drops below 0.05 after 99 calls, and the next call destroys it.
		now_music = null;
		playMusic(clip0, 0, 0);
			
		DontDestroyOnLoad(_last_track.gameObject);
		DontDestroyOnLoad(now_music.gameObject);
		
		_last_track.processing += delegate {
			if(_last_track.volume>0.05f) {
				_last_track.volume *= 0.97f;
				now_music.volume = 1-_last_track.volume;
			} else {
				now_music.volume = 1;
				_last_track.destroyTrack();
			}
		};
		
	}
	
	public void toMenu() {
		
		SoundTrack _last_track = now_music;
		// Cleared so the fading track cannot trigger a swap; the menu track starts at volume 0 and
		// rises as the old one falls.
		_last_track.complete_action = null;
		
		now_music = SoundTrack.PlaySound(menu_clip, 0, 1, -1);
		
		now_music.refVolume = ref_volume;
		
		DontDestroyOnLoad(_last_track.gameObject);
		DontDestroyOnLoad(now_music.gameObject);
		
		_last_track.processing += delegate {
			if(_last_track.volume>0.05f) {
				_last_track.volume *= 0.97f;
				now_music.volume = 1-_last_track.volume;
			} else {
				now_music.volume = 1;
				_last_track.destroyTrack();
			}
		};
		
	}
	
	public void toIntro() {
		
		// Declared first so the handler can remove itself once the fade ends.
		ProcessingSound _soft_change = null;
		
		SoundTrack _last_track = now_music;
		_last_track.complete_action = null;
		
		DontDestroyOnLoad(_last_track.gameObject);
		
		_soft_change = delegate {
			if(_last_track.volume>0.05f) {
				_last_track.volume *= 0.97f;
			} else {
				_last_track.processing -= _soft_change;
				_last_track.destroyTrack();
				
				BgCycler.showIntro();
			}
		};		
		_last_track.processing += _soft_change;		
		
	}

	public void toOutro() {
		
		ProcessingSound _soft_change = null;

		complete_test = -900f;
		
		SoundTrack _last_track = now_music;

		// An empty action, not null: levelMusic re-arms a null one, and a switch at the end of a
		// pass would destroy the fading track and its handler before the outro loads.
		_last_track.complete_action = delegate {};
		
		DontDestroyOnLoad(_last_track.gameObject);

		complete_test = -900f;
		
		_soft_change = delegate {
			if(_last_track.volume>0.05f) {
				_last_track.volume *= 0.97f;
			} else {
				_last_track.processing -= _soft_change;
				_last_track.destroyTrack();
				
				complete_test = 0;
				
				BgCycler.showOutro();
			}
		};		
		_last_track.processing += _soft_change;		
		
	}

	
	
	private void playMusic(AudioClip _clip, float _offset = 0, float _volume = 1) {
		if(now_music!=null) now_music.destroyTrack();
		
		now_music = SoundTrack.PlaySound(_clip, _volume, 1, -1);
		now_music.refVolume = ref_volume;
		
		DontDestroyOnLoad(now_music);
		
		if(_offset>0) now_music.setTimePosition(_offset);
		
		now_clip = _clip;
		next_clip = _clip;
	}
	
	private void testChangeTrack(float _offset) {
		
		complete_test = 0;
		
		// Leaving clip2 also plays end_battle from the same offset, layered over the new clip.
		if(next_clip!=now_clip) {
			if(now_clip == clip2) {
				SoundTrack _end_track = SoundTrack.PlaySound(end_battle, ref_volume);
				DontDestroyOnLoad(_end_track);
				
				if(_offset>0) _end_track.setTimePosition(_offset);
			}
			
			playMusic(next_clip, _offset);
		}
		else {
			playMusic(next_clip, _offset);
		}
		
	}


	
}
