/*
 * Runs one level scene and also holds the player's saved progress in static fields. Awake reads
 * its settings from the scene's Levels object, sets up the HUD and queues prefabs for preloading.
 * LateUpdate then drives everything that unfolds over time through the AnyFnc delegate chain:
 * preloading, spell timers, bar animations, screen shake and help countdowns. It also advances the
 * stages, which spawn bots one after another. The static progress fields go through
 * StorageDataLite in loadPlayerData and savePlayerData, and timeCheck adds diamonds over real
 * time. Prize ids unlock flags in can_use, and resetVars clears the shared statics when the level
 * object is destroyed.
 */
using UnityEngine;
using System;
using Syletix;
using Syletix.Sound;
using Syletix.Text;
using System.Collections.Generic;
using Syletix.Utils;

using Syletix.LocalData;

[System.Serializable()]
public class GameLevel : MonoBehaviour
{
    public const string person_path = "prefab_lib/Persons";
    public const string person_path2 = "Resources/Persons";

	/// <summary>
	/// Key given to both StorageDataLoader.LoadObject and SaveObject; the two calls must use the
	/// same array or saved progress cannot be read back.
	/// </summary>
	static byte[] global_key = {0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00};
	/// <summary>
	/// Storage name shared by loadPlayerData and savePlayerData; both must use the same value.
	/// </summary>
	static string global_path = "dnsknedlaneg";
	/// <summary>
	/// Unlock flags by index, as Awake and initPrizeBox use them: 0 sword, 1 molot, 2 shield, 3
	/// med_pack (elixir), 4 fire_rain, 5 berserk, 6 ice_wawe, 7 lighting. Only slot 0 starts
	/// unlocked.
	/// </summary>
	public static bool[] can_use = new bool[8]{true,false,false,false,false,false,false,false};
	/// <summary>
	/// One flag per help window id 0..2. showHelpWindow sets the flag, so each help opens once. Id
	/// 0 opens on the first non-prize bot spawn, id 1 after a molot prize and id 2 after an elixir
	/// prize.
	/// </summary>
	public static bool[] help_st = new bool[3]{false,false,false};
	
    /// <summary>
    /// 0 makes playerInit pick the sword as the active weapon; any other value picks the molot.
    /// </summary>
    public static int weap_type = 0;
    /// <summary>
    /// Index into level_loader.player_pref.armors, where 0 means the base prefab; getArmorPrize
    /// stores the 0-based prize index plus one.
    /// </summary>
    public static int armor = 0;
    /// <summary>
    /// Zero-based weapon id given straight to the player; molot is also zero-based but gets an
    /// offset of 5 before reaching the player, so both share one weapon id range.
    /// </summary>
    public static int sword = 0;
    public static int molot = 0;
    public static int level = 0;
    /// <summary>
    /// Set by showLevelDone. While true, timeCheck adds diamonds even inside the level, and a
    /// complete level makes the player dance.
    /// </summary>
    public static bool level_done = false;

    public static bool twit_done = false;
    public static bool fb_done = false;
    public static bool was_pay = false;

    /// <summary>
    /// Whole diamonds are the integer part of diamonds and the fraction is progress toward the next
    /// one. Regeneration stops at this cap, but the default of 20 is already above it, so a player
    /// holding 20 earns nothing until spending drops them below 5.
    /// </summary>
    static int max_diamonds = 5;
    /// <summary>
    /// 900 seconds of real time per diamond.
    /// </summary>
    static float diamond_time = 15*60;//15 minuts per diamod
    public static double diamonds = 20;
    /// <summary>
    /// Moment of the last timeCheck. It is saved, so time that passes between sessions counts
    /// toward regeneration after the next load.
    /// </summary>
    static DateTime last_time = DateTime.Now;
    
    /// <summary>
    /// Volume stored in a RefValue so getValue_IOS can write into .Value while sound calls keep a
    /// reference to the same object.
    /// </summary>
    public static RefValue<float> snd_fx_vol = new RefValue<float>(1);
    public static RefValue<float> music_vol = new RefValue<float>(1);

	/// <summary>
	/// Guard for savePlayerData: a default save does nothing until loadPlayerData has finished, so
	/// an early save cannot replace stored progress with the start values.
	/// </summary>
	static bool loaded = false;
    static StorageDataLite player_data;
    /// <summary>
    /// Time left until the next whole diamond; only drawMenuTimer computes it.
    /// </summary>
    public static TimeSpan diamonds_timer = new TimeSpan();

    /// <summary>
    /// Scanned by the spells, liveUpPlayer and playerDie. This class reads it and replaces it in
    /// resetVars but never adds to it.
    /// </summary>
    public static List<GameObject> battle_objects = new List<GameObject>();
    /// <summary>
    /// Aspect ratio divided by 4:3, so 1 at 4:3 and about 1.333 at 16:9. It widens the colliders of
    /// popup windows.
    /// </summary>
    public static float screen_ratio = 0f;
    public static bool player_dead = false;
    public static bool level_complete = false;
    static string prize_box_bone = "bone_icon";

    /// <summary>
    /// The static player, self and game_camera point at the current level's objects. Awake sets
    /// self and resetVars clears it, so the static methods that touch self need a live GameLevel.
    /// </summary>
    public static SpinePerson player;
    public static GameLevel self;
    public static GameCamera game_camera;

    /// <summary>
    /// Prefab that liveUpPlayer instantiates. Awake chooses it by armor and getArmorPrize replaces
    /// it.
    /// </summary>
    public SpinePerson player_pref;
    public GameObject player_hp;
    public GameObject player_sw;
    public GameObject player_mol;
    public GameObject player_dmnds;
    Material sw_mat;
    Material mol_mat;
    /// <summary>
    /// Flag sprites next to the combo bars, colored by drawPlayerSw and drawPlayerMol once the
    /// combo is full.
    /// </summary>
    tk2dSprite sw_on;
    tk2dSprite mol_on;
    public Camera m_camera;
    /// <summary>
    /// Camera position captured in Awake; every shake offset is added to this base, not to the
    /// camera's current position.
    /// </summary>
    Vector3 cam_pos;
    public TextAreaMesh dmnds_text;

    public FireRain fire_rain;
    public tk2dSpriteAnimator lightning;
    public GameObject ice_wawes;
    public SpinePerson berserk_fx;
    public GameObject level_skin;

    /// <summary>
    /// berserk_cd, fire_rain_cd, ice_wv_cd and storm_cd start full in Awake and grow each
    /// LateUpdate up to their matching *_speed value, where they stop.
    /// </summary>
    public float berserk_cd;
    /// <summary>
    /// Equals berserk_factor while berserk lasts and drops back to 0 when startBerserk's timer runs
    /// out.
    /// </summary>
    public float berserk_now;
    public GameObject tourch_fx;
    public float fire_rain_cd;
    /// <summary>
    /// Persons already hit by the current fire rain cast, so each target is hit once per cast;
    /// startFireRain creates a new one every time.
    /// </summary>
    Dictionary<SpinePerson, int> fire_rain_dict;
    public GameObject freeze_fx;
    public float ice_wv_cd;
    Dictionary<SpinePerson, int> ice_rain_dict;
    public float storm_cd;

    /// <summary>
    /// Shake state: is_shake tells whether screenShake is registered, shake_time is the elapsed
    /// time, shake_state the elapsed fraction and shake_factor the current amplitude.
    /// </summary>
    bool is_shake;
    float shake_time;
    float shake_factor;
    float shake_state;

    /// <summary>
    /// Multicast per-frame handler invoked from LateUpdate with Time.deltaTime. Each timed behavior
    /// adds a delegate here and removes it itself when done.
    /// </summary>
    public AnyFnc_f AnyFnc;

    /// <summary>
    /// level_state is the index of the next stage to start; bot_state is the index of the next
    /// person to spawn inside state_now.
    /// </summary>
    int level_state;
    int bot_state;
    public LevelStageData state_now;
    public List<LevelStageData> stages = new List<LevelStageData>();

    public float berserk_speed = 5f;
    public float berserk_time = 5f;
    public float berserk_factor = 5f;
    public float fire_rain_dmg = 10f;
    public float fire_rain_time = 10f;
    public float fire_rain_int = 1f;
    public float fire_rain_dmg1 = 1f;
    public float fire_rain_speed = 5f;
    /// <summary>
    /// Countdown between fire rain scans: the first scan comes after one second, later ones every
    /// 0.3 s. It is a field and startFireRain does not reset it, so a new cast continues from
    /// whatever value the last one left.
    /// </summary>
    float fire_rain_c = 1f;
    public float ice_wv_time = 10f;
    public float ice_wv_speed = 5f;
    /// <summary>
    /// Same countdown for ice waves, starting at 0.3 s.
    /// </summary>
    float ice_rain_c = 0.3f;
    public float storm_int = 0.15f;
    public float storm_dmg = 10f;
    public float storm_speed = 5f;
    /// <summary>
    /// Both values are replaced by startScreenShake before any shake runs.
    /// </summary>
    float shake_len = 5f;
    float shake_pow = 0.5f;

    /// <summary>
    /// -1 means no countdown is running; LateUpdate loads a wait time on one frame and counts it
    /// down on the following ones.
    /// </summary>
    float state_wait = -1f;
    float bot_wait = -1f;

    /// <summary>
    /// Copies spell prefabs, spell tuning and the current level's skin and stages from the scene's
    /// Levels object. storm_int is not copied and keeps this object's own value.
    /// </summary>
    public void setParams(Levels _source)
    {
        fire_rain = _source.fire_rain;
        tourch_fx = _source.tourch_fx;
        fire_rain_dmg = _source.fire_rain_dmg;
        fire_rain_time = _source.fire_rain_time;
        fire_rain_int = _source.fire_rain_int;
        fire_rain_dmg1 = _source.fire_rain_dmg1;
        fire_rain_speed = _source.fire_rain_speed;
        lightning = _source.lightning;
        storm_dmg = _source.storm_dmg;
        storm_speed = _source.storm_speed;
        ice_wawes = _source.ice_wawes;
        freeze_fx = _source.freeze_fx;
        ice_wv_time = _source.ice_wv_time;
        ice_wv_speed = _source.ice_wv_speed;
        berserk_fx = _source.berserk_fx;
        berserk_speed = _source.berserk_speed;
        berserk_time = _source.berserk_time;
        berserk_factor = _source.berserk_factor;
        level_skin = _source.now_lev_skin;
        stages = _source.now_lev_stages;
    }

	/// <summary>
	/// Creates a fresh StorageDataLite and reads each key through it with the same defaults as
	/// loadPlayerData. It then saves with _check_loaded false, so the reset is written even if
	/// nothing was loaded. was_pay is not read here and keeps its current value.
	/// </summary>
	public static void ResetPlayerData()
	{
        player_data = new StorageDataLite();
        player_data.getValue_IOS(out snd_fx_vol.Value, "snd_fx_vol", 1f);
		player_data.getValue_IOS(out music_vol.Value, "music_vol", 1f);
		player_data.getValue_IOS(out help_st, "help_st", new bool[3]{false,false,false});
		player_data.getValue_IOS(out level_done, "level_done", false);
		player_data.getValue_IOS(out weap_type, "weap_type", 0);
		player_data.getValue_IOS(out armor, "armor", 0);
		player_data.getValue_IOS(out sword, "sword", 0);
		player_data.getValue_IOS(out molot, "molot", 0);
		player_data.getValue_IOS(out can_use, "can_use", new bool[8]{true,false,false,false,false,false,false,false});
		player_data.getValue_IOS(out level, "level", 0);
		// The default keeps the current count when it is above 20 and uses 20 otherwise: 3.5
		// becomes 20, 25 stays 25.
		player_data.getValue_IOS(out diamonds, "diamonds", diamonds > 20f? diamonds:20f);
		player_data.getValue_IOS(out last_time, "last_time", DateTime.Now);
        player_data.getValue_IOS(out twit_done, "twit_done", false);
        player_data.getValue_IOS(out fb_done, "fb_done", false);

        savePlayerData(false);
	}

    /// <summary>
    /// Resets only the in-memory weapon, armor and unlock state; nothing is saved here.
    /// </summary>
    public static void resetPrizes()
    {
        can_use = new bool[8] { true, false, false, false, false, false, false, false };
        weap_type = 0;
        armor = 0;
        sword = 0;
        molot = 0;
    }
	
    /// <summary>
    /// initAfterDeserialize must run before any getValue_IOS read. The loaded flag is set last, so
    /// saves made during loading are still blocked.
    /// </summary>
    public static void loadPlayerData() 
	{
        player_data = (StorageDataLite)StorageDataLoader.LoadObject(true, global_path, true, true, global_key);
        player_data.initAfterDeserialize();

		player_data.getValue_IOS(out was_pay, "was_pay", false);
		player_data.getValue_IOS(out snd_fx_vol.Value, "snd_fx_vol", 1f);
		player_data.getValue_IOS(out music_vol.Value, "music_vol", 1f);
		player_data.getValue_IOS(out help_st, "help_st", new bool[3]{false,false,false});
		player_data.getValue_IOS(out level_done, "level_done", false);
		player_data.getValue_IOS(out weap_type, "weap_type", 0);
		player_data.getValue_IOS(out armor, "armor", 0);
		player_data.getValue_IOS(out sword, "sword", 0);
		player_data.getValue_IOS(out molot, "molot", 0);
		player_data.getValue_IOS(out can_use, "can_use", new bool[8]{true,false,false,false,false,false,false,false});
		player_data.getValue_IOS(out level, "level", 0);
		player_data.getValue_IOS(out diamonds, "diamonds", diamonds > 20f? diamonds:20f);
		player_data.getValue_IOS(out last_time, "last_time", DateTime.Now);
        player_data.getValue_IOS(out twit_done, "twit_done", false);
        player_data.getValue_IOS(out fb_done, "fb_done", false);

        // Runs after last_time has been read, so the time since the previous save is credited as
        // regenerated diamonds and the HUD is redrawn.
        timeCheck(true);
        loaded = true;
	}
	
	/// <summary>
	/// With the default argument it does nothing before loadPlayerData. timeCheck runs first so the
	/// saved diamonds and last_time are current, and prepareToSerialize must come after every
	/// setValue and before SaveObject.
	/// </summary>
	public static void savePlayerData(bool _check_loaded = true)
	{
		if(!loaded && _check_loaded)
		{
			return;
		}
		if(player_data == null)
		{
			player_data = new StorageDataLite();
		}
		
		timeCheck(true);
        player_data.setValue("was_pay", was_pay);
		player_data.setValue("snd_fx_vol", snd_fx_vol.Value);
		player_data.setValue("music_vol", music_vol.Value);
		player_data.setValue("help_st", help_st);
		player_data.setValue("level_done", level_done);
		player_data.setValue("weap_type", weap_type);
		player_data.setValue("armor", armor);
		player_data.setValue("sword", sword);
		player_data.setValue("molot", molot);
		player_data.setValue("can_use", can_use);
		player_data.setValue("level", level);
		player_data.setValue("diamonds", diamonds);
		player_data.setValue("last_time", last_time);
        player_data.setValue("twit_done", twit_done);
        player_data.setValue("fb_done", fb_done);

        player_data.prepareToSerialize();

		StorageDataLoader.SaveObject(global_path, player_data, true, global_key);
	}

    /// <summary>
    /// Credits diamonds only when outside the game_level scene, or when the level is done, the
    /// player is dead or a pause is active. last_time moves to now in every case, so time spent
    /// playing actively is never credited. Example: 1800 s passed and diamonds is 3.2, so the gain
    /// is 2, which would reach 5.2; it is cut to 1.8, leaving 5.0. At 5 or more the gain comes out
    /// zero or negative and is skipped.
    /// </summary>
    public static void timeCheck(bool _redraw_now = false)
    {
        DateTime _now = DateTime.Now;
        if (Application.loadedLevelName != "game_level" || level_done || player_dead || TimePause.isAnyPauseActive)
        {
            double _delta_time_seconds = (_now - last_time).TotalSeconds;

            double _last_count = diamonds;

            double _add_dmnds = _delta_time_seconds / diamond_time;
            if (_add_dmnds > 0f)
            {
                if(diamonds + _add_dmnds > max_diamonds)
                {
                    _add_dmnds = max_diamonds - diamonds;
                }
                if (_add_dmnds > 0f)
                {
                    diamonds += _add_dmnds;
                }
            }

            // Without _redraw_now the HUD is only redrawn when the whole count changes, and the
            // clamp at zero happens only in that branch.
            if (!_redraw_now)
            {
                if ((int)(_last_count) != (int)diamonds)
                {
                    if (diamonds < 0f)
                    {
                        diamonds = 0f;
                    }
                    drawDimondsTimer();
                }
            }
            else
            {
                drawDimondsTimer();
            }

            drawMenuTimer();
        }

        last_time = _now;
    }

    /// <summary>
    /// Writes the whole diamond count into the level HUD; it does nothing when no level is loaded.
    /// </summary>
    public static void drawDimondsTimer()
    {
        if (self != null)
        {
            self.dmnds_text.text = (int)diamonds + string.Empty;
            self.dmnds_text.updateTextOnly();
        }
    }

    /// <summary>
    /// Only acts in the main_menu scene and only when a timer_bg object exists. It shows the whole
    /// count and the time to the next diamond: 3.25 leaves 0.75 of 900 s, which is 675 s and shows
    /// as 11:15.
    /// </summary>
    public static void drawMenuTimer()
    {
        if (Application.loadedLevelName == "main_menu")
        {
            GameObject _timer_bg = GameObject.Find("timer_bg");
            if (_timer_bg == null)
            {
                return;
            }
            double _next_gem_seconds = (1d - (diamonds - (int)diamonds)) * diamond_time;
            diamonds_timer = TimeSpan.FromSeconds(_next_gem_seconds);

            TextAreaMesh _diamonds = _timer_bg.transform.Find("dmnds_tf").GetComponent<TextAreaMesh>();
            TextAreaMesh _timer_tf = _timer_bg.transform.Find("timer_tf").GetComponent<TextAreaMesh>();
            _diamonds.text = (int)diamonds + string.Empty;
            _diamonds.updateTextOnly();

            // With no fraction, for example at the cap of 5.0 or at 20, the result equals a full
            // interval and the timer text is cleared.
            if (diamonds_timer.TotalSeconds != diamond_time)
            {
                _timer_tf.text = string.Format("{0:00}:{1:00}", diamonds_timer.Minutes, diamonds_timer.Seconds);
            }
            else
            {
                _timer_tf.text = string.Empty;
            }
            _timer_tf.updateTextOnly();
        }
    }

	public static void startLevel()
	{
        // Loads build scene index 0.
        Application.LoadLevel(0);
	}

    /// <summary>
    /// Spawns the player. With _replay true (first spawn after preload, armor swap) it is free,
    /// skips the rise animation and finishes at once. Otherwise it needs at least one diamond or
    /// opens the buy window instead, then closes the calling window, spends one diamond, plays the
    /// rise and gives a 5 second shield.
    /// </summary>
    public static void liveUpPlayer(GameObject _prnt_window, bool _replay = false)
    {
        if (!_replay && diamonds < 1)
        {
            showBuyWindow();
            return;
        }
        else if (_prnt_window != null)
        {
            GameObject.Destroy(_prnt_window);
        }

        // The player always appears at this fixed position under the level object.
        GameObject _player_obj = (GameObject)Instantiate(self.player_pref.gameObject, new Vector3(-3.15f, -1.62f, 4f), Quaternion.identity);
        player = _player_obj.GetComponent<SpinePerson>();

        player.transform.parent = self.transform;
        player.name = "player";
        self.playerInit();

        // The weapon's light effect, if it has one, stays hidden while rising; end_group_f turns
        // it back on.
        if (player.weapons[player.weapon_id].effect_id >= 0)
        {
            player.light_prefabs[player.weapons[player.weapon_id].effect_id].light.SetActive(false);
        }

        // The player counts as dead while rising, so LateUpdate neither advances stages nor spawns
        // bots until end_group_f runs.
        player.dead = true;
        player_dead = true;
        player.to_battle = false;
        player.out_of_battle = false;

        player.recoil_speed_y = 0f;
        SpinePerson.player_speed = 0f;
        if (!_replay)
        {
            diamonds--;
        }
        savePlayerData();
        drawDimondsTimer();
        
        // Fight, med and shield cooldowns start at their full values.
        player.fight_cd = player.fight_speed;
        player.med_cd = player.med_speed;
        player.shield_cd = player.shield_speed;

        if (!_replay)
        {
            player.startRise();
        }
        // Runs when the rise animation group ends and clears itself first so it runs once. If any
        // living bot other than a prize box remains, the player stays in battle and waits; if only
        // prizes or nothing remain, it starts running at speed 1.
        player.end_group_f = delegate(object _any_o)
        {
            player.end_group_f = null;
            if (player.weapons[player.weapon_id].effect_id >= 0)
            {
                player.light_prefabs[player.weapons[player.weapon_id].effect_id].light.SetActive(true);
            }
            player.dead = false;
            player_dead = false;
            bool _battle = false;
            for (int _i = 0, _end = battle_objects.Count; _i < _end; ++_i)
            {
                GameObject _bot = battle_objects[_i];
                SpinePerson _pers = _bot.GetComponent<SpinePerson>();
                if (_pers != null && !_pers.dead)
                {
                    if (_pers != player)
                    {
                        _pers.startStay();
                        if (_pers.logic_type != (int)BotLogic.BotType.Prize)
                        {
                            _battle = true;
                        }
                    }
                }
            }
            if (_battle)
            {
                player.in_battle = true;
                SpinePerson.player_speed = 0f;
                player.startStay();
            }
            else
            {
                SpinePerson.player_speed = 1f;
                player.startRun();
            }
            if (!_replay)
            {
                player.shieldON(5f);
            }

            return true;
        };

        // A replay has no rise animation, so the completion callback is called directly.
        if (_replay)
        {
            player.end_group_f(null);
        }
    }

    /// <summary>
    /// Clears every static that points into the scene so the next level load starts empty;
    /// OnDestroy calls it.
    /// </summary>
    public static void resetVars()
    {
        battle_objects = new List<GameObject>();
        player = null;
        player_dead = false;
        level_complete = false;
        FireBall.ground = null;
        SpinePerson.ground = null;
        LightSprite.activeLights = new List<LightSprite>();
        SpinePerson.gl_strike_id = 0;
        SpinePerson.player_speed = 1f;
        game_camera = null;
        self = null;
    }

    public Levels level_loader;
    float pre_wait;
    int pre_l_num;
    List<SpinePerson> pre_l_pers;
	/// <summary>
	/// self is set first because drawDimondsTimer and the HUD lookups below go through it. This
	/// needs scene objects named LevelLoader and tk2dCamera plus the listed HUD child paths;
	/// without them Find returns null and the calls fail.
	/// </summary>
	void Awake()
	{
        state_now = null;
        self = this;
        player_dead = true;
        level_loader = GameObject.Find("LevelLoader").GetComponent<Levels>();
		setParams(level_loader);
        // Armor 0 uses the base prefab; a higher value picks that entry of the base prefab's
        // armors list.
        if (armor > 0)
        {
            player_pref = level_loader.player_pref.armors[armor];
        }
        else
        {
            player_pref = level_loader.player_pref;
        }

        m_camera = GameObject.Find("tk2dCamera").camera;
        game_camera = m_camera.GetComponent<GameCamera>();
        cam_pos = m_camera.transform.position;

        dmnds_text = m_camera.transform.Find("Anchor (UpperLeft)/diamond/text").GetComponent<TextAreaMesh>();
        
        screen_ratio = (m_camera.pixelWidth / m_camera.pixelHeight) / 1.3333333333f;

        drawDimondsTimer();

        // Shows each ability button according to its can_use slot; the indices follow the mapping
        // on can_use.
        self.m_camera.transform.Find("Anchor (UpperLeft)/sword").gameObject.SetActive(can_use[0]);
        self.m_camera.transform.Find("Anchor (UpperLeft)/molot").gameObject.SetActive(can_use[1]);
        self.m_camera.transform.Find("Anchor (UpperLeft)/med_pack").gameObject.SetActive(can_use[3]);
        self.m_camera.transform.Find("Anchor (UpperLeft)/shield").gameObject.SetActive(can_use[2]);

        self.m_camera.transform.Find("Anchor (UpperRight)/fire_rain").gameObject.SetActive(can_use[4]);
        self.m_camera.transform.Find("Anchor (UpperRight)/ice_wawe").gameObject.SetActive(can_use[6]);
        self.m_camera.transform.Find("Anchor (UpperRight)/lighting").gameObject.SetActive(can_use[7]);
        self.m_camera.transform.Find("Anchor (UpperRight)/berserk").gameObject.SetActive(can_use[5]);

        player_hp = m_camera.transform.Find("Anchor (UpperLeft)/health").gameObject;
        player_sw = m_camera.transform.Find("Anchor (UpperLeft)/sword_combo").gameObject;
        player_mol = m_camera.transform.Find("Anchor (UpperLeft)/molot_combo").gameObject;
        player_dmnds = m_camera.transform.Find("Anchor (UpperLeft)/diamond").gameObject;

        GameObject _level_skin = (GameObject)Instantiate(level_skin);
        // The skin's ground child is shared by SpinePerson and FireBall; resetVars clears both.
        SpinePerson.ground = FireBall.ground = _level_skin.transform.Find("ground").GetComponent<LayerAnimator>();
        DarkMask _mask = m_camera.transform.Find("dark").GetComponent<DarkMask>();
        _mask.rescale();

        // All spell cooldowns start full, so each spell is ready at once.
        storm_cd = storm_speed;
        fire_rain_cd = fire_rain_speed;
        ice_wv_cd = ice_wv_speed;
        berserk_cd = berserk_speed;

        pre_l_num = 0;
        pre_l_pers = new List<SpinePerson>();

        // The preload list starts with every armor prefab, and slot 0 is replaced by the base
        // prefab, matching armor 0 in Awake. Then every person of every stage, and recursively
        // whatever they summon, is added without duplicates.
        pre_l_pers.AddRange(level_loader.player_pref.armors);
        pre_l_pers[0] = level_loader.player_pref;

        for (int _i = 0, _end = stages.Count; _i < _end; ++_i)
        {
            LevelStageData _st = stages[_i];
            for (int _j = 0, _end2 = _st.persons.Count; _j < _end2; ++_j)
            {
                GamePersData _pers_data = _st.persons[_j];
                SpinePerson _pers_prefab = Resources.Load<PersRes>("Persons/" + _pers_data.asset_name).prefab;
                checkInstancePerson(_pers_prefab);
            }
        }

        // Preloading starts after 2 seconds and runs through AnyFnc.
        pre_wait = 2f;
        AnyFnc += preloadLevel;
    }

    /// <summary>
    /// Depth-first: summoned persons are added before their summoner, and the Contains check keeps
    /// each prefab in the list once.
    /// </summary>
    void checkInstancePerson(SpinePerson _pers)
    {
        for (int _i = 0, _end = _pers.summon.Count; _i < _end; ++_i)
        {
            SummonerData _summon = _pers.summon[_i];
            for (int _j = 0, _end2 = _summon.summoned.Count; _j < _end2; ++_j)
            {
                SpinePerson _summoned = _summon.summoned[_j];
                checkInstancePerson(_summoned);
            }
        }
        if (!pre_l_pers.Contains(_pers))
        {
            pre_l_pers.Add(_pers);
        }
    }

    /// <summary>
    /// Each step instantiates one prefab, initializes its shadow and destroys it at once, 0.1 s
    /// apart, with 1 s after the last. Example with 3 prefabs: 2 s wait, spawn, 0.1 s, spawn, 0.1
    /// s, spawn, 1 s, then finishing; frame timing adds a little.
    /// </summary>
    void preloadLevel(float _delta)
    {
        if (pre_wait > 0)
        {
            pre_wait -= _delta;
            return;
        }
        if (pre_l_num < pre_l_pers.Count)
        {
            GameObject _pers = (GameObject)GameObject.Instantiate(pre_l_pers[pre_l_num].gameObject);
            _pers.GetComponent<SpinePerson>().initShadow();
            GameObject.DestroyImmediate(_pers, false);
            pre_l_num++;
            if (pre_l_num == pre_l_pers.Count)
            {
                pre_wait = 1f;
            }
            else
            {
                pre_wait = 0.1f;
            }
        }
        else
        {
            // Finishing: the list is released, the player is spawned for free, the bars are laid
            // out, and 0.1 s later the preloader is removed and the camera leaves its loading
            // state.
            pre_l_pers.Clear();
            pre_l_pers = null;
            level_complete = false;
            liveUpPlayer(null, true);
            if (player == null)
            {
                player_dead = true;
            }
            setLineBars();

            // A level with no stages counts as complete right away.
            if (level_state == stages.Count)
            {
                level_complete = true;
            }
            AnyFnc -= preloadLevel;

            float _time = 0.1f;
            AnyFnc_f _wait_f = null;
            _wait_f = delegate(float _delta1)
            {
                _time -= _delta1;
                if (_time <= 0)
                {
                    BgCycler.removePreloader(false);
                    game_camera.isLoading = false;
                    AnyFnc -= _wait_f;
                }
            };
            AnyFnc += _wait_f;
        }
    }

	// Use this for initialization
	void Start()
	{

	}

    /// <summary>
    /// Stacks the bars under the health bar: sword 0.48 below it, molot 0.55 below the sword if the
    /// sword bar shows, diamonds 0.52 below the molot if it shows. With health at y, everything
    /// visible gives y−0.48, y−1.03 and y−1.55. Hidden bars free their slot. It reads player
    /// fields, so player must exist whenever player_dead is false.
    /// </summary>
    void setLineBars()
    {
        Vector3 _bar_pos = player_hp.transform.position;
        float _bar_step = 0.48f;
        _bar_pos.y -= _bar_step;
        _bar_step = 0.55f;
        player_sw.transform.position = _bar_pos;
        if (can_use[0] && !player_dead && player.sw_combo_max >= 0)
        {
            _bar_pos.y -= _bar_step;
            player_sw.SetActive(true);
        }
        else
        {
            player_sw.SetActive(false);
        }

        _bar_step = 0.52f;
        player_mol.transform.position = _bar_pos;
        if (can_use[1] && !player_dead && player.mol_combo_max >= 0)
        {
            _bar_pos.y -= _bar_step;
            player_mol.SetActive(true);
        }
        else
        {
            player_mol.SetActive(false);
        }

        _bar_step = 0.52f;
        player_dmnds.transform.position = _bar_pos;
        _bar_pos.y -= _bar_step;
    }

    /// <summary>
    /// Works out the icon for a prize id and whether the prize is already owned. _testing returns
    /// that answer without touching the box. An owned prize is frozen as opened and marked dead;
    /// otherwise the box stays alive. Ids of 21 or more match no branch and give the elixir icon
    /// and false.
    /// </summary>
    public static bool initPrizeBox(SpinePerson _box, int _prize, bool _testing = false)
    {
        PrizeBoxTypes _icon = PrizeBoxTypes.icon_elixir;
        bool _showed = false;
        // Ids below Armor1 are the consumables and spells; each counts as owned when its can_use
        // slot is set.
        if (_prize < (int)PrizeTypes.Armor1)
        {
            switch (_prize)
            {
                case (int)PrizeTypes.Elixir:
                    {
                        _icon = PrizeBoxTypes.icon_elixir;
                        if (can_use[3])
                        {
                            _showed = true;
                        }
                    }
                    break;
                case (int)PrizeTypes.Shield:
                    {
                        _icon = PrizeBoxTypes.icon_shield;
                        if (can_use[2])
                        {
                            _showed = true;
                        }
                    }
                    break;
                case (int)PrizeTypes.FireRain:
                    {
                        _icon = PrizeBoxTypes.icon_fire;
                        if (can_use[4])
                        {
                            _showed = true;
                        }
                    }
                    break;
                case (int)PrizeTypes.IceWawes:
                    {
                        _icon = PrizeBoxTypes.icon_snow;
                        if (can_use[6])
                        {
                            _showed = true;
                        }
                    }
                    break;
                case (int)PrizeTypes.LightStorm:
                    {
                        _icon = PrizeBoxTypes.icon_lightning;
                        if (can_use[7])
                        {
                            _showed = true;
                        }
                    }
                    break;
                case (int)PrizeTypes.Berserk:
                    {
                        _icon = PrizeBoxTypes.icon_nodead;
                        if (can_use[5])
                        {
                            _showed = true;
                        }
                    }
                    break;
                default:
                    {
                        _icon = PrizeBoxTypes.icon_elixir;
                        if (can_use[3])
                        {
                            _showed = true;
                        }
                    }
                    break;
            }
        }
        else if(_prize < (int)PrizeTypes.Sword1)
        {
            switch (_prize)
            {
                case (int)PrizeTypes.Armor1:
                    {
                        _icon = PrizeBoxTypes.icon_armor;
                    }
                    break;
                case (int)PrizeTypes.Armor2:
                    {
                        _icon = PrizeBoxTypes.icon_armor;
                    }
                    break;
                case (int)PrizeTypes.Armor3:
                    {
                        _icon = PrizeBoxTypes.icon_armor;
                    }
                    break;
                case (int)PrizeTypes.Armor4:
                    {
                        _icon = PrizeBoxTypes.icon_armor;
                    }
                    break;
                case (int)PrizeTypes.Armor5:
                    {
                        _icon = PrizeBoxTypes.icon_armor;
                    }
                    break;
                default:
                    {
                        _icon = PrizeBoxTypes.icon_elixir;
                        if(can_use[3])
                        {
                            _showed = true;
                        }
                    }
                    break;
            }
            // armor holds the index plus one, so Armor1 (index 0) is owned once armor is at least
            // 1.
            if (armor >= (_prize - (int)PrizeTypes.Armor1 + 1))
            {
                _showed = true;
            }
        }
        else if (_prize < (int)PrizeTypes.Molot1)
        {
            switch (_prize)
            {
                case (int)PrizeTypes.Sword1:
                    {
                        _icon = PrizeBoxTypes.icon_sword;
                    }
                    break;
                case (int)PrizeTypes.Sword2:
                    {
                        _icon = PrizeBoxTypes.icon_sword;
                    }
                    break;
                case (int)PrizeTypes.Sword3:
                    {
                        _icon = PrizeBoxTypes.icon_sword;
                    }
                    break;
                case (int)PrizeTypes.Sword4:
                    {
                        _icon = PrizeBoxTypes.icon_sword;
                    }
                    break;
                case (int)PrizeTypes.Sword5:
                    {
                        _icon = PrizeBoxTypes.icon_sword;
                    }
                    break;
                default:
                    {
                        _icon = PrizeBoxTypes.icon_elixir;
                        if (can_use[3])
                        {
                            _showed = true;
                        }
                    }
                    break;
            }
            // sword starts at 0 and can_use[0] starts true, so Sword1 counts as owned from the
            // start; Sword3 (index 2) needs sword at least 2.
            if (can_use[0] && sword >= (_prize - (int)PrizeTypes.Sword1))
            {
                _showed = true;
            }
        }
        else if (_prize < 21)
        {
            switch (_prize)
            {
                case (int)PrizeTypes.Molot1:
                    {
                        _icon = PrizeBoxTypes.icon_hummer;
                    }
                    break;
                case (int)PrizeTypes.Molot2:
                    {
                        _icon = PrizeBoxTypes.icon_hummer;
                    }
                    break;
                case (int)PrizeTypes.Molot3:
                    {
                        _icon = PrizeBoxTypes.icon_hummer;
                    }
                    break;
                case (int)PrizeTypes.Molot4:
                    {
                        _icon = PrizeBoxTypes.icon_hummer;
                    }
                    break;
                case (int)PrizeTypes.Molot5:
                    {
                        _icon = PrizeBoxTypes.icon_hummer;
                    }
                    break;
                default:
                    {
                        _icon = PrizeBoxTypes.icon_elixir;
                        if (can_use[3])
                        {
                            _showed = true;
                        }
                    }
                    break;
            }
            // Molot ranks count only once the molot is unlocked; Molot2 (index 1) needs molot at
            // least 1.
            if (can_use[1] && molot >= (_prize - (int)PrizeTypes.Molot1))
            {
                _showed = true;
            }
        }

        if (_testing)
        {
            return _showed;
        }

        // The prize id is stored in jerk_damage on the box.
        _box.jerk_damage = _prize;
        
        // Switches every icon attachment on the box's bone_icon bone off except the chosen one.
        foreach (PrizeBoxTypes _box_type in Enum.GetValues(typeof(PrizeBoxTypes)))
        {
            if (_box_type != _icon)
            {
                SpinePerson.setSpineImageActive(_box.spine_anim, prize_box_bone, _box_type + string.Empty, false);
            }
            else
            {
                SpinePerson.setSpineImageActive(_box.spine_anim, prize_box_bone, _box_type + string.Empty, true);
            }
        }

        if (_showed)
        {
            //patch for drop skin's bug
            _box.spine_anim.timeScale = 1f;
            // timeScale 0 after this one update leaves the skeleton fixed at the pose of 7.4
            // seconds.
            _box.spine_anim.Reset();
            _box.spine_anim.UpdateSkeleton(7.4f);
            _box.spine_anim.timeScale = 0f;
            _box.spine_anim.Update();
            
            
            // An owned prize is marked dead with its animation disabled and its shadow destroyed.
            _box.dead = true;
            _box.spine_anim.enabled = false;
            GameObject.Destroy(_box.shadow.gameObject);
        }
        else
        {
            _box.dead = false;
        }
        return _showed;
    }
    /// <summary>
    /// Turns the id into a 0-based index inside its group and hands it to the matching handler:
    /// Sword1+2 goes to getSwordPrize(2). Outside testing, a living player stops and plays the
    /// victory pose.
    /// </summary>
    public static void getPrize(int _prize, bool _testing = false)
    {
        if (_prize < (int)PrizeTypes.Armor1)
        {
            getAnyPrize(_prize, _testing);
        }
        else if (_prize < (int)PrizeTypes.Sword1)
        {
            getArmorPrize(_prize - (int)PrizeTypes.Armor1, _testing);
        }
        else if (_prize < (int)PrizeTypes.Molot1)
        {
            getSwordPrize(_prize - (int)PrizeTypes.Sword1, _testing);
        }
        else if (_prize < 21)
        {
            getMolotPrize(_prize - (int)PrizeTypes.Molot1, _testing);
        }
        if (!_testing && !player_dead)
        {
            SpinePerson.player_speed = 0f;
            player.startVictory();
        }
    }
    
    /// <summary>
    /// Unlocks the matching ability slot and, outside testing, shows its button; the first elixir
    /// also opens help window 2. Unknown ids change nothing, but outside testing a save still
    /// happens.
    /// </summary>
    public static void getAnyPrize(int _prize, bool _testing = false)
    {
        switch (_prize)
        {
            case (int)PrizeTypes.Elixir:
                {
                    if (!_testing)
                    {
                        self.m_camera.transform.Find("Anchor (UpperLeft)/med_pack").gameObject.SetActive(true);
                        if (!help_st[2])
                        {
                            self.showHelpWindow(2);
                        }
                    }
                    can_use[3] = true;
                }
                break;
            case (int)PrizeTypes.Shield:
                {
                    if (!_testing)
                    {
                        self.m_camera.transform.Find("Anchor (UpperLeft)/shield").gameObject.SetActive(true);
                    }
                    can_use[2] = true;
                }
                break;
            case (int)PrizeTypes.FireRain:
                {
                    if (!_testing)
                    {
                        self.m_camera.transform.Find("Anchor (UpperRight)/fire_rain").gameObject.SetActive(true);
                    }
                    can_use[4] = true;
                }
                break;
            case (int)PrizeTypes.IceWawes:
                {
                    if (!_testing)
                    {
                        self.m_camera.transform.Find("Anchor (UpperRight)/ice_wawe").gameObject.SetActive(true);
                    }
                    can_use[6] = true;
                }
                break;
            case (int)PrizeTypes.LightStorm:
                {
                    if (!_testing)
                    {
                        self.m_camera.transform.Find("Anchor (UpperRight)/lighting").gameObject.SetActive(true);
                    }
                    can_use[7] = true;
                }
                break;
            case (int)PrizeTypes.Berserk:
                {
                    if (!_testing)
                    {
                        self.m_camera.transform.Find("Anchor (UpperRight)/berserk").gameObject.SetActive(true);
                    }
                    can_use[5] = true;
                }
                break;
            default:
                {

                }
                break;
        }
        if (!_testing)
        {
            savePlayerData(true);
        }
    }

    /// <summary>
    /// The empty switch does nothing; armor becomes the index plus one even in testing. Outside
    /// testing a living player is respawned with the new armor prefab through a free replay of
    /// liveUpPlayer, which replaces the static player before the old object is destroyed, and is
    /// set running out of battle. A dead player only keeps the value for the next Awake.
    /// </summary>
    public static void getArmorPrize(int _prize, bool _testing = false)
    {
        switch (_prize)
        {
            case 0:
                {
                }
                break;
            case 1:
                {
                }
                break;
            case 2:
                {
                }
                break;
            case 3:
                {
                }
                break;
            case 4:
                {
                }
                break;
            default:
                {

                }
                break;
        }

        armor = _prize + 1;

        if (!_testing)
        {
            if (!player_dead)
            {
                SpinePerson _old_pl = player;
                SpinePerson _new_pl = self.level_loader.player_pref.armors[armor];

                self.player_pref = _new_pl;
                liveUpPlayer(null, true);
                Destroy(_old_pl.gameObject);
                player.in_battle = false;
                SpinePerson.player_speed = player.anim_speed;
                player.startRun();
            }
            savePlayerData(true);
        }
    }

    /// <summary>
    /// Indices 0..4 show the sword button; any other index hides it, yet sword and can_use[0] are
    /// still set. In testing only the fields change. Otherwise a living player equips the sword and
    /// the bars are laid out again before saving.
    /// </summary>
    public static void getSwordPrize(int _prize, bool _testing = false)
    {
        switch (_prize)
        {
            case 0:
                {
                    if (!_testing)
                    {
                        self.m_camera.transform.Find("Anchor (UpperLeft)/sword").gameObject.SetActive(true);
                    }
                }
                break;
            case 1:
                {
                    if (!_testing)
                    {
                        self.m_camera.transform.Find("Anchor (UpperLeft)/sword").gameObject.SetActive(true);
                    }
                }
                break;
            case 2:
                {
                    if (!_testing)
                    {
                        self.m_camera.transform.Find("Anchor (UpperLeft)/sword").gameObject.SetActive(true);
                    }
                }
                break;
            case 3:
                {
                    if (!_testing)
                    {
                        self.m_camera.transform.Find("Anchor (UpperLeft)/sword").gameObject.SetActive(true);
                    }
                }
                break;
            case 4:
                {
                    if (!_testing)
                    {
                        self.m_camera.transform.Find("Anchor (UpperLeft)/sword").gameObject.SetActive(true);
                    }
                }
                break;
            default:
                {
                    if (!_testing)
                    {
                        self.m_camera.transform.Find("Anchor (UpperLeft)/sword").gameObject.SetActive(false);
                    }
                }
                break;
        }
        sword = _prize;
        can_use[0] = true;
        if (!_testing)
        {
            if (!player_dead)
            {
                player.setWeapon(sword, false);
            }
            self.setLineBars();
            savePlayerData(true);
        }
    }

    /// <summary>
    /// Like getSwordPrize, but the weapon id handed to the player is molot + 5, so Molot1 becomes
    /// weapon 5, as in playerInit. It also opens help window 1 the first time.
    /// </summary>
    public static void getMolotPrize(int _prize, bool _testing = false)
    {
        switch (_prize)
        {
            case 0:
                {
                    if (!_testing)
                    {
                        self.m_camera.transform.Find("Anchor (UpperLeft)/molot").gameObject.SetActive(true);
                    }
                }
                break;
            case 1:
                {
                    if (!_testing)
                    {
                        self.m_camera.transform.Find("Anchor (UpperLeft)/molot").gameObject.SetActive(true);
                    }
                }
                break;
            case 2:
                {
                    if (!_testing)
                    {
                        self.m_camera.transform.Find("Anchor (UpperLeft)/molot").gameObject.SetActive(true);
                    }
                }
                break;
            case 3:
                {
                    if (!_testing)
                    {
                        self.m_camera.transform.Find("Anchor (UpperLeft)/molot").gameObject.SetActive(true);
                    }
                }
                break;
            case 4:
                {
                    if (!_testing)
                    {
                        self.m_camera.transform.Find("Anchor (UpperLeft)/molot").gameObject.SetActive(true);
                    }
                }
                break;
            default:
                {
                    if (!_testing)
                    {
                        self.m_camera.transform.Find("Anchor (UpperLeft)/molot").gameObject.SetActive(false);
                    }
                }
                break;
        }
        molot = _prize;
        can_use[1] = true;
        if (!_testing)
        {
            if (!player_dead)
            {
                player.setWeapon(molot + 5, false);
            }
            self.setLineBars();
            if (!help_st[1])
            {
                self.showHelpWindow(1);
            }
            savePlayerData();
        }
    }

    /// <summary>
    /// Needs the static player to be set. It ties the player's health bar, the combo bars and their
    /// flags to the HUD materials and sprites, picks the active weapon by weap_type, then draws the
    /// combo bars.
    /// </summary>
    public void playerInit()
    {
        SpinePerson.player_speed = player.speedX;
        player.game_group = (int)BotGroups.player;
        player.health_bar = player_hp.transform.Find("bar").renderer.material;
        sw_mat = player_sw.transform.Find("bar").renderer.material;
        mol_mat = player_mol.transform.Find("bar").renderer.material;
        sw_on = player_sw.transform.Find("flag").GetComponent<tk2dSprite>();
        mol_on = player_mol.transform.Find("flag").GetComponent<tk2dSprite>();

        player.sword_id = sword;
        player.molot_id = molot + 5;
        if (weap_type == 0)
        {
            player.weapon_id = player.sword_id;
        }
        else
        {
            player.weapon_id = player.molot_id;
        }
        
        player.initInGame();
        drawPlayerSw();
        drawPlayerMol();
    }

    /// <summary>
    /// Does nothing without a living player. For berserk_time seconds it attaches the effect to the
    /// player, shields without the default effect, restores full health with an animated bar, and
    /// holds berserk_now at berserk_factor until its own timer clears it.
    /// </summary>
    public void startBerserk()
    {
        if (player == null || player.dead)
        {
            return;
        }
        GameObject _berserk_obj = (GameObject)GameObject.Instantiate(berserk_fx.gameObject);
        SpinePerson _berserk_pers = _berserk_obj.GetComponent<SpinePerson>();
        _berserk_pers.transform.parent = player.transform;
        _berserk_pers.transform.localPosition = Vector3.zero;
        _berserk_pers.startRun();
        SpinePersonEffect _eff = SpinePerson.addEffect(player, _berserk_obj, berserk_time);
        _eff.z_free = true;
        _eff.pivot = Vector3.zero;
        player.shieldON(berserk_time, false);
        player.health = player.max_health;
        setLineBarState(player, player.health_bar, player.health / player.max_health);
        berserk_now = berserk_factor;

        float _time = berserk_time;
        AnyFnc_f _wait_f = null;
        _wait_f = delegate(float _delta)
        {
            _time -= _delta;
            if (_time <= 0)
            {
                berserk_now = 0f;
                AnyFnc -= _wait_f;
            }
        };
        AnyFnc += _wait_f;
    }

    /// <summary>
    /// Lasts as long as the instantiated particle system's duration. On each tick of fire_rain_c it
    /// scans battle_objects, and every non-player person not hit yet in this cast takes
    /// fire_rain_dmg. Unless that attack returns true, it also starts periodic damage and a torch
    /// effect for fire_rain_time.
    /// </summary>
    public void startFireRain()
    {
        GameObject _eff_obj = (GameObject)GameObject.Instantiate(fire_rain.gameObject, fire_rain.transform.position, fire_rain.transform.rotation);
        _eff_obj.transform.parent = SpinePerson.ground.transform;
        float _wait = _eff_obj.particleSystem.duration;
        fire_rain_dict = new Dictionary<SpinePerson, int>();
        AnyFnc_f _wait_f = null;
        _wait_f = delegate(float _delta)
        {

            _wait -= _delta;
            if (_wait <= 0)
            {
                AnyFnc -= _wait_f;
                return;
            }
            fire_rain_c -= _delta;
            if (fire_rain_c <= 0)
            {
                for (int _i = 0; _i < battle_objects.Count; _i++)
                {
                    GameObject _bot = battle_objects[_i];
                    if (_bot != null)
                    {
                        SpinePerson _pers = _bot.GetComponent<SpinePerson>();
                        if (_pers != null)
                        {
                            if (_pers.game_group != (int)BotGroups.player && !fire_rain_dict.ContainsKey(_pers))
                            {
                                fire_rain_dict.Add(_pers, 0);
                                // When attackTo returns true, the same index is examined again and
                                // the burn is skipped; if the same person is still there,
                                // fire_rain_dict makes the scan pass over it.
                                if (SpinePerson.attackTo(_pers, 0.1f, fire_rain_dmg))
                                {
                                    _i--;
                                    continue;
                                }
                                _pers.simplePeriodDamage(_pers, fire_rain_dmg1, fire_rain_time, fire_rain_int);
                                GameObject _fire_obj = (GameObject)GameObject.Instantiate(tourch_fx.gameObject);

                                SpinePersonEffect _pers_fx = SpinePerson.addEffect(_pers, _fire_obj);
                                _pers_fx.pivot = Vector3.zero;
                                _pers_fx.pivot.z = -0.5f;
                                _pers_fx.z_free = true;
                                _pers_fx.rotation = tourch_fx.transform.rotation.eulerAngles;

                                // The torch particles loop until _burn_f removes them at the end
                                // time or on death.
                                _fire_obj.particleSystem.loop = true;
                                // End time measured from Time.time; _burn_f compares it with the
                                // value passed to the person's AnyFnc.
                                float _time = Time.time + fire_rain_time;
                                SpinePerson.AnyFnc_f _burn_f = null;
                                _burn_f = delegate(float _time_val)
                                {
                                    if (_time <= _time_val || _pers.dead)
                                    {
                                        _pers.AnyFnc -= _burn_f;
                                        Destroy(_pers_fx.light);
                                        if (_pers.light_prefabs.Contains(_pers_fx))
                                        {
                                            _pers.light_prefabs.Remove(_pers_fx);
                                        }
                                    }
                                };
                                _pers.AnyFnc += _burn_f;
                            }
                        }
                    }
                }
                fire_rain_c = 0.3f;
            }
        };
        AnyFnc += _wait_f;
    }
    /// <summary>
    /// Same tick scheme as fire rain with ice_rain_c. Each non-player person is hit once per cast:
    /// it gets a freeze effect and moves and animates at quarter speed for ice_wv_time.
    /// </summary>
    public void startIceWawes()
    {
        GameObject _eff_obj = (GameObject)GameObject.Instantiate(ice_wawes.gameObject, ice_wawes.transform.position, ice_wawes.transform.rotation);
        _eff_obj.transform.parent = SpinePerson.ground.transform;
        float _wait = _eff_obj.particleSystem.duration;
        ice_rain_dict = new Dictionary<SpinePerson, int>();
        AnyFnc_f _wait_f = null;
        _wait_f = delegate(float _delta)
        {
            _wait -= _delta;
            if (_wait <= 0)
            {
                AnyFnc -= _wait_f;
                return;
            }
            ice_rain_c -= _delta;
            if (ice_rain_c <= 0)
            {
                for (int _i = 0; _i < battle_objects.Count; _i++)
                {
                    GameObject _bot = battle_objects[_i];
                    if (_bot != null)
                    {
                        SpinePerson _pers = _bot.GetComponent<SpinePerson>();
                        if (_pers != null)
                        {
                            if (_pers.game_group != (int)BotGroups.player && !ice_rain_dict.ContainsKey(_pers))
                            {
                                ice_rain_dict.Add(_pers, 0);
                                GameObject _freeze_obj = (GameObject)GameObject.Instantiate(freeze_fx.gameObject);
                                SpinePersonEffect _pers_fx = SpinePerson.addEffect(_pers, _freeze_obj);
                                _pers_fx.pivot = Vector3.zero;
                                _pers_fx.pivot.z = -0.5f;
                                _pers_fx.z_free = true;
                                _pers_fx.rotation = freeze_fx.transform.rotation.eulerAngles;

                                _pers.speed_scale = 0.25f;
                                _pers.spine_anim.timeScale = 0.25f;

                                float _time = Time.time + ice_wv_time;
                                SpinePerson.AnyFnc_f _slow_f = null;
                                _slow_f = delegate(float _time_val)
                                {
                                    // Anything that raises speed_scale during the freeze is pushed
                                    // back to 0.25 on every call.
                                    if (_pers.speed_scale > 0.25f)
                                    {
                                        _pers.speed_scale = 0.25f;
                                        _pers.spine_anim.timeScale = 0.25f;
                                    }
                                    // At the end or on death, animation speed goes back to the
                                    // person's anim_speed and movement to 1, and the effect is
                                    // removed.
                                    if (_time <= _time_val || _pers.dead)
                                    {
                                        _pers.AnyFnc -= _slow_f;
                                        _pers.spine_anim.timeScale = _pers.anim_speed;
                                        _pers.speed_scale = 1f;
                                        Destroy(_pers_fx.light);
                                        if (_pers.light_prefabs.Contains(_pers_fx))
                                        {
                                            _pers.light_prefabs.Remove(_pers_fx);
                                        }
                                    }
                                };
                                _pers.AnyFnc += _slow_f;

                            }
                        }
                    }
                }
                ice_rain_c = 0.3f;
            }
        };
        AnyFnc += _wait_f;
    }
    /// <summary>
    /// Queues one lightning strike per non-player person, spaced by storm_int, and plays thunder on
    /// every second strike. With storm_int 0.15 and 5 targets the strikes land at 0, 0.15, 0.3,
    /// 0.45 and 0.6 s, thunder plays at 0, 0.3 and 0.6 s, and the screen shakes for 1.25 s at power
    /// 0.5.
    /// </summary>
    public void startStorm()
    {
        float _strike_num = 0f;
        // The thunder clip comes from the lighting button's AttackButton on the camera; without
        // that object this call fails.
        AudioClip _thunder_snd = GameObject.Find("tk2dCamera/Anchor (UpperRight)/lighting").GetComponent<AttackButton>().act_sound;
        for (int _i = 0; _i < battle_objects.Count; _i++)
        {
            GameObject _bot = battle_objects[_i];
            if (_bot != null)
            {
                SpinePerson _pers = _bot.GetComponent<SpinePerson>();
                if (_pers != null)
                {
                    if (_pers.game_group != (int)BotGroups.player)
                    {
                        float _wait = storm_int * _strike_num;
                        attackStorm(_wait, _pers);
                        // True for even counts 0, 2, 4 and so on; the strike delay _wait is passed
                        // as the sound call's last argument.
                        if ((int)(_strike_num / 2) * 2 == _strike_num)
                        {
                            SoundTrack.PlaySound(_thunder_snd, snd_fx_vol, UnityEngine.Random.Range(0.9f, 1.1f), 0f, _wait);
                        }
                        _strike_num++;
                    }
                }
            }
        }
        startScreenShake(storm_int * _strike_num + .5f, .5f);
    }

    /// <summary>
    /// After _time seconds a lightning effect appears at the target's x, is destroyed 0.5 s later,
    /// and deals storm_dmg if the target is still alive.
    /// </summary>
    private void attackStorm(float _time, SpinePerson _pers)
    {

        AnyFnc_f _wait_f = null;
        _wait_f = delegate(float _delta)
        {
            _time -= _delta;
            if (_time <= 0)
            {
                if (_pers != null)
                {
                    Vector3 _light_pos = lightning.transform.position;
                    _light_pos.x = _pers.now_x;
                    GameObject _eff_obj = (GameObject)GameObject.Instantiate(lightning.gameObject, _light_pos, lightning.transform.rotation);
                    Destroy(_eff_obj, 0.5f);
                    if (!_pers.dead)
                    {
                        SpinePerson.attackTo(_pers, 0.1f, storm_dmg);
                    }
                }
                AnyFnc -= _wait_f;
            }

        };
        AnyFnc += _wait_f;
    }
    /// <summary>
    /// A stronger request ends the running shake and starts over; an equal or weaker one is ignored
    /// while shaking. It compares against shake_factor, the current decayed amplitude, so a late
    /// weak request can still replace a shake that has faded.
    /// </summary>
    public void startScreenShake(float _duration, float _power)
    {
        if (is_shake)
        {
            if (_power > shake_factor)
            {
                endScreenShake();
            }
            else
            {
                return;
            }
        }
        shake_time = 0f;
        shake_len = _duration;
        shake_pow = _power;
        shake_factor = 0f;
        AnyFnc += screenShake;
        is_shake = true;
    }

    /// <summary>
    /// Amplitude falls along a quarter cosine from shake_pow to 0 over shake_len; halfway it is
    /// about 0.71 of shake_pow. Each frame the camera moves to cam_pos plus a random offset between
    /// 0 and the amplitude on x and y.
    /// </summary>
    void screenShake(float _delta)
    {
        shake_time += _delta;
        shake_state = shake_time / shake_len;
        shake_factor = shake_pow * Mathf.Cos(shake_state * Mathf.PI / 2);
        if (shake_state >= 1)
        {
            endScreenShake();
            return;
        }
        m_camera.transform.position = cam_pos + new Vector3(UnityEngine.Random.value * shake_factor, UnityEngine.Random.value * shake_factor, 0f);
    }

    /// <summary>
    /// Only unregisters screenShake; the camera keeps the last offset set by screenShake.
    /// </summary>
    public void endScreenShake()
    {
        if (!is_shake)
        {
            return;
        }
        AnyFnc -= screenShake;
        is_shake = false;
    }
    /// <summary>
    /// Fill is mol_combo_st / mol_combo_max; a full bar turns the flag green-yellow and anything
    /// less turns it red.
    /// </summary>
    public void drawPlayerMol()
    {
        float _per = player.mol_combo_st / player.mol_combo_max;
        setLineBarState(player, mol_mat, _per);
        if (_per >= 1.0f)
        {
            mol_on.color = new Color32(186, 255, 0, 255);
        }
        else
        {
            mol_on.color = Color.red;
        }
    }
    /// <summary>
    /// Same as drawPlayerMol for the sword combo.
    /// </summary>
    public void drawPlayerSw()
    {
        float _per = player.sw_combo_st / player.sw_combo_max;
        setLineBarState(player, sw_mat, _per);
        if (_per >= 1.0f)
        {
            sw_on.color = new Color32(186, 255, 0, 255);
        }
        else
        {
            sw_on.color = Color.red;
        }
    }

    public delegate void AnyFnc_f(float _delta);

    /// <summary>
    /// One running bar animation per material; a new request for the same material replaces the old
    /// delegate in AnyFnc.
    /// </summary>
    Dictionary<Material, AnyFnc_f> health_fncs = new Dictionary<Material, AnyFnc_f>();
    /// <summary>
    /// The bar shader's _Cutoff is 1 minus the fill. Each frame moves by _smooth_speed, which
    /// starts at 1/_speed_pow of the distance and shrinks by 0.9 per frame until it reaches 0.005
    /// in size; at the target it snaps and unregisters. Example: cutoff 0 and fill 0.3 give target
    /// 0.7 with steps of 0.1, 0.09, 0.081 and so on. It counts frames, not time.
    /// </summary>
    public void setLineBarState(SpinePerson _pers, Material _mat, float _state, float _speed_pow = 7)
    {
        _state = 1 - _state;
        float _last_state = _mat.GetFloat("_Cutoff");
        float _speed = (_state - _last_state) / _speed_pow;
        float _smooth_speed = _speed;
        AnyFnc_f _wait_f = null;
        _wait_f = delegate(float _time_val)
        {
            _last_state += _smooth_speed;
            if (_speed < 0)
            {
                if (_last_state <= _state)
                {
                    _last_state = _state;
                    health_fncs.Remove(_mat);
                    AnyFnc -= _wait_f;
                }
                if (_smooth_speed < -0.005f)
                {
                    _smooth_speed *= 0.9f;
                }
            }
            else
            {
                if (_last_state >= _state)
                {
                    _last_state = _state;
                    health_fncs.Remove(_mat);
                    AnyFnc -= _wait_f;
                }
                if (_smooth_speed > 0.005f)
                {
                    _smooth_speed *= 0.9f;
                }
            }
            if (_mat != null)
            {
                _mat.SetFloat("_Cutoff", _last_state);
            }
        };
        if (health_fncs.ContainsKey(_mat))
        {
            AnyFnc -= health_fncs[_mat];
            health_fncs[_mat] = _wait_f;
        }
        else
        {
            health_fncs.Add(_mat, _wait_f);
        }
        AnyFnc += _wait_f;
    }

    /// <summary>
    /// Clears the statics so nothing from this level stays reachable after the scene unloads.
    /// </summary>
    void OnDestroy()
    {
        resetVars();
    }

    /// <summary>
    /// Runs the AnyFnc handlers, refills the spell cooldowns, then advances the level. A new stage
    /// is only timed while the player is alive, out of battle and running, but spawning within the
    /// active stage only needs a living player.
    /// </summary>
    void LateUpdate()
    {
        if (AnyFnc != null)
        {
            AnyFnc.Invoke(UnityEngine.Time.deltaTime);
        }
        storm_cd += Time.deltaTime;
        if (storm_cd > storm_speed)
        {
            storm_cd = storm_speed;
        }
        fire_rain_cd += Time.deltaTime;
        if (fire_rain_cd > fire_rain_speed)
        {
            fire_rain_cd = fire_rain_speed;
        }
        ice_wv_cd += Time.deltaTime;
        if (ice_wv_cd > ice_wv_speed)
        {
            ice_wv_cd = ice_wv_speed;
        }
        berserk_cd += Time.deltaTime;
        if (berserk_cd > berserk_speed)
        {
            berserk_cd = berserk_speed;
        }

        if (!level_complete)
        {
            //is in game
            if (!player_dead && !player.in_battle && player.anim_state == "run")
            {
                if (state_now == null)
                {
                    // First pass loads the next stage's time_wait and later frames count it down;
                    // at zero that stage becomes state_now and level_state moves on.
                    if (state_wait < 0)
                    {
                        if (level_state < stages.Count)
                        {
                            state_wait = stages[level_state].time_wait;
                        }
                    }
                    else
                    {
                        state_wait -= Time.deltaTime;
                        if (state_wait <= 0)
                        {
                            state_wait = -1;
                            bot_state = 0;
                            state_now = stages[level_state];
                            level_state++;
                        }
                    }
                }
            }
        }
        else
        {
            // After the last stage, the dance starts only once showLevelDone has set level_done.
            if (level_done)
            {
                if (!player_dead && player.anim_state != "dance")
                {
                    player.startDance();
                    SpinePerson.player_speed = 0f;
                }
            }
        }

        if (state_now != null && !player_dead)
        {
            // Each person of the stage waits its own time_wait before spawning, one at a time.
            if (bot_wait < 0)
            {
                if (bot_state < state_now.persons.Count)
                {
                    bot_wait = state_now.persons[bot_state].time_wait;
                }
            }
            else
            {
                bot_wait -= Time.deltaTime;
                if (bot_wait <= 0)
                {
                    bot_wait = -1f;
                    string _prefab_name = state_now.persons[bot_state].asset_name;
                    GameObject _prefab = Resources.Load<PersRes>("Persons/" + _prefab_name).prefab.gameObject;
                    SpinePerson _pers = spawnBot(_prefab);
                    // For a prize box, the person's moneys value is used as the prize id; any
                    // other bot opens help window 0 the first time.
                    if (_pers.logic_type == (int)BotLogic.BotType.Prize)
                    {
                        initPrizeBox(_pers, state_now.persons[bot_state].moneys, false);
                    }
                    else
                    {
                        if (!help_st[0])
                        {
                            showHelpWindow(0);
                        }
                    }
                    _pers.name = _prefab_name;
                    bot_state++;
                    // Once the stage's last person has spawned the stage ends, and if it was the
                    // last stage the level is complete.
                    if (bot_state == state_now.persons.Count)
                    {
                        state_now = null;
                        if (level_state == stages.Count)
                        {
                            level_complete = true;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Ignored when the player is already dead. Otherwise level_done is saved, the player object is
    /// flagged dead, and the win window is widened by screen_ratio and animated.
    /// </summary>
    public static void showLevelDone()
    {
        if (player.dead)
        {
            return;
        }
        else
        {
            level_done = true;
            savePlayerData();
            player.dead = true;

            GameObject _win_pr = Resources.Load("win_win") as GameObject;
            GameObject _win = GameObject.Instantiate(_win_pr, _win_pr.transform.position, _win_pr.transform.rotation) as GameObject;
            BoxCollider2D _win_collider = _win.collider2D as BoxCollider2D;
            Vector2 _win_box_size = _win_collider.size;
            _win_box_size.x *= screen_ratio;
            _win_collider.size = _win_box_size;
            SpinePerson _win_anim = _win.transform.Find("animation").GetComponent<SpinePerson>();
            _win_anim.startRun();
            _win_anim.end_group_f = delegate(object _any_o)
            {
                _win_anim.end_group_f = null;
                return true;
            };
        }
    }

    /// <summary>
    /// Uses a ratio from tk2dCamera.Instance instead of the static screen_ratio, which only a
    /// level's Awake sets. Each of twit and fb that is done is shown with its collider off; the
    /// prize shows only when both are done. The game is then paused under the key showBuyWindow.
    /// </summary>
    public static void showBuyWindow()
    {
        GameObject _win_pr = Resources.Load("win_buy") as GameObject;
        GameObject _win = GameObject.Instantiate(_win_pr, _win_pr.transform.position, _win_pr.transform.rotation) as GameObject;
        Camera _camera = tk2dCamera.Instance.camera;

        float _screen_ratio = (_camera.pixelWidth / _camera.pixelHeight) / 1.3333333333f;

        GameObject _bl_screen = _win.transform.Find("block_screen").gameObject;
        BoxCollider2D _win_collider = _win.collider2D as BoxCollider2D;
        Vector2 _win_box_size = _win_collider.size;
        _win_box_size.x *= _screen_ratio;
        _win_collider.size = _win_box_size;

        Vector3 _bl_scale = _bl_screen.transform.localScale;
        _bl_scale.x *= _screen_ratio;
        _bl_screen.transform.localScale = _bl_scale;

        int _twit_fb_done = 0;
        if (twit_done)
        {
            _twit_fb_done++;
            GameObject _twit_w = _win.transform.Find("twit").gameObject;
            _twit_w.renderer.enabled = true;
            _twit_w.collider2D.enabled = false;
        }
        if (fb_done)
        {
            _twit_fb_done++;
            GameObject _fb_w = _win.transform.Find("fb").gameObject;
            _fb_w.renderer.enabled = true;
            _fb_w.collider2D.enabled = false;
        }

        if (_twit_fb_done > 1)
        {
            GameObject _prize_w = _win.transform.Find("prize").gameObject;
            _prize_w.renderer.enabled = true;
        }

        TimePause.setPause(true, "showBuyWindow");
    }

    /// <summary>
    /// Opens the loss window widened by screen_ratio and plays its animation once.
    /// </summary>
    public static void showLossWindow()
    {
        GameObject _win_pr = Resources.Load("LossWin") as GameObject;
        GameObject _win = GameObject.Instantiate(_win_pr, _win_pr.transform.position, _win_pr.transform.rotation) as GameObject;
        BoxCollider2D _win_collider = _win.collider2D as BoxCollider2D;
        Vector2 _win_box_size = _win_collider.size;
        _win_box_size.x *= screen_ratio;
        _win_collider.size = _win_box_size;
        SpinePerson _win_anim = _win.transform.Find("animation").GetComponent<SpinePerson>();
        _win_anim.startRun();
        _win_anim.end_group_f = delegate(object _any_o)
        {
            _win_anim.end_group_f = null;
            return true;
        };
    }

    /// <summary>
    /// Opens help_&lt;id&gt;, marks it seen, saves and pauses under the same key as the buy window.
    /// A 10 second countdown in unscaled time keeps running during the pause; the label shows 9, 8
    /// and so on as the whole seconds change. At zero, or when the label is gone, the pause lifts
    /// and the window closes.
    /// </summary>
    public void showHelpWindow(int _help_id)
	{
        GameObject _win_pr = Resources.Load("help_" + _help_id) as GameObject;
        GameObject _win = GameObject.Instantiate(_win_pr, _win_pr.transform.position, _win_pr.transform.rotation) as GameObject;
        BoxCollider2D _win_collider = _win.collider2D as BoxCollider2D;
        Vector2 _win_box_size = _win_collider.size;
        _win_box_size.x *= screen_ratio;
        _win_collider.size = _win_box_size;
        int _count = 10;
        float _time_count = 10f;
        TextAreaMesh _tf = _win.transform.Find("time_count").GetComponent<TextAreaMesh>();
        AnyFnc_f _wait_f = null;
        _wait_f = delegate(float _delta1)
        {
            _time_count -= Time.unscaledDeltaTime;
            if (_time_count <= 0 || _tf == null)
            {
                TimePause.setPause(false, "showBuyWindow");
                GameObject.Destroy(_win.gameObject);
                AnyFnc -= _wait_f;
            }
            else
            {
                if (_count != (int)_time_count)
                {
                    _count = (int)_time_count;
                    _tf.text = _count + string.Empty;
                    _tf.updateTextOnly();
                }
            }

        };
        AnyFnc += _wait_f;
        help_st[_help_id] = true;
        savePlayerData(true);
        TimePause.setPause(true, "showBuyWindow");
	}

    /// <summary>
    /// Every living bot plays its victory pose and loses its end callback; the scrolling speed
    /// drops to zero.
    /// </summary>
    public static void playerDie()
    {
        for (int _i = 0, _end = battle_objects.Count; _i < _end; ++_i)
        {
            GameObject _bot = battle_objects[_i];
            SpinePerson _pers = _bot.GetComponent<SpinePerson>();
            if (_pers != null)
            {
                if (!_pers.dead)
                {
                    _pers.startVictory();
                    _pers.end_group_f = null;
                }
            }
        }
        SpinePerson.player_speed = 0;

        player_dead = true;
    }

    /// <summary>
    /// Creates a bot in the bot group with its fight cooldown full. Only non-prize bots play their
    /// entry sound, with a random factor between 0.9 and 1.1, and pull the player into battle, so
    /// the static player must exist.
    /// </summary>
    public static SpinePerson spawnBot(GameObject _spawn_prefab, SpinePerson _summoner = null)
    {
        GameObject _bot = (GameObject)Instantiate(_spawn_prefab);
        SpinePerson _pers = _bot.GetComponent<SpinePerson>();
        _pers.game_group = (int)BotGroups.bot;
        _pers.summoner = _summoner;
        _pers.fight_cd = _pers.fight_speed;
        _pers.initInGame();
        if (_pers.logic_type != (int)BotLogic.BotType.Prize)
        {
            if (_pers.init_sound != null)
            {
                SoundTrack.PlaySound(_pers.init_sound, snd_fx_vol, UnityEngine.Random.Range(0.9f, 1.1f), 0f, 0f);
            }
            player.beginBattle();
        }
        return _pers;
    }
}
