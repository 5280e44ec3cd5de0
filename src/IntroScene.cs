/*
 * Runs an animated scene: Start finds the Animator and sets its speed, and public methods play
 * effect clips, a fading loop or the theme track, switch to scene2, or end the intro or the game.
 * The theme track is kept in static mus_theme so gameComplete and introComplete can hand it to
 * LevelMusic, which fades from it to the next music; playThemeMusic must have run before either of
 * them.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Syletix.Sound;

public class IntroScene : MonoBehaviour {

	private static SoundTrack mus_theme;
	
	public float anim_speed = 1f;
	public float state_wait = 5f;

	private float screen_ratio;
	
	private Animator anim;
	
	private static CompleteSound eh;
	
	public GameObject scene2;
	
	public void playSound(AudioClip _clip = null) {
		
		if(_clip!=null) {
			SoundTrack.PlaySound(_clip, GameLevel.snd_fx_vol);
		}
		
	}
	
	/// <summary>
	/// Plays the clip with loop value 5, then on each processing call of the track lowers the
	/// remaining count by the frame time and sets volume to remaining/5; if processing runs once a
	/// frame, volume is 0.5 after 2.5 seconds.
	/// </summary>
	public void playSoftLoopSound(AudioClip _clip = null) {
		
		if(_clip!=null) {
			float _loop = 5f;
			SoundTrack _track = SoundTrack.PlaySound(_clip, GameLevel.snd_fx_vol, 1f, _loop);
			float _loop_count = _loop;
			_track.processing += delegate {
				_loop_count -= Time.deltaTime;
				_track.volume = _loop_count/_loop;
			};
		}
		
	}
	
	
	
	public void playThemeMusic(AudioClip _clip = null) {		
		if(_clip!=null) {
			mus_theme = SoundTrack.PlaySound(_clip, GameLevel.music_vol, 1, -1);
			// In the outro level the theme is stopped once the track reports completion.
			if(Application.loadedLevelName == "outro") {
				mus_theme.complete_action += 
					delegate {
						mus_theme.audio.Stop();
					};
			}
		}		
	}
	
	
	// Use this for initialization
	void Start () {
		
		anim = GetComponent<Animator>();

		if(scene2 != null) {
			Camera _camera = FindObjectOfType<Camera>();
			// pixelWidth and pixelHeight are floats, so this is the screen ratio over 4:3:
			// 1920x1080 gives 1.78/1.333 = 1.33.
			screen_ratio =  _camera.pixelWidth/_camera.pixelHeight/(4f/3);
			// Widens the back by the ratio, so a back scale of 1 becomes 1.33 at 1.33.
			_camera.transform.Find("back").localScale = Vector3.Scale(_camera.transform.Find("back").localScale, new Vector3(screen_ratio , 1 , 1));
		}
		
		setAnimSpeed(1);
		
	}
	
	/// <summary>
	/// Speed is scaled by anim_speed: 0.5 with anim_speed 2 gives 1.
	/// </summary>
	public void setAnimSpeed(float _speed) {
		anim.speed = _speed * anim_speed;
	}
	
	public void changeScene() {
		gameObject.SetActive(false);
		scene2.SetActive(true);
	}

	public void gameComplete() {
		GameLevel.level = 0; 
		GameLevel.level_done = false;
		GameLevel.ResetPlayerData();
		
		LevelMusic _level_music = FindObjectOfType<LevelMusic>();
		_level_music.now_music = mus_theme;
		_level_music.toMenu();		
		
		BgCycler.toMainMenu();
	}
	
	public void introComplete() {
		
		DontDestroyOnLoad(mus_theme.gameObject);

		LevelMusic _level_music = FindObjectOfType<LevelMusic>();
		_level_music.now_music = mus_theme;
		_level_music.toLevel();	

		FindObjectOfType<BgCycler>().letsPlay();

	}
	
	IEnumerator waitNextState() {
		
		yield return new WaitForSeconds(state_wait);		
		setAnimSpeed(1);
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
