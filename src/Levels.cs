/*
 * Turns an encoded level asset into stage and opponent lists. Awake loads the TextAsset named by
 * levels_name[GameLevel.level], hands its bytes to parseLevel, keeps the stages and loads the
 * prefab named by the level_skin entry. parseLevel decodes the bytes with StorageDataLoader and
 * level_key. It then reads stages and their opponents from numbered keys until a required key is
 * missing, and returns them with a few level-wide settings in a dictionary. The remaining fields
 * hold prefabs, sounds and tuning values for special attacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LevelStageData
{
	public string name = string.Empty;
	public List<GamePersData> persons;

	public int end_event;
	public int activate_event;
	public float time_wait;

	/// <summary>
	/// A new stage waits 5 and holds one opponent with time_wait 0; parseLevel empties that list
	/// before filling it from the data.
	/// </summary>
	public LevelStageData()
		: base()
	{
		this.end_event = 0;
		this.activate_event = 0;
		this.time_wait = 5.0f;
		GamePersData default_pers = new GamePersData();
		default_pers.time_wait = 0.0f;
		this.persons = new List<GamePersData>();
		this.persons.Add(default_pers);
	}
}

[Serializable]
public class GamePersData
{
	public string asset_name = string.Empty;

	public int asset_id;

	public int wait_event;
	public int end_event;
	public int available_event;

	public float time_wait;
	public int moneys;

	public int resp_wait;
	public int destroy_wait;

	/// <summary>
	/// Opponent defaults are wait_event 5, with the other events, money and time_wait at 0;
	/// resp_wait and destroy_wait also stay 0.
	/// </summary>
	public GamePersData()
		: base()
	{
		this.end_event = 0;
		this.available_event = 0;
		this.moneys = 0;
		this.wait_event = 5;
		this.time_wait = 0.0f;
		this.asset_name = string.Empty;
	}
}

public class Levels : MonoBehaviour
{
	public List<string> levels_name = new List<string>();

	// Специальные ресурсы
	public SpinePerson player_pref;
	public FireRain fire_rain;
	public GameObject tourch_fx;
	public tk2dSpriteAnimator lightning;
	public GameObject ice_wawes;
	public GameObject freeze_fx;
	public SpinePerson berserk_fx;
	
	public float fire_rain_dmg = 10.0f;
	public float fire_rain_time = 10.0f;
	public float fire_rain_int = 1.0f;
	
	public float fire_rain_dmg1 = 1.0f;
	public float fire_rain_speed = 5.0f;
	
	public float storm_dmg = 10.0f;
    public float storm_speed = 5.0f;

	public float ice_wv_time = 10.0f;
	public float ice_wv_speed = 5.0f;
	
	public float berserk_speed = 5.0f;
	public float berserk_time = 5.0f;
    public float berserk_factor = 5.0f;

	public GameObject now_lev_skin;

	public List<LevelStageData> now_lev_stages;

	// Награды и звуки
	public AudioClip prize_audio;
	public AudioClip loss_audio;
	public AudioClip win_audio;
	
	// Level decryption key (24 bytes), set before use
	private static byte[] level_key = new byte[24];


	void Awake()
	{
		// GameLevel.level must index levels_name, and the named resource must be a TextAsset. The
		// casts below rely on parseLevel always adding the stages and level_skin keys.
		Dictionary<string, object> level_data = parseLevel(((TextAsset)Resources.Load(levels_name[GameLevel.level])).bytes);
		now_lev_stages = (List<LevelStageData>)level_data["stages"];
		now_lev_skin = (GameObject)Resources.Load((string)level_data["level_skin"]);
	}
	
	public static Dictionary<string, object> parseLevel(byte[] _bytes)
	{
		Syletix.LocalData.StorageDataLite config_data =
			(Syletix.LocalData.StorageDataLite)Syletix.LocalData.StorageDataLoader.LoadFromBytes(true, _bytes, true, level_key);
		
		config_data.initAfterDeserialize();
		
		List<LevelStageData> stages_array_tmp = new List<LevelStageData>();
		
		List<int> prizes_array_tmp = new List<int>();
		
		int[] prizes_test = new int[]{};
		
		while(true)
		{
			int i = stages_array_tmp.Count;
			// Keys follow the pattern st<i>_varN for a stage and st<i>_ps<j>_varN for its
			// opponents. For example, st1_ps0_var2 is the wait of stage 1's first opponent.
			string pref = "st" + i + "_";
			LevelStageData stage_data = new LevelStageData();
            
			// Время задержки
			config_data.getValue_IOS(out stage_data.time_wait, pref + "var3", float.NaN);
			// NaN as the default marks a missing key. If st0_var3 and st1_var3 exist but st2_var3
			// does not, two stages are read; a stored NaN ends the list too.
			if(float.IsNaN(stage_data.time_wait)) break;
			
			// Активация события этапа
			config_data.getValue_IOS(out stage_data.activate_event, pref + "var1", stage_data.activate_event);
			
			// Завершающее событие этапа
			config_data.getValue_IOS(out stage_data.end_event, pref + "var2", stage_data.end_event);
			
			List<GamePersData> persons_data = stage_data.persons;
			
			// Чистим массив данных для эта,а на случай перезагрузки уровня
			persons_data.Clear();
			
			while(true)
			{
				int j = persons_data.Count;
				string pers_pref = pref + "ps" + j + "_";
				GamePersData pers_data = new GamePersData();
				
				config_data.getValue_IOS(out pers_data.time_wait, pers_pref + "var2", float.NaN);
				// The same stop rule applies to opponents, where var2 is required. A missing var1,
				// var3, var5, var6, var8, var9 or var10 keeps the constructor default.
				if(float.IsNaN(pers_data.time_wait)) break;
				
				// Событие до появления оппонента
				config_data.getValue_IOS(out pers_data.wait_event, pers_pref + "var1", pers_data.wait_event);
				
				// Время до возрождения оппонента
				config_data.getValue_IOS(out pers_data.resp_wait, pers_pref + "var3", pers_data.resp_wait);
				
				// Награда за оппонента
				config_data.getValue_IOS(out pers_data.moneys, pers_pref + "var5", pers_data.moneys);
				
				// Завершающее событие для оппонента
				config_data.getValue_IOS(out pers_data.end_event, pers_pref + "var6", pers_data.end_event);
				
				// Время до удаления оппонента
				config_data.getValue_IOS(out pers_data.destroy_wait, pers_pref + "var8", pers_data.destroy_wait);
				
				// Событие разрешения спавна оппонента
				config_data.getValue_IOS(out pers_data.available_event, pers_pref + "var9", pers_data.available_event);
				
				// Имя настройки оппонента
				config_data.getValue_IOS(out pers_data.asset_name, pers_pref + "var10", pers_data.asset_name);				
				
				persons_data.Add(pers_data);
			}
			
			stages_array_tmp.Add(stage_data);
		}
		
		config_data.getValue_IOS(out prizes_test, "prizes_test", new int[] {});
		
		int fight_mus = 1;
		config_data.getValue_IOS(out fight_mus, "fight_mus", 1);
		
		bool edit_open = false;
		
		// задний фон
		string skin;
		config_data.getValue_IOS(out skin, "level_skin", string.Empty);
		
		// Awake reads only stages and level_skin; level_skin is an empty string when the key is
		// absent.
		Dictionary<string, object> result = new Dictionary<string, object>();
		result.Add("stages", stages_array_tmp);
		result.Add("level_skin", skin);
		result.Add("edit_open", edit_open);
		result.Add("prizes_arr", prizes_array_tmp.ToArray());
		result.Add("prizes_test", prizes_test);
		result.Add("fight_mus", fight_mus);
		
		return result;
	}
}
