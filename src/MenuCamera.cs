/*
 * Drives the main menu camera. Awake and Start, which return early outside play mode, stop player
 * movement, stretch button positions to the screen ratio, pause the Animator, fill the level and
 * diamond labels, and start the player cycling random idle animations. LateUpdate flickers the
 * flash light, sets the orthographic size from resolutionX, and after unZoomed runs the player
 * right until it leaves the screen, then starts a level or the intro. Static methods toggle a
 * paused options window held in optWindow.
 */
using UnityEngine;
using Spine;
using Syletix.Text;
using Syletix.Utils;

[ExecuteInEditMode]
public class MenuCamera : MonoBehaviour {
	
	private SpinePerson player;
	private Animator anim;
	
	public static GameObject optWindow = null;
	
	public GameObject ativate1;
	public ParticleSystem off1;
	
	public GameObject flash_light;
	private Vector3 flash_light_scale;
	private Vector3 flash_light_target_scale;
	[Range(0.01f, 0.99f)]
	public float flash_light_step = 0.05f;
	public float flash_light_min = 0.9f;
	public float flash_light_max = 1.2f;
	public float anim_speed = 1f;
	
	private float flash_light_dir = 1f;
	private float flash_light_rand = 1f;
	
	public float player_speed = 4f;
	private bool is_disabled = false;
	private bool to_play = false;
	
	private float last_resolutionX = 1024;
	public float resolutionX = 1024;
	
	public Vector2 resolutionRatio = new Vector2(4,3);
	
	void Awake() {
		
		if(!Application.isPlaying) return;
		
		SpinePerson.player_speed = 0f;
		
		anim = GetComponent< Animator >();
		
		flash_light_scale = flash_light.transform.localScale; 
		
		// The screen ratio over 4:3 (float pixel sizes, 1920x1080 gives 1.33); the buttons are
		// then shifted horizontally by this factor.
		float _screen_ratio =  
			camera.pixelWidth/camera.pixelHeight/(4f/3);
		
		Vector3 _pos = transform.Find("TitleCamera/MenuPlay").localPosition;
		_pos.x *= _screen_ratio;
		transform.Find("TitleCamera/MenuPlay").localPosition = _pos;
		_pos = transform.Find("TitleCamera/show_opt").localPosition;
		_pos.x *= _screen_ratio;
		transform.Find("TitleCamera/show_opt").localPosition = _pos;
		
		setAnimSpeed(0);
		
	}
	
	// Use this for initialization
	void Start () {
		
		if(!Application.isPlaying) return;
		
		player = GameObject.Find("PlayerPers/animation").GetComponent<SpinePerson>();
		
		changePlayerAnim();
		
		GameObject _timer_bg = GameObject.Find("timer_bg");
		
		TextAreaMesh _timer_tf = _timer_bg.transform.Find("level_tf").GetComponent<TextAreaMesh>();
		// The shown number counts a finished level as passed: level 2 with level_done gives "level
		// 4", and the first level shows no label.
		int _now_level = GameLevel.level+1;
		if(GameLevel.level_done) {
			_now_level++;
			
		}
		
		if(_now_level!=1) {
			_timer_tf.text = "level " + _now_level;
		} else {
			_timer_tf.text = string.Empty;
		}
		_timer_tf.updateTextOnly();
		
		
		TextAreaMesh _dmnds = _timer_bg.transform.Find("dmnds_tf").GetComponent<TextAreaMesh>();
		_dmnds.text = (int)GameLevel.diamonds + "";
		_dmnds.updateTextOnly();
		
	}
	
	private void changePlayerAnim() {
		
		// Range with int bounds excludes the top, so one of st_1 to st_9 is picked; endAnim, set
		// as the completion handler, clears itself and picks again at the end of each loop.
		int _rand = Random.Range(1,10);
		Spine.Animation _anim = player.spine_anim.skeleton.Data.FindAnimation("st_"+_rand);
		
		player.spine_anim.state.Complete = endAnim;
		player.spine_anim.state.SetAnimation(0, _anim, true);
		player.spine_anim.skeleton.SetToSetupPose();
		
	}
	
	public void endAnim(Spine.AnimationState _state, int _track_index, int _loop_count) {
		_state.Complete = null;
		changePlayerAnim();
	}
	
	public void setAnimSpeed(float _speed) {
		anim.speed = _speed*anim_speed;
	}

	void LateUpdate() {
		
		if(is_disabled) return;

		if(Application.isPlaying) {
			// A new target is chosen once per swing: above the base scale by a factor of 1.01 to
			// flash_light_max, or below it by flash_light_min to 0.99; the direction is then
			// zeroed until the target is reached.
			if(flash_light_dir!=0) {
				if(flash_light_dir>0) {
					flash_light_rand = Random.Range(1.01f, flash_light_max);
					flash_light_target_scale = flash_light_scale*flash_light_rand;
				} else {	
					flash_light_rand = Random.Range(flash_light_min, 0.99f);
					flash_light_target_scale = flash_light_scale*flash_light_rand;
				}
				
				flash_light_dir = 0;
			}
			
			// Moves a fraction flash_light_step of the remaining gap each frame: from scale 1
			// toward 1.1 with step 0.05, the first frame gives 1.005.
			flash_light.transform.localScale =
				Vector3.Lerp(flash_light.transform.localScale, flash_light_target_scale, flash_light_step);
			
			if(Vector3.Distance(flash_light.transform.localScale, flash_light_target_scale)<flash_light_step) {
				flash_light_dir = -flash_light_dir;
				
				// A grow target is followed by a shrink target, and the other way round.
				if(flash_light_rand>1) {
					flash_light_dir = -1;
				} else {
					flash_light_dir = 1;
				}
				
			}
		}

		if(last_resolutionX != resolutionX) {
			Camera _camera = GetComponent<Camera>();
			// A resolutionX of 1024 gives an orthographic size of 3.84.
			_camera.orthographicSize = resolutionX*0.00375f;
		}

		if(to_play) {
			player.transform.Translate(player_speed*Time.deltaTime, 0, 0);
			
			// Once the player is off screen, is_disabled stops all further LateUpdate work so the
			// hand-off below runs one time; a saved level above 0 goes straight to level music and
			// play, otherwise the intro is started.
			if(!player.renderer.isVisible) {
				is_disabled = true;
				
				if(GameLevel.level > 0) {
					LevelMusic _music = FindObjectOfType<LevelMusic>();
					_music.toLevel();
					
					BgCycler _bg = FindObjectOfType<BgCycler>();
					_bg.letsPlay();
				} else {
					FindObjectOfType<LevelMusic>().toIntro();
				}
			}
		}
		
	}
	
	public void unZoomed() {
		
		if(!Application.isPlaying) return;
		
		to_play = true;

		// Clearing Complete ends the random idle chain before the looping run animation starts.
		player.spine_anim.state.Complete = null;
		Spine.Animation _anim = player.spine_anim.skeleton.Data.FindAnimation("run");
		player.spine_anim.state.SetAnimation(0, _anim, true);
		player.spine_anim.skeleton.SetToSetupPose();
		
	}
	
	public void endRunAnim() {
		setAnimSpeed(0f);
	}
	
	public static void showOptWindow() {
		
		if(optWindow != null) {
			hideOptWindow();
			return;
		}
		
		// No options window opens while the buy window's pause is on; the pause id set below must
		// match the one hideOptWindow clears.
		if(TimePause.getPauseFromID("showBuyWindow")) return;
		
		GameObject _res_gmobj = Resources.Load("OptWindow") as GameObject;
		
		GameObject _window = optWindow = 
			Instantiate(_res_gmobj, _res_gmobj.transform.position, _res_gmobj.transform.rotation) 
				as GameObject;
		
		Camera _current_camera = tk2dCamera.Instance.camera;
		float _screen_ratio =  
			_current_camera.pixelWidth/_current_camera.pixelHeight/(4f/3);
		
		BoxCollider2D _back = _window.collider2D as BoxCollider2D;
		Vector2 _back_size = _back.size;
		_back_size.x *= _screen_ratio;
		_back.size = _back_size;
		
		TimePause.setPauseON("optWindow", false);
		
		return;
		
	}
	
	public static void hideOptWindow() {
		
		if(optWindow == null) return;
		
		Destroy(optWindow);
		optWindow = null;
		
		TimePause.setPauseOFF("optWindow");
		return;
	}

	void OnValidate() {
	}
	
}
