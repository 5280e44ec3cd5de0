/*
 * Drives the game level through the host's scripted scenes and checks the battle: loading saved
 * progress, the waves up to victory, the HUD buttons and specials, the pause button, and
 * lower-level rules for damage, knock-back, target choice, shields, stage timing and cooldowns.
 * Most cases call enter to set the static GameLevel progress and tap MenuPlay, then advance time
 * with until or the "seconds" and "frames" commands and read state from GameLevel and SpinePerson.
 * The helpers hud, cd and enemies find the buttons, their cooldown materials and the foes. The
 * last cases hook SpinePerson's private events by reflection to record the order in which they
 * fire.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Syletix.LocalData;
using Syletix.Utils;
using UnityEngine;
using Xunit;

// The game level and its battle driven through the host's scenes.
public class BattleTests
{
	/// <summary>
	/// Anchor child paths of the eight buttons, in can_use order (0 sword to 7 lighting); prefixing
	/// "Anchor (" closes the bracket, as in "Anchor (UpperLeft)/sword".
	/// </summary>
	static readonly string[] hud = { "UpperLeft)/sword", "UpperLeft)/molot", "UpperLeft)/shield", "UpperLeft)/med_pack", "UpperRight)/fire_rain", "UpperRight)/berserk", "UpperRight)/ice_wawe", "UpperRight)/lighting" };

	// Boots, sets the saved progress (abilities not yet unlocked are set in can_use before the level
	// loads, as the saved progress would), plays from the menu and waits until the level is ready.
	static void enter(int _level, bool[] _can_use, int _armor = 0, int _weap_type = 0, int _molot = 0)
	{
		Play.Boot();
		// The statics are set after Boot and before MenuPlay is tapped, so the level loads with
		// them.
		GameLevel.level = _level;
		GameLevel.help_st = new bool[] { true, true, true };
		GameLevel.can_use = _can_use;
		GameLevel.armor = _armor;
		GameLevel.weap_type = _weap_type;
		GameLevel.molot = _molot;
		GameLevel.sword = 0;
		Play.Do("seconds 2");
		Play.Do("tap MenuPlay");
		// Fails if the player is not spawned and the preloader gone within 2000 frames.
		until(() => GameLevel.player != null && Play.Find("BgCycler/preloader") == null, 2000);
	}

	static bool[] all(bool _on)
	{
		// Index 0, the sword, stays on; the other seven buttons follow _on.
		return new bool[] { true, _on, _on, _on, _on, _on, _on, _on };
	}

	static void until(Func<bool> _done, int _max_frames = 3000)
	{
		// Checks the condition before each frame, so at most _max_frames frames are stepped; when
		// the condition is still false after that many, the assert fails.
		for(int i = 0; !_done(); i++)
		{
			Assert.True(i < _max_frames, "condition not reached in time");
			Play.Do("frames 1");
		}
	}

	static List<SpinePerson> enemies()
	{
		// Battle objects without a SpinePerson are dropped, and so are those in the player's
		// group.
		return GameLevel.battle_objects.Select(g => g.GetComponent<SpinePerson>()).Where(p => p != null && p.game_group != (int)BotGroups.player).ToList();
	}

	static Material cd(string _button)
	{
		// Matches on the "/name" suffix, so "molot" gives "tk2dCamera/Anchor (UpperLeft)/molot"
		// and its "cd" child; First throws for an unknown name.
		return GameObject.Find("tk2dCamera/Anchor (" + hud.First(h => h.EndsWith("/" + _button))).transform.Find("cd").renderer.sharedMaterial;
	}

	[Fact]
	public void LevelLoadPlacesSkinPlayerAndHud()
	{
		// In hud order: sword, molot, med_pack and berserk on; shield, fire_rain, ice_wawe and
		// lighting off.
		bool[] _use = { true, true, false, true, false, true, false, false };
		// Level 2 with armor 2, weap_type 1 and molot 1; the asserts below expect the armor2
		// skeleton and weapon_id 6.
		enter(2, _use, 2, 1, 1);
		Assert.Equal(2, GameLevel.self.stages.Count);
		Assert.Equal("hero_armor2_SkeletonData", GameLevel.player.spine_anim.skeletonDataAsset.name);
		Assert.Equal(6, GameLevel.player.weapon_id);
		for(int i = 0; i < hud.Length; i++)
		{
			Assert.Equal(_use[i], GameLevel.self.m_camera.transform.Find("Anchor (" + hud[i]).gameObject.activeSelf);
		}
		Assert.Equal("20", GameLevel.self.dmnds_text.text);
		// The preloaded copies are gone: only the player is a person now.
		Assert.Equal(new[] { "player" }, UnityEngine.Object.FindObjectsOfType<SpinePerson>().Select(p => p.name).Where(n => !n.EndsWith("_DUST")).ToArray());
		// The ground scrolls left: after half a second its x has dropped by more than 0.5.
		Transform _ground = SpinePerson.ground.transform;
		float _x = _ground.position.x;
		Play.Do("seconds 0.5");
		Assert.True(_ground.position.x < _x - 0.5f);
	}

	[Fact]
	public void LevelWithoutStagesIsCompleteAtOnce()
	{
		Play.Boot();
		StorageDataLite _data = new StorageDataLite();
		// Level data holding only a skin and no stages, registered and placed in slot 4 so that
		// level 4 loads it.
		_data.setValue("level_skin", "skins/forest");
		Host.GameAssets.RegisterLevel("empty", _data);
		Host.GameAssets.levels_name[4] = "levels/empty";
		GameLevel.level = 4;
		Play.Do("seconds 2");
		Play.Do("tap MenuPlay");
		until(() => GameLevel.player != null);
		Assert.Empty(GameLevel.self.stages);
		Assert.True(GameLevel.level_complete);
	}

	[Fact]
	public void BattleRunsEveryWaveToVictory()
	{
		enter(1, all(false));
		Play.Do("press sword");
		// The sets collect what was seen at any frame of the battle, since enemies, projectiles
		// and states come and go.
		HashSet<int> _logic = new HashSet<int>();
		HashSet<string> _seen = new HashSet<string>();
		HashSet<GameObject> _graves = new HashSet<GameObject>();
		until(() =>
		{
			foreach(SpinePerson _p in enemies())
			{
				_logic.Add(_p.logic_type);
			}
			foreach(FireBall _b in UnityEngine.Object.FindObjectsOfType<FireBall>())
			{
				_seen.Add(_b.GetType().Name);
			}
			SpinePerson _pl = GameLevel.player;
			_seen.Add("player " + _pl.anim_state);
			if(_pl.to_battle)
			{
				_seen.Add("slowing");
			}
			// "bar" counts only while the player is hurt and the health bar's _Cutoff is above
			// zero.
			if(_pl.health < _pl.max_health && _pl.health_bar.GetFloat("_Cutoff") > 0f)
			{
				_seen.Add("bar");
			}
			// A set, so each grave is counted once however many frames it stays.
			_graves.UnionWith(EngineHost.AllObjects().Where(g => g.name == "rip(Clone)"));
			if(GameObject.Find("goblin(Clone)") != null)
			{
				_seen.Add("summoned");
			}
			return GameLevel.level_done;
		}, 12000);
		// The first argument is the superset, so all six logic types 5, 7, 8, 9, 10 and 11 must
		// have appeared.
		Assert.Subset(_logic, new HashSet<int> { 5, 7, 8, 9, 10, 11 });
		foreach(string _s in new[] { "FireBall", "IceBall", "ArrowBullet", "player pain", "player vict", "slowing", "bar", "summoned" })
		{
			Assert.Contains(_s, _seen);
		}
		Assert.True(_graves.Count >= 6);
		Assert.NotNull(Play.Find("win_win(Clone)"));
	}

	[Fact]
	public void HeldHammerAttacksInBattleFillsComboAndFreezes()
	{
		enter(2, all(true), 0, 1);
		// The cooldown fill is read from this material's _Cutoff.
		Material _cd = cd("molot");
		Assert.Equal("Custom/cooldown", _cd.shader.name);
		// A press holds the button, so attacks repeat until the freeze.
		Play.Do("press molot");
		int _attacks = 0;
		bool _frozen = false, _was_attacking = false, _empty = false, _full = false;
		until(() =>
		{
			SpinePerson _pl = GameLevel.player;
			bool _attacking = _pl.anim_state == "attack";
			// Counts an attack on each rising edge of the "attack" state; each one must start in
			// battle.
			if(_attacking && !_was_attacking)
			{
				Assert.True(_pl.in_battle);
				_attacks++;
			}
			_was_attacking = _attacking;
			// The cooldown must both drain below 0.1 and fill up to 1 at some point.
			_empty |= _cd.GetFloat("_Cutoff") < 0.1f;
			_full |= _cd.GetFloat("_Cutoff") >= 1f;
			// The freeze counts only when some foe has speed_scale 0 and a freeze effect exists.
			_frozen |= enemies().Any(p => p.speed_scale == 0f) && GameObject.Find("freeze(Clone)") != null;
			return _frozen;
		}, 6000);
		Assert.True(_attacks >= 4 && _empty && _full, _attacks + " " + _empty + " " + _full);
		// After the freeze the hammer combo is back at 0; with molot 0 the weapon_id is 5.
		Assert.Equal(0, GameLevel.player.mol_combo_st);
		Assert.Equal(5, GameLevel.player.weapon_id);
	}

	[Fact]
	public void ShieldAndMedPackButCeaseDuringBerserk()
	{
		enter(2, all(true));
		until(() => GameLevel.player.in_battle && enemies().Count > 0);
		SpinePerson _pl = GameLevel.player;
		Play.Do("tap shield");
		// A shield tap sets shield_factor to 0.3 and adds the shield effect; 3.1 s later both are
		// undone.
		Assert.Equal(0.3f, _pl.shield_factor, 3);
		Assert.NotNull(_pl.transform.Find("shield(Clone)"));
		Play.Do("seconds 3.1");
		Assert.Equal(1f, _pl.shield_factor);
		Assert.Null(_pl.transform.Find("shield(Clone)"));
		// med_pack raises 15 to 25 and plays "med", with shield_factor 0 until it ends 5.1 s
		// later.
		_pl.health = 15f;
		Play.Do("tap med_pack");
		Assert.Equal(25f, _pl.health);
		Assert.Equal("med", _pl.anim_state);
		Assert.Equal(0f, _pl.shield_factor);
		Play.Do("seconds 5.1");
		Assert.Equal(1f, _pl.shield_factor);
		// In berserk, med_pack and shield taps do nothing: health stays 10 and neither cooldown is
		// reset below its speed.
		Play.Do("tap berserk");
		_pl.health = 10f;
		Play.Do("seconds 1.5");
		Play.Do("tap med_pack");
		Play.Do("tap shield");
		Assert.Equal(10f, _pl.health);
		Assert.True(_pl.shield_cd >= _pl.shield_speed && _pl.med_cd >= _pl.med_speed);
	}

	[Fact]
	public void SpecialsRainStormBerserkAndIceWaves()
	{
		enter(1, all(true));
		until(() => GameLevel.player.in_battle && enemies().Count == 2);
		GameLevel _gl = GameLevel.self;
		SpinePerson _pl = GameLevel.player;
		List<SpinePerson> _foes = enemies();
		foreach(SpinePerson _p in _foes)
		{
			// Foes at 100 health make each special's damage readable.
			_p.health = 100f;
		}
		_pl.health = 5f;
		// Berserk restores full health, sets shield_factor 0 and berserk_now to berserk_factor,
		// and adds its effect.
		Play.Do("tap berserk");
		Assert.Equal(_pl.max_health, _pl.health);
		Assert.Equal(0f, _pl.shield_factor);
		Assert.Equal(_gl.berserk_factor, _gl.berserk_now);
		Assert.NotNull(_pl.transform.Find("berserk(Clone)"));
		Play.Do("tap ice_wawe");
		Play.Do("seconds 0.4");
		// Within 0.4 s the ice wave slows both foes to speed_scale 0.25.
		Assert.All(_foes, p => Assert.Equal(0.25f, p.speed_scale));
		// fire_rain_dmg 1: after 1.1 s each foe is near 99.
		_gl.fire_rain_dmg = 1f;
		Play.Do("tap fire_rain");
		Play.Do("seconds 1.1");
		Assert.All(_foes, p => Assert.InRange(p.health, 98.9f, 99.1f));
		Assert.Equal(2, EngineHost.AllObjects().Count(g => g.name == "Torch(Clone)"));
		// storm_dmg 2: the camera shakes within 3 frames, and the foes fall to about 97 and then
		// 96.
		_gl.storm_dmg = 2f;
		Vector3 _cam = _gl.m_camera.transform.position;
		Play.Do("tap lighting");
		Play.Do("frames 3");
		Assert.NotEqual(_cam, _gl.m_camera.transform.position);
		Play.Do("seconds 0.4");
		Assert.All(_foes, p => Assert.InRange(p.health, 96.9f, 97.1f));
		Play.Do("seconds 1");
		Assert.All(_foes, p => Assert.InRange(p.health, 95.9f, 96.1f));
		Play.Do("seconds 4");
		// After 4 more seconds berserk has run out.
		Assert.Equal(0f, _gl.berserk_now);
	}

	[Fact]
	public void PauseButtonTogglesUnlessAWindowHoldsThePause()
	{
		enter(2, all(false));
		GameObject _sprite = GameLevel.game_camera.pause_sprite;
		Play.Do("tap pause");
		// The first tap pauses under "pause_button", shows the sprite and sets timeScale 0; the
		// second undoes all three.
		Assert.True(TimePause.getPauseFromID("pause_button") && _sprite.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Play.Do("tap pause");
		Assert.False(TimePause.getPauseFromID("pause_button") || _sprite.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		// While optWindow is set, or another holder such as "showBuyWindow" pauses, the button
		// does not pause.
		MenuCamera.optWindow = _sprite;
		Play.Do("tap pause");
		Assert.False(TimePause.getPauseFromID("pause_button"));
		MenuCamera.optWindow = null;
		TimePause.setPause(true, "showBuyWindow");
		Play.Do("tap pause");
		Assert.False(TimePause.getPauseFromID("pause_button"));
		TimePause.setPause(false, "showBuyWindow");
	}

	// ---- rules the battle rests on ----

	List<string> heard = new List<string>();

	/// <summary>
	/// Each record notes whether the player is already dead, so the list shows both the order of
	/// events and when dead was set.
	/// </summary>
	void hurt(float _last, float _now, float _dmg)
	{
		heard.Add("hp " + _last + ">" + _now + " by " + _dmg + (GameLevel.player.dead ? " dead" : " alive"));
	}

	void died(object _killer, int _type)
	{
		heard.Add("die by " + ((SpinePerson)_killer).name + (GameLevel.player.dead ? " dead" : " alive"));
	}

	void listen(SpinePerson _p, string _field, string _method)
	{
		// Private instance field read by name; a wrong name gives a null FieldInfo, and a method
		// whose signature does not match the field's delegate type makes CreateDelegate throw.
		FieldInfo _f = typeof(SpinePerson).GetField(_field, BindingFlags.NonPublic | BindingFlags.Instance);
		Delegate _d = Delegate.CreateDelegate(_f.FieldType, this, GetType().GetMethod(_method, BindingFlags.NonPublic | BindingFlags.Instance));
		// Combining keeps any handlers already on the field.
		_f.SetValue(_p, Delegate.Combine((Delegate)_f.GetValue(_p), _d));
	}

	[Fact]
	public void AttackToGrowsKnockBackScalesByShieldAndKillsWithListeners()
	{
		enter(2, all(false));
		SpinePerson _p = GameLevel.player;
		// Knock-back only grows: after 0.5 and then 0.2, recoil_speed_y stays 0.5; 0.8 then raises
		// it.
		SpinePerson.attackTo(_p, 0.5f, 0f);
		SpinePerson.attackTo(_p, 0.2f, 0f);
		Assert.Equal(0.5f, _p.recoil_speed_y);
		Assert.Equal(4f, _p.recoil_speed_x);
		SpinePerson.attackTo(_p, 0.8f, 0f);
		Assert.Equal(0.8f, _p.recoil_speed_y);
		_p.shield_factor = 0.3f;
		// With shield_factor 0.3 a 10-point hit costs 3 (health ends at 27) and does not kill, so
		// attackTo returns false.
		Assert.False(SpinePerson.attackTo(_p, -1f, 10f));
		Assert.Equal(27f, _p.health, 3);
		// A shield is started so that its effect can be checked to go with the death.
		_p.shieldON(5f, true, 0f);
		Transform _shield = _p.transform.Find("shield(Clone)");
		listen(_p, "healthEvent", "hurt");
		listen(_p, "dieEvent", "died");
		SpinePerson _killer = GameLevel.spawnBot(Resources.Load<PersRes>("Persons/goblin").prefab.gameObject);
		// The 100-point hit kills, so attackTo returns true.
		Assert.True(SpinePerson.attackTo(_p, 0.1f, 100f, null, _killer));
		// healthEvent fires before dieEvent, and both fire before dead is set.
		Assert.Equal(new[] { "hp 27>0 by 100 alive", "die by goblin(Clone) alive" }, heard);
		Assert.True(_p.dead && _p.health == 0f && _p.anim_state == "pain");
		Assert.DoesNotContain(_p.gameObject, GameLevel.battle_objects);
		Play.Do("frames 1");
		// Destroyed one frame later; Unity's overloaded == reports the destroyed Transform as
		// null.
		Assert.True(_shield == null);
	}

	[Fact]
	public void EndAttackPicksTheMainTargetAndCountsCombos()
	{
		enter(2, all(false));
		SpinePerson _pl = GameLevel.player;
		GameObject _gob = Resources.Load<PersRes>("Persons/goblin").prefab.gameObject;
		SpinePerson _a = GameLevel.spawnBot(_gob), _b = GameLevel.spawnBot(_gob), _far = GameLevel.spawnBot(_gob);
		_a.health = 50f;
		_b.health = 100f;
		_b.fight_damage = 5f;
		// _a and _b are placed just inside fight_x when _reach is true and 1 past it otherwise;
		// _far is always out of reach.
		Action<bool> _swing = delegate(bool _reach)
		{
			_pl.startAttack();
			_a.right_x = _b.right_x = _reach ? _pl.fight_x - 0.1f : _pl.fight_x + 1f;
			_far.right_x = _pl.fight_x + 1f;
			_pl.endAttack();
			_pl.endAttack();
		};
		// Higher damage wins over less health; on equal damage less health wins.
		_swing(true);
		// _b's fight_damage 5 beats _a's lower health, so only _b is hit (100 to 97).
		Assert.Equal(new[] { 50f, 97f, 6f }, new[] { _a.health, _b.health, _far.health });
		Assert.Equal(1f, _pl.sw_combo_st);
		// With equal damage the one with less health (_a at 50) is hit, going to 47.
		_a.fight_damage = 5f;
		_swing(true);
		Assert.Equal(new[] { 47f, 97f }, new[] { _a.health, _b.health });
		// A swing with no target in reach; after it the combo stands at 2, and after the next hit
		// at 3.
		_swing(false);
		Assert.Equal(2f, _pl.sw_combo_st);
		_swing(true);
		Assert.Equal(3f, _pl.sw_combo_st);
		// Full: the next resolve fires the combo on the nearest target (combo_dmg2 at once, then a burn).
		_swing(true);
		// The fifth swing fires the full combo: the counter resets, _a drops 9 at once (47 to 38),
		// _b is untouched, and the burn goes on lowering _a.
		Assert.Equal(0f, _pl.sw_combo_st);
		Assert.Equal(new[] { 38f, 97f }, new[] { _a.health, _b.health });
		Play.Do("seconds 1.1");
		Assert.True(_a.health < 38f);
	}

	[Fact]
	public void ShieldOnReplacesTheRunningShield()
	{
		enter(2, all(false));
		SpinePerson _pl = GameLevel.player;
		// The first shield lasts 1 s with factor 0.5; the second lasts 3 s with factor 0 and no
		// effect object.
		_pl.shieldON(1f, true, 0.5f);
		Transform _first = _pl.transform.Find("shield(Clone)");
		Assert.Equal(0.5f, _pl.shield_factor);
		_pl.shieldON(3f, false);
		Assert.Equal(0f, _pl.shield_factor);
		Play.Do("seconds 1.5");
		// At 1.5 s the first effect is gone, but its end leaves factor 0; only the second's end at
		// about 3.1 s sets it back to 1.
		Assert.True(_first == null);
		Assert.Null(_pl.transform.Find("shield(Clone)"));
		Assert.Equal(0f, _pl.shield_factor);
		Play.Do("seconds 1.6");
		Assert.Equal(1f, _pl.shield_factor);
	}

	[Fact]
	public void StageTimerRunsOnlyWhileRunningAndBotsSpawnInTurn()
	{
		enter(2, all(false));
		GameLevel _gl = GameLevel.self;
		until(() => _gl.state_now != null);
		float _stage = Time.time;
		until(() => GameObject.Find("prize_box") != null);
		// Precision 1 compares rounded times: the prize box comes about 0.5 s after the stage
		// starts and the goblin about 3 s later.
		Assert.Equal(0.5f, Time.time - _stage, 1);
		float _prize = Time.time;
		until(() => GameObject.Find("goblin") != null);
		Assert.Equal(3f, Time.time - _prize, 1);
		Assert.Null(_gl.state_now);
		Play.Do("press sword");
		// Once the goblin dies and the player runs out of battle, the next stage starts about 2 s
		// later.
		until(() => GameObject.Find("goblin") == null && GameLevel.player.anim_state == "run" && !GameLevel.player.in_battle);
		float _run = Time.time;
		until(() => _gl.state_now != null);
		Assert.Equal(2f, Time.time - _run, 1);
		Assert.False(GameLevel.level_complete);
		until(() => GameObject.Find("knight") != null);
		// The level counts as complete only when the last stage's knight appears.
		Assert.True(GameLevel.level_complete);
	}

	[Fact]
	public void SpecialCooldownsStopAtTheirSpeedEvenInBerserk()
	{
		enter(2, all(true));
		until(() => GameLevel.player.in_battle && enemies().Count > 0);
		GameLevel _gl = GameLevel.self;
		_gl.storm_cd = _gl.fire_rain_cd = _gl.ice_wv_cd = _gl.berserk_cd = 4.99f;
		_gl.berserk_now = 5f;
		Play.Do("frames 3");
		// Each cooldown stops at 5 rather than passing it.
		Assert.Equal(new[] { 5f, 5f, 5f, 5f }, new[] { _gl.storm_cd, _gl.fire_rain_cd, _gl.ice_wv_cd, _gl.berserk_cd });
		_gl.storm_cd = 1f;
		Play.Do("frames 6");
		// With berserk_now 5, storm_cd gains 0.6 over 6 frames (0.1 s at the 1/60 s step).
		Assert.Equal(1.6f, _gl.storm_cd, 2);
	}
}
