using System.Collections.Generic;
using Syletix.Controllers;
using UnityEngine;
using Xunit;

// Main menu, options, play from the menu, intro and outro, level music.
public class MenuTests
{
	// Boots with this progress saved, as a returning player would.
	static string boot(int _level, bool _done, double _gems)
	{
		string _dir = Play.Boot();
		GameLevel.level = _level;
		GameLevel.level_done = _done;
		GameLevel.diamonds = _gems;
		GameLevel.help_st = new bool[] { true, true, true };
		GameLevel.savePlayerData();
		Play.Boot(_dir);
		LevelMusic.effect_music = null;
		return _dir;
	}

	static LevelMusic music()
	{
		return Object.FindObjectOfType<LevelMusic>();
	}

	// Starts the level music and game_level as the menu does at a later level.
	static LevelMusic toLevel()
	{
		LevelMusic _music = music();
		_music.toLevel();
		BgCycler.startLevel();
		Play.Do("frames 1");
		return _music;
	}

	// Each change of the level clip, as "clip@offset", over the given seconds.
	static List<string> switches(LevelMusic _music, float _seconds)
	{
		List<string> _list = new List<string>();
		AudioClip _last = _music.now_clip;
		for(int _i = 0; _i < _seconds * 60; _i++)
		{
			Play.Do("frames 1");
			if(_music.now_clip != _last)
			{
				_last = _music.now_clip;
				_list.Add(_last.name + "@" + _music.now_music.time_position.ToString("0"));
			}
		}
		return _list;
	}

	static string anim()
	{
		return Play.Find("PlayerPers/animation").GetComponent<SpinePerson>().spine_anim.state.CurrentAnimation(0).Name;
	}

	[Fact]
	public void MainMenuShowsProgressGemsTimerIdleAndMusic()
	{
		boot(0, false, 20);
		string _show = Play.Do("show");
		Assert.DoesNotContain("level_tf \"", _show);
		Assert.Contains("dmnds_tf \"20\"", _show);
		Assert.DoesNotContain("timer_tf \"", _show);

		boot(4, true, 3.25);
		GameLevel.music_vol.Value = 0.4f;
		_show = Play.Do("frames 1") + Play.Do("show");
		Assert.Contains("level_tf \"level 6\"", _show);
		Assert.Contains("dmnds_tf \"3\"", _show);
		Assert.Matches("timer_tf \"11:[01][0-9]\"", _show);
		Assert.Matches("menu \\(loop\\) [0-9.]+/24.0s vol 0.40", _show);
		// A new st_N idle at each end (the longest lasts 2.3 s).
		HashSet<string> _idles = new HashSet<string>();
		for(int _i = 0; _i < 40; _i++)
		{
			Assert.Matches("^st_[1-9]$", anim());
			_idles.Add(anim());
			Play.Do("seconds 0.5");
		}
		Assert.True(_idles.Count > 2);
	}

	// A touch listener that leaves the list while it handles the touch.
	class LeavingListener : MonoBehaviour
	{
		public int events;

		void xOnTouchAnyEvent(TouchData _touch_data)
		{
			events++;
			TouchController.current.remove2DListener(gameObject, _touch_data.touchId);
		}
	}

	[Fact]
	public void OptionsSlidersSetVolumesAndSave()
	{
		string _dir = boot(0, false, 20);
		// Two listeners on the finger, the first leaving at once: both still hear the tap.
		LeavingListener _first = new GameObject("first").AddComponent<LeavingListener>();
		LeavingListener _second = new GameObject("second").AddComponent<LeavingListener>();
		TouchController.current.add2DListener(_first.gameObject, 0);
		TouchController.current.add2DListener(_second.gameObject, 0);
		string _show = Play.Do("tap show_opt") + Play.Do("show");
		Assert.Equal(1, _first.events);
		Assert.Equal(1, _second.events);
		Assert.Contains("pauses: optWindow", _show);
		Assert.Contains("windows: OptWindow(Clone)", _show);
		Assert.Contains("timeScale 0", _show);
		Play.Do("drag fx_scroll/btn -0.5");
		Play.Do("drag mus_scroll/btn -9");
		Assert.Equal(-1f, Play.Find("OptWindow(Clone)/mus_scroll/btn").transform.localPosition.x, 3);
		Assert.Equal(0f, GameLevel.music_vol.Value, 3);
		Play.Do("drag mus_scroll/btn -0.6");
		_show = Play.Do("show");
		Assert.Contains("volumes fx 0.25 music 0.20", _show);
		Assert.Contains("menu (loop)", _show);
		Assert.Contains("vol 0.20", _show);
		_show = Play.Do("tap close_opt") + Play.Do("show");
		Assert.Contains("pauses: none", _show);
		Assert.Contains("windows: none", _show);
		Assert.Contains("timeScale 1", _show);

		GameLevel.snd_fx_vol.Value = 1f;
		GameLevel.music_vol.Value = 1f;
		Play.Boot(_dir);
		Assert.Contains("volumes fx 0.25 music 0.20", Play.Do("show"));
	}

	[Fact]
	public void OptionsToggleAndStayShutUnderTheBuyWindow()
	{
		boot(0, false, 20);
		Play.Do("tap show_opt");
		Assert.NotNull(MenuCamera.optWindow);
		string _show = Play.Do("tap show_opt") + Play.Do("show");
		Assert.Null(MenuCamera.optWindow);
		Assert.Contains("pauses: none", _show);
		Assert.Contains("timeScale 1", _show);

		GameLevel.showBuyWindow();
		_show = Play.Do("tap show_opt") + Play.Do("show");
		Assert.Null(MenuCamera.optWindow);
		Assert.Contains("pauses: showBuyWindow", _show);
		Assert.Contains("windows: win_buy(Clone)", _show);
	}

	[Fact]
	public void PlayAtLevelZeroGreetsRunsAndLoadsTheIntro()
	{
		boot(0, false, 20);
		Play.Do("tap MenuPlay");
		Assert.NotNull(Play.Find("tk2dCamera/greeting"));
		Play.Do("seconds 1.5");
		Assert.Equal("run", anim());
		Play.Do("seconds 3");
		Assert.True(Play.Find("PlayerPers/animation").transform.position.x > 5f);
		Assert.Matches("menu \\(loop\\) [0-9.]+/24.0s vol 0.[0-8]", Play.Do("show"));
		Assert.Contains("scene changed: main_menu -> intro", Play.Do("seconds 4"));
	}

	[Fact]
	public void PlayBranchesOnLevelAndGems()
	{
		// A later level: the level music comes in and game_level loads, with no intro.
		boot(3, false, 20);
		Play.Do("tap MenuPlay");
		string _out = Play.Do("seconds 8");
		Assert.Contains("scene changed: main_menu -> game_level", _out);
		Assert.Contains("calm0 (loop)", Play.Do("show"));

		// A finished level with a gem plays on; with less than one the buy window opens instead.
		boot(3, true, 1);
		Play.Do("tap MenuPlay");
		Assert.NotNull(Play.Find("tk2dCamera/greeting"));
		Assert.Contains("scene changed: main_menu -> game_level", Play.Do("seconds 8"));
		Assert.Equal(new object[] { 4, 0d, false }, new object[] { GameLevel.level, System.Math.Round(GameLevel.diamonds, 2), GameLevel.level_done });
		// Past level 69 the finished game goes on to the outro.
		boot(70, true, 1);
		Play.Do("tap MenuPlay");
		Assert.Contains("scene changed: main_menu -> outro", Play.Do("seconds 5"));
		boot(3, true, 0.5);
		string _show = Play.Do("tap MenuPlay") + Play.Do("seconds 3") + Play.Do("show");
		Assert.Null(Play.Find("tk2dCamera/greeting"));
		Assert.Contains("windows: win_buy(Clone)", _show);
		Assert.Contains("scene main_menu", _show);
	}

	[Fact]
	public void IntroLeadsToTheLevelAndOutroResetsToTheMenu()
	{
		boot(0, false, 20);
		BgCycler.showIntro();
		Play.Do("frames 1");
		string _show = Play.Do("seconds 1") + Play.Do("show");
		Assert.Contains("theme (loop)", _show);
		// The 4:3 back is widened to the 16:9 screen, its height kept.
		Vector3 _back = Play.Find("Camera/back").transform.localScale;
		Assert.Equal(1.333f, _back.x, 3);
		Assert.Equal(1f, _back.y);
		Play.Do("seconds 1.5");
		Assert.NotNull(Play.Find("scene2"));
		_show = Play.Do("seconds 2") + Play.Do("frames 1") + Play.Do("show");
		Assert.Contains("scene changed: intro -> game_level", _show);
		Assert.Contains("calm0 (loop)", _show);

		boot(70, false, 20);
		toLevel();
		Play.Do("seconds 5");
		GameLevel.showLevelDone();
		// The level clip passes its end during the fade-out: the outro still loads.
		LevelMusic _music = music();
		_music.now_music.setTimePosition(_music.now_clip.length - 0.5f);
		Assert.Contains("scene changed: game_level -> outro", Play.Do("tap play_next") + Play.Do("seconds 3"));
		_show = Play.Do("seconds 1") + Play.Do("show");
		Assert.Contains("outro_theme (loop)", _show);
		Assert.Contains("scene changed: outro -> main_menu", Play.Do("seconds 4"));
		_show = Play.Do("seconds 2") + Play.Do("show");
		Assert.Contains("level 0 (done False)", _show);
		Assert.Contains("menu (loop)", _show);
		Assert.DoesNotContain("level_tf \"", _show);
	}

	[Fact]
	public void LevelMusicAlternatesCalmClipsAndDucks()
	{
		boot(1, false, 20);
		GameLevel.music_vol.Value = 0.5f;
		LevelMusic _music = toLevel();
		_music.enemy_count2 = 1000;
		Play.Do("seconds 3");
		Assert.Equal("calm0", _music.now_clip.name);
		Assert.Equal(new List<string> { "calm1@12", "calm0@0" }, switches(_music, 14));
		AudioSource _source = _music.now_music.GetComponent<AudioSource>();
		Assert.Contains("calm0 (loop)", Play.Do("show"));
		Assert.Equal(0.5f, _source.volume, 2);

		LevelMusic.effect_music = _music.now_music;
		Play.Do("seconds 1");
		Assert.InRange(_source.volume, 0.12f, 0.16f);
		LevelMusic.effect_music = null;
		Play.Do("seconds 1");
		Assert.Equal(0.5f, _source.volume, 2);
	}

	[Fact]
	public void LevelMusicChoosesBattleClipsStingsAndFallsBackAfter13Seconds()
	{
		boot(1, false, 20);
		LevelMusic _music = toLevel();
		// More battle objects than enemy_count2 means battle.
		_music.enemy_count2 = -1;
		// The first switch is the 13-second fallback (the timer starts at 1): at the current offset.
		Assert.Equal(new List<string> { "battle2@12" }, switches(_music, 13));
		// The end of battle2's pass switches to battle3 from its start, with end_battle over it.
		Assert.Equal(new List<string> { "battle3@0" }, switches(_music, 5));
		Assert.Contains("end_battle", Play.Do("show"));
	}
}
