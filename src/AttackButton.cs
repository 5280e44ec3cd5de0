using UnityEngine;
using Syletix.Sound;

/// <summary>
/// Attack button
/// 
/// type = 0 - attack
///      = 1 - shield
///      = 2 - med
///      = 3 - speciam With thing_id
///            thing_id = 0 - Fire Rain
///            thing_id = 1 - Storm
///            thing_id = 2 - Berserk
///            thing_id = 3 - Ice Waves
///            
/// act_sound = Button Clip
/// </summary>
public class AttackButton : MonoBehaviour {
	/// <summary>
	/// Per-type behaviour is chosen once in Start and stored in cd_f and tap_f, so changing type
	/// after Start has no effect.
	/// </summary>
	private delegate void Any_F();
	
	/// <summary>
	/// Id of the touch currently holding the button; -1 means nothing is pressed. Only the touch
	/// that set it can clear it.
	/// </summary>
	private int touch_id = -1;
	
	//Button
	public int type; 				//type = 0 - attack; type = 1 - shield; type = 2 - med; type = 3 - personage special ace
	public int thing_id; 			//for specific buttons
	public AudioClip act_sound; 	//Press button sound
	public float act_snd_time;  	//Press button sound maxTime (sec)
	
	//Cooldown
	[Range(0.0f, 1f)]
	public float cd_state = 0.25f;	//from 0 - deactivate to 1 - activate (Сooldown end)
	/// <summary>
	/// Starts at -1 so the first LateUpdate always pushes cd_state to the shader, since cd_state is
	/// never below 0 from the inspector range.
	/// </summary>
	private float oldProg = -1;
	public Color cd_color = new Color(0, 0, 0, 0.5f);
	private Material cd_mat;
	
	private bool _is_on;
	/// <summary>
	/// Write-only. It switches between the button's own renderer and the child "off" renderer, and
	/// only touches them when the value changes.
	/// </summary>
	private bool is_on{
		set{
			if(_is_on != value){
				_is_on = value;
				renderer.enabled = _is_on;
				transform.Find("off").renderer.enabled = !_is_on;
			}
		}
	}
	
	private SoundTrack track;
	private Any_F cd_f;
	private Any_F tap_f;
	
	private void xOnTouchBegan(Syletix.Controllers.TouchData _touch_data) {
		touch_id = _touch_data.touchId;
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	private void LateUpdate() {
		// cd_f is assigned only in Start, so this relies on Start having run before the first
		// LateUpdate.
		if(GameLevel.player_dead) return;
		
		// cd_f both advances the shared cooldown timer on GameLevel and recomputes cd_state.
		// Example: fight_cd 1.5 with fight_speed 3 gives cd_state 0.5.
		cd_f();
		
		if(oldProg != cd_state){
			ProgressUpdate(cd_state);
			oldProg = cd_state;
		}
		
		if(touch_id < 0) return;
		// Holding the button keeps calling tap_f every frame once cd_state reaches 1. Each tap_f
		// resets its timer to 0, so a held press fires again each time the cooldown fills.
		if(cd_state < 1 || !_is_on || GameLevel.player_dead || GameLevel.player.dead) return;
		
		tap_f();
	}
	
	private void xOnTouchEnded(Syletix.Controllers.TouchData _touch_data) { if(touch_id == _touch_data.touchId) touch_id = -1; }
	private void xOnTouchOut(Syletix.Controllers.TouchData _touch_data) { if(touch_id == _touch_data.touchId) touch_id = -1; }
	private void xOnTouchLeave(Syletix.Controllers.TouchData _touch_data) { if(touch_id == _touch_data.touchId) touch_id = -1; }
	
	/// <summary>
	/// Update cool down
	/// </summary>
	/// <param name="_cd">float _cd | 0 - no cool down, 1 - cool down done</param> 
	private void ProgressUpdate(float _cd){
		// The shader's _Cutoff is driven by cd_state, which is not clamped here and can exceed 1
		// when the timer overshoots its speed.
		if(cd_mat != null) cd_mat.SetFloat("_Cutoff", cd_state);
	}
	
	/// <summary>
	/// init script
	/// </summary>
	private void Start(){
		is_on = true;
		
		Transform cd = transform.Find("cd");
		if(cd != null){
			// Accessing renderer.material gives this button its own material instance, so its
			// cutoff does not change other buttons sharing the same asset.
			Material s_mat = cd.renderer.material;
			Material t_mat = new Material(Shader.Find("Custom/cooldown"));
			t_mat.SetTexture("_MainTex", s_mat.GetTexture("_MainTex"));
			t_mat.SetTexture("_CutTex", s_mat.GetTexture("_CutTex"));
			t_mat.SetColor("_Color", cd_color);
			cd_mat = cd.renderer.material = t_mat;
		}
		
		switch(type){
		case 0:
			// Timers grow by berserk_now per second, so berserk_now acts as a cooldown rate
			// multiplier; at 0 the timers stop.
			cd_f += ()=>{
				//if player not in battle
				if(!GameLevel.player.in_battle) is_on = false;
				else is_on = true;
				
				//cd (for battle)
				GameLevel.player.fight_cd += GameLevel.self.berserk_now * Time.deltaTime;
				
				//cd for button
				cd_state = GameLevel.player.fight_cd / GameLevel.player.fight_speed;
			};
			
			tap_f += ()=>{
				//if player not in battle
				if(!GameLevel.player.in_battle) return;
				// A press is ignored during attack or med animations and while frozen. fight_cd is
				// not reset in that case, so the button stays ready.
				if(GameLevel.player.anim_state == "attack" || GameLevel.player.anim_state == "med") return;
				if(GameLevel.player.freezed > 0) return;
				GameLevel.player.fight_cd = 0;
				if(thing_id == 0) GameLevel.player.setWeapon(GameLevel.player.sword_id);
				else GameLevel.player.setWeapon(GameLevel.player.molot_id);
				GameLevel.player.startAttack();
				
				//button sound
				if(act_sound != null) track = SoundTrack.PlaySound (act_sound, GameLevel.snd_fx_vol, Random.Range(0.9f, 1.1f), 0f, act_snd_time);
			};
			
		break;
		
		case 1:
			cd_f += ()=>{
				//if player not in battle or has berserk is ON
				if(!GameLevel.player.in_battle || GameLevel.self.berserk_now > 0) is_on = false;
				else is_on = true;
				
				//cd (for battle)
				GameLevel.player.shield_cd += GameLevel.self.berserk_now * Time.deltaTime;
				
				//cd for button
				cd_state = GameLevel.player.shield_cd / GameLevel.player.shield_speed;
			};
			
			tap_f += ()=>{
				//if player not in battle
				if(!GameLevel.player.in_battle) return;
				GameLevel.player.shield_cd = 0;
				GameLevel.player.shieldON(GameLevel.player.shield_time, true, GameLevel.player.shield_absorp);
				
				//button sound
				if(act_sound != null) track = SoundTrack.PlaySound (act_sound, GameLevel.snd_fx_vol, Random.Range(0.9f, 1.1f), 0f, act_snd_time);
			};
			
		break;
		
		case 2:
			cd_f += ()=>{
				//if player not in battle or has berserk is ON
				if(!GameLevel.player.in_battle || GameLevel.self.berserk_now > 0) is_on = false;
				else is_on = true;
				
				//cd (for battle)
				GameLevel.player.med_cd += GameLevel.self.berserk_now * Time.deltaTime;
				
				//cd for button
				cd_state = GameLevel.player.med_cd / GameLevel.player.med_speed;
			};
			
			tap_f += ()=>{
				//if player not in battle
				if(!GameLevel.player.in_battle) return;
				GameLevel.player.med_cd = 0;
				// Health is added only when thing_id is 0, but the cap, bar update, med animation
				// and 5-second shield still run for any thing_id.
				if(thing_id == 0) GameLevel.player.health += GameLevel.player.med_pow;
				if(GameLevel.player.health > GameLevel.player.max_health) GameLevel.player.health = GameLevel.player.max_health;
				GameLevel.self.setLineBarState(GameLevel.player, GameLevel.player.health_bar, GameLevel.player.health / GameLevel.player.max_health);
				GameLevel.player.startMed();
				GameLevel.player.shieldON(5);
				
				//button sound
				if(act_sound != null) track = SoundTrack.PlaySound (act_sound, GameLevel.snd_fx_vol, Random.Range(0.9f, 1.1f), 0f, act_snd_time);
			};
			
		break;
		
		case 3:
			if(thing_id == 0){
				cd_f += ()=>{
					//if player not in battle
					if(!GameLevel.player.in_battle) is_on = false;
					else is_on = true;
					
					//cd (for battle)
					GameLevel.self.fire_rain_cd += GameLevel.self.berserk_now * Time.deltaTime;
					
					//cd for button
					cd_state = GameLevel.self.fire_rain_cd / GameLevel.self.fire_rain_speed;
				};
				
				tap_f += ()=>{
					//if player not in battle
					if(!GameLevel.player.in_battle) return;
					GameLevel.self.fire_rain_cd = 0;
					GameLevel.self.startFireRain();
					
					//button sound
					if(act_sound != null) track = SoundTrack.PlaySound (act_sound, GameLevel.snd_fx_vol, Random.Range(0.9f, 1.1f), 0f, act_snd_time);
				};
				
			}else if(thing_id == 1){
				cd_f += ()=>{
					//if player not in battle
					if(!GameLevel.player.in_battle) is_on = false;
					else is_on = true;
					
					//cd (for battle)
					GameLevel.self.storm_cd += GameLevel.self.berserk_now * Time.deltaTime;
					
					//cd for button
					cd_state = GameLevel.self.storm_cd / GameLevel.self.storm_speed;
				};
				
				// Storm plays no press sound, unlike the other types.
				tap_f += ()=>{
					//if player not in battle
					if(!GameLevel.player.in_battle) return;
					GameLevel.self.storm_cd = 0;
					GameLevel.self.startStorm();
				};
				
			}else if(thing_id == 2){
				// Berserk's own timer is not advanced here; berserk_cd must be raised elsewhere
				// for this button to refill.
				cd_f += ()=>{
					//if player not in battle
					if(!GameLevel.player.in_battle) is_on = false;
					else is_on = true;
					
					//cd for button
					cd_state = GameLevel.self.berserk_cd / GameLevel.self.berserk_speed;
				};
				
				tap_f += ()=>{
					//if player not in battle
					if(!GameLevel.player.in_battle) return;
					GameLevel.self.berserk_cd = 0;
					GameLevel.self.startBerserk();
					
					//button sound
					if(act_sound != null) track = SoundTrack.PlaySound (act_sound, GameLevel.snd_fx_vol, Random.Range(0.9f, 1.1f), 0f, act_snd_time);
				};
				
			}else if(thing_id == 3){
				cd_f += ()=>{
					//if player not in battle
					if(!GameLevel.player.in_battle) is_on = false;
					else is_on = true;
					
					//cd (for battle)
					GameLevel.self.ice_wv_cd += GameLevel.self.berserk_now * Time.deltaTime;
					
					//cd for button
					cd_state = GameLevel.self.ice_wv_cd / GameLevel.self.ice_wv_speed;
				};
				
				tap_f += ()=>{
					//if player not in battle
					if(!GameLevel.player.in_battle) return;
					GameLevel.self.ice_wv_cd = 0;
					GameLevel.self.startIceWawes();
					
					//button sound
					if(act_sound != null) track = SoundTrack.PlaySound (act_sound, GameLevel.snd_fx_vol, Random.Range(0.9f, 1.1f), 0f, act_snd_time);
				};
			}
		break;
		
		default:
			// Empty delegates keep LateUpdate from calling a null cd_f or tap_f for unknown types.
			cd_f += ()=>{};
			tap_f += ()=>{};
		break;
		}
	}
	
	/// <summary>
	/// Raises the validate event.
	/// </summary>
	private void OnValidate(){
		Transform cd = transform.Find("cd");
		if(cd != null){
			// Runs in the editor, so it uses sharedMaterial and assigns a new material there so
			// the inspector cd_state and cd_color preview on the asset.
			Material s_mat = cd.renderer.sharedMaterial;
			Material t_mat = new Material(Shader.Find("Custom/cooldown"));
			t_mat.SetTexture("_MainTex", s_mat.GetTexture("_MainTex"));
			t_mat.SetTexture("_CutTex", s_mat.GetTexture("_CutTex"));
			t_mat.SetColor("_Color", cd_color);
			t_mat.SetFloat("_Cutoff", cd_state);
			cd_mat = cd.renderer.sharedMaterial = t_mat;
		}
	}
}
