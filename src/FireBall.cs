/*
 * Moves a projectile toward the player, keeping its height near the player's. When it reaches the
 * player's x it explodes, dealing damage and spawning an explosion effect. It adds itself to
 * GameLevel.battle_objects on Start and removes itself on explode or destroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class FireBall : MonoBehaviour {
	public GameObject sprite;
	public ParticleSystem explosion_pref;
	public ParticleSystem attack_effect;
	public LightSprite light_sprite;
	[HideInInspector]
	public SpinePerson shooter;
	[HideInInspector]
	public ParticleSystem trail;
	public AudioClip sound;
	[HideInInspector]
	public int game_group;
	public bool exploded = false;
	public float now_x;
	public float now_y;
	public float speedX;
	public static LayerAnimator ground;
	
	public float fight_power;
	public float fight_damage;
	
	public virtual void Start () {
		GameLevel.battle_objects.Add(gameObject);
		trail = GetComponent<ParticleSystem>();
		
		if(sound) Syletix.Sound.SoundTrack.PlaySound (sound, GameLevel.snd_fx_vol, Random.Range(0.95f, 1.05f), 0, 0);
	}
	
	public void LateUpdate () {
		move();
	}
	
	public virtual void move() {
		if(exploded){
			// After exploding, the light fades 5% per frame until the object is destroyed.
			light_sprite.light_alpha *= 0.95f;
			return;
		}
		if(GameLevel.player_dead || GameLevel.player.dead){
			explode();
			return;
		}
		// Adds the ground scroll, scaled by player speed, to the projectile's own speed.
		now_x += (speedX + ground.speedX * SpinePerson.player_speed)*Time.smoothDeltaTime;
		// Closes 5% of the gap each frame to a point 0.7 above the player: a gap of 1 becomes
		// 0.95.
		now_y += (GameLevel.player.transform.position.y+0.7f - now_y)*0.05f;
		transform.position = new Vector3(now_x, now_y, transform.position.z);
		if(now_x <= GameLevel.player.now_x) explode(GameLevel.player);
	}
	
	public virtual void explode(SpinePerson _pers = null) {
		GameLevel.battle_objects.Remove(gameObject);
		sprite.SetActive(false);
		trail.enableEmission = false;
		trail.loop = false;
		exploded = true;
		// A null target, as when the player dies, skips the damage and the explosion effect.
		if(_pers != null){
			ParticleSystem explosion = (Instantiate(explosion_pref.gameObject, transform.position, explosion_pref.transform.rotation) as GameObject).GetComponent<ParticleSystem>();
			explosion.transform.position = transform.position;
			Destroy(explosion.gameObject, explosion.duration + 2);
			SpinePerson.attackTo(_pers, fight_power, fight_damage, attack_effect, shooter);
			strikeEffect(_pers);
		}
		// The two-second delay keeps the trail and fading light visible after the sprite is
		// hidden.
		Destroy(gameObject, 2);
	}
	
	public virtual void strikeEffect(SpinePerson _pers){}
	
	private void OnDestroy(){
		// Handles destruction without explode, so the list does not keep a destroyed object.
		if(GameLevel.battle_objects.Contains(gameObject)) GameLevel.battle_objects.Remove(gameObject);
	}
}
