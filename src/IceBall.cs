/*
 * When the ball explodes it leaves battle_objects, hides its sprite, stops its trail and is
 * destroyed two seconds later. If it hit a SpinePerson, it spawns an explosion particle that is
 * destroyed after its duration plus two seconds, then makes the hit through the shooter. The
 * shooter's combo state, weapon list, power, damage and attack effect are swapped for this ball's
 * values, endAttack is called on the target, and everything is restored afterwards. OnDestroy
 * removes the object from battle_objects if it is still listed.
 */
using UnityEngine;

public class IceBall : FireBall {

	public float freeze_time;

	public override void explode(SpinePerson _pers = null)
	{
		// make explode
		GameLevel.battle_objects.Remove(gameObject);
		sprite.SetActive(false);
		trail.enableEmission = false;
		trail.loop = false;
		
		exploded = true;
		
		if(_pers != null)
		{
			ParticleSystem explosion = (GameObject.Instantiate(explosion_pref.gameObject, transform.position, explosion_pref.transform.rotation)
				as GameObject).GetComponent<ParticleSystem>();	
			explosion.transform.position = transform.position;
			
			GameObject.Destroy(explosion.gameObject, explosion.duration + 2.0f);
			
			// ATTACK
			bool saved_combo_flag = shooter.combo_flag;
			shooter.combo_flag = true;
			shooter.mol_combo_max++;
			shooter.mol_combo_st = shooter.mol_combo_max;
			
			SpinePersonWeapon freeze_weapon = new SpinePersonWeapon();
			freeze_weapon.combo_pers1 = 0;
			freeze_weapon.combo_pers2 = 1;
			freeze_weapon.type = 1;
			freeze_weapon.combo_fx2 = attack_effect.gameObject;
			freeze_weapon.combo_dmg2 = freeze_time;
			
			// The hit goes through the shooter's own endAttack with a one-off weapon that carries
			// freeze_time. weapon_index is that weapon's index, so RemoveAt below drops exactly it.
			int weapon_index = shooter.weapons.Count;
			
			shooter.weapons.Add(freeze_weapon);
			
			float pwr = shooter.fight_power;
			float dmg = shooter.fight_damage;
			ParticleSystem eff = shooter.attack_effect;
			
			// endAttack works from the shooter's fields, so this ball's power and damage stand in
			// while the shooter's own attack effect is cleared.
			shooter.fight_power = fight_power;
			shooter.fight_damage = fight_damage;
			shooter.attack_effect = null;
			shooter.endAttack(new SpinePerson[]{_pers});
			
			if(_pers == GameLevel.player)
			{
				_pers.freezed = freeze_time;
				
				_pers.shieldON(freeze_time, false, 1);
			}
			
			
			shooter.fight_power = pwr;
			shooter.fight_damage = dmg;
			shooter.attack_effect = eff;			
			
			freeze_weapon.combo_fx2 = null;
			
			shooter.mol_combo_max--;
			shooter.weapons.RemoveAt(weapon_index);
			shooter.combo_flag = saved_combo_flag;
			
			strikeEffect(_pers);
		}
		
		GameObject.Destroy(gameObject, 2.0f);
	}
	
	void OnDestroy()
	{
		if(GameLevel.battle_objects.Contains(gameObject))
		{
			GameLevel.battle_objects.Remove(gameObject);
		}
	}
}
