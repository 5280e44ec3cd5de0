/*
 * Plays the game end to end through the console host and checks progress, gems, shop, sharing and
 * saving against both the live statics and the save file. Each test boots a fresh save folder,
 * sets the progress statics it needs, then issues taps and time steps through Play.Do. Private
 * statics such as the save path, key and last time are read and written by reflection. The saved
 * helpers reload the file on every call, so each check sees the latest write.
 */
using System;
using System.Reflection;
using Syletix.LocalData;
using Syletix.Utils;
using UnityEngine;
using Xunit;

// Prize boxes, level done, death, gems, buying, sharing, saving.
public class ProgressTests
{
	/// <summary>
	/// Lets field and setField reach private as well as public statics on GameLevel and the social
	/// test types.
	/// </summary>
	const BindingFlags any_static = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static;

	// Boots on a fresh folder with a known progress (statics survive between tests).
	static string boot(int _level, double _gems, string _folder = null)
	{
		_folder = Play.Boot(_folder);
		// These assignments must come after Play.Boot: booting a fresh folder loads default
		// progress (level 0, 20 gems), which would otherwise replace them.
		GameLevel.level = _level;
		GameLevel.diamonds = _gems;
		GameLevel.level_done = false;
		GameLevel.help_st = new bool[] { true, true, true };
		GameLevel.twit_done = GameLevel.fb_done = GameLevel.was_pay = false;
		GameLevel.resetPrizes();
		return _folder;
	}

	// Runs seconds until the condition holds (fails after _max seconds).
	static void until(Func<bool> _cond, int _max, string _step = "seconds 0.5")
	{
		// The loop allows _max * 2 steps, which is _max seconds only with the default half-second
		// step, and it stops early once the condition holds.
		for (int _i = 0; _i < _max * 2 && !_cond(); _i++)
		{
			Play.Do(_step);
		}
		// Checks once more after the loop, so the effect of the last step still counts.
		Assert.True(_cond());
	}

	static bool open(string _window)
	{
		// Spawned windows are named after their prefab with "(Clone)" appended.
		return Play.Find(_window + "(Clone)") != null;
	}

	static double gems()
	{
		// Rounds so that fractional refills compare exactly, for example 2.25 after a partial
		// refill.
		return Math.Round(GameLevel.diamonds, 2);
	}

	// The player runs and the loading screen is gone.
	static bool ready()
	{
		return GameLevel.player != null && !GameLevel.player_dead && Play.Find("BgCycler/preloader") == null;
	}

	static void toLevel()
	{
		Play.Do("tap MenuPlay");
		until(ready, 30);
	}

	static object field(Type _type, string _name)
	{
		return _type.GetField(_name, any_static).GetValue(null);
	}

	static void setField(Type _type, string _name, object _value)
	{
		_type.GetField(_name, any_static).SetValue(null, _value);
	}

	static void setLastTime(DateTime _time)
	{
		setField(typeof(GameLevel), "last_time", _time);
	}

	// The save file as the game wrote it.
	static StorageDataLite saved()
	{
		// Reads the file with the game's own path and key, so the test sees exactly what
		// savePlayerData wrote.
		StorageDataLite _data = (StorageDataLite)StorageDataLoader.LoadObject(true, (string)field(typeof(GameLevel), "global_path"), true, true, (byte[])field(typeof(GameLevel), "global_key"));
		_data.initAfterDeserialize();
		return _data;
	}

	static T saved<T>(string _key)
	{
		T _value;
		// Every call reloads the whole file, so a later save is always visible.
		saved().getValue_IOS(out _value, _key, default(T));
		return _value;
	}

	[Fact]
	public void PrizeBoxGrantsItsAbilityAndShowsItsHelpOnce()
	{
		boot(1, 20);
		// The third help is marked unseen, so this prize should show it and then mark it seen.
		GameLevel.help_st = new bool[] { true, true, false };
		toLevel();
		until(() => GameLevel.can_use[3], 40);
		Assert.Equal("vict", GameLevel.player.anim_state);
		Assert.NotNull(Play.Find("tk2dCamera/Anchor (UpperLeft)/med_pack"));
		Assert.True(open("help_2") && TimePause.getPauseFromID("showBuyWindow"));
		Assert.True(saved<bool[]>("can_use")[3] && saved<bool[]>("help_st")[2]);
		// The help stays up with a countdown at 9.5 seconds and is gone by 10.1, with its pause
		// lifted.
		Play.Do("seconds 9.5");
		Assert.Contains("help_2(Clone)/time_count \"", Play.Do("show"));
		Play.Do("seconds 0.6");
		Assert.False(open("help_2") || TimePause.getPauseFromID("showBuyWindow"));
		// Another prize after the help was seen leaves help_2 closed, which shows it appears only
		// once.
		GameLevel.getPrize((int)PrizeTypes.Elixir);
		Play.Do("frames 1");
		Assert.False(open("help_2"));
	}

	[Fact]
	public void PrizeRangesDecideOwnedAndGrantArmorSwordHammer()
	{
		boot(0, 20);
		// With this slot already owned, the level's prize box is expected to come up already
		// taken.
		GameLevel.can_use[4] = true;
		toLevel();
		// An owned prize comes already taken: dead, frozen, no shadow.
		until(() => GameObject.Find("prize_box") != null, 20);
		SpinePerson _box = GameObject.Find("prize_box").GetComponent<SpinePerson>();
		Assert.True(_box.dead && !_box.spine_anim.enabled && _box.shadow == null);

		// With a null box and true as the last argument, initPrizeBox only reports whether that
		// prize is owned.
		Func<PrizeTypes, bool> _owned = (PrizeTypes _p) => GameLevel.initPrizeBox(null, (int)_p, true);
		Assert.True(_owned(PrizeTypes.FireRain) && !_owned(PrizeTypes.Shield) && !_owned(PrizeTypes.Armor1));
		Assert.True(_owned(PrizeTypes.Sword1) && !_owned(PrizeTypes.Sword2) && !_owned(PrizeTypes.Molot1));

		SpinePerson _old = GameLevel.player;
		// Armor swaps the player for a new object, so the old reference compares equal to null
		// after a frame.
		GameLevel.getPrize((int)PrizeTypes.Armor2);
		Play.Do("frames 1");
		Assert.True(GameLevel.armor == 2 && _old == null);
		Assert.Same(GameLevel.self.level_loader.player_pref.armors[2], GameLevel.self.player_pref);
		Assert.True(_owned(PrizeTypes.Armor2) && !_owned(PrizeTypes.Armor3));

		// Unlike armor, a sword changes weapon_id at once, with no frame needed.
		GameLevel.getPrize((int)PrizeTypes.Sword3);
		Assert.Equal(2, GameLevel.player.weapon_id);
		Assert.True(_owned(PrizeTypes.Sword3) && !_owned(PrizeTypes.Sword4));

		// Clearing this flag makes the hammer prize open its help along with the molot buttons.
		GameLevel.help_st[1] = false;
		GameLevel.getPrize((int)PrizeTypes.Molot2);
		Play.Do("frames 1");
		Assert.Equal(6, GameLevel.player.weapon_id);
		Assert.True(Play.Find("tk2dCamera/Anchor (UpperLeft)/molot") != null && Play.Find("tk2dCamera/Anchor (UpperLeft)/molot_combo") != null && open("help_1"));
		Assert.True(_owned(PrizeTypes.Molot1) && _owned(PrizeTypes.Molot2) && !_owned(PrizeTypes.Molot3));
		// Armor2 saves as 2, Sword3 as 2 and Molot2 as 1.
		Assert.Equal(new object[] { 2, 2, 1 }, new object[] { saved<int>("armor"), saved<int>("sword"), saved<int>("molot") });
	}

	[Fact]
	public void LevelDoneOpensWinWindowPlayNextReplayHome()
	{
		boot(0, 20);
		toLevel();
		// Up to 200 taps at 0.4 seconds each, about 80 seconds of play, to clear level 0.
		for (int _i = 0; _i < 200 && !open("win_win"); _i++)
		{
			Play.Do("tap sword");
			Play.Do("seconds 0.4");
		}
		Assert.True(GameLevel.level_done && saved<bool>("level_done"));
		Assert.Equal("dance", GameLevel.player.anim_state);
		GameLevel _was = GameLevel.self;
		// Play next spends one gem (20 to 19), moves to level 1 and destroys the old level object.
		Play.Do("tap play_next");
		Assert.True(_was == null && saved<int>("level") == 1);
		Assert.Equal(new object[] { 1, 19d, false }, new object[] { GameLevel.level, gems(), GameLevel.level_done });
		until(ready, 10);
		Assert.False(open("win_win"));

		// Opens the win window directly, without replaying the level.
		GameLevel.showLevelDone();
		Play.Do("frames 2");
		// Replay keeps both the level and the gem count.
		Play.Do("tap replay");
		until(ready, 10);
		// The same level again, to be won again: it is no longer done.
		Assert.Equal(new object[] { 1, 19d, false }, new object[] { GameLevel.level, gems(), GameLevel.level_done });

		GameLevel.showLevelDone();
		Play.Do("frames 2");
		Assert.Contains("game_level -> main_menu", Play.Do("tap home"));
		// Home cross-fades the level music into the menu clip.
		Play.Do("seconds 4");
		Assert.Contains("sounds: menu (loop)", Play.Do("show"));
	}

	[Fact]
	public void PlayNextWithoutGemOpensShopAfterLevel69PlaysOutro()
	{
		// Half a gem is less than one, so play next opens the shop instead and neither level nor
		// gems change.
		boot(3, 0.5);
		toLevel();
		GameLevel.showLevelDone();
		Play.Do("frames 2");
		Play.Do("tap play_next");
		Assert.Equal(new object[] { true, 3, 0.5d, "game_level" }, new object[] { open("win_buy"), GameLevel.level, gems(), Application.loadedLevelName });
		Play.Do("tap close");

		// Past the last level, play next loads the outro scene instead.
		GameLevel.level = 70;
		Play.Do("tap play_next");
		until(() => Application.loadedLevelName == "outro", 5);
	}

	[Fact]
	public void DeathOpensLossWindowAndLiveUpRevives()
	{
		boot(0, 20);
		toLevel();
		// The player never fights, so the test waits up to 90 seconds for death; the goblin then
		// plays its victory animation.
		until(() => open("LossWin"), 90);
		Assert.True(Play.Find("rip(Clone)") != null && Play.Find("goblin").GetComponent<SpinePerson>().anim_state == "vict");
		// Reviving costs one gem and gives a shield that is gone 5.5 seconds later.
		Play.Do("tap liveup");
		Assert.Equal(new object[] { 19d, "rise", false }, new object[] { gems(), GameLevel.player.anim_state, open("LossWin") });
		until(() => !GameLevel.player_dead, 3);
		Assert.NotNull(Play.Find("GameLevel/player/shield(Clone)"));
		Play.Do("seconds 5.5");
		Assert.Null(Play.Find("GameLevel/player/shield(Clone)"));
	}

	[Fact]
	public void LiveUpWithoutGemOpensShopReplayIsFree()
	{
		// With half a gem, reviving opens the shop; the loss window stays and the player is not
		// replaced.
		boot(0, 0.5);
		toLevel();
		SpinePerson _player = GameLevel.player;
		GameObject _win = new GameObject("loss");
		GameLevel.liveUpPlayer(_win);
		Play.Do("frames 1");
		Assert.True(open("win_buy") && _win != null && _player == GameLevel.player);
		Play.Do("tap close");

		// A replay is free, at once and without a shield.
		GameLevel.liveUpPlayer(null, true);
		Assert.False(GameLevel.player_dead);
		Assert.Equal(new object[] { 0.5d, 1f }, new object[] { gems(), GameLevel.player.shield_factor });
	}

	[Fact]
	public void GemsRefillInMenuShowCountdownAndCreditClosedTime()
	{
		string _folder = boot(0, 2);
		// The test expects 225.5 seconds to add 0.25 gem to 2, while the counter shows only the
		// whole number.
		setLastTime(DateTime.Now.AddSeconds(-225.5));
		string _show = Play.Do("frames 1") + Play.Do("show");
		Assert.Equal(2.25, gems());
		Assert.Contains("timer_bg/dmnds_tf \"2\"", _show);
		Assert.Contains("timer_bg/timer_tf \"11:14\"", _show);

		GameLevel.diamonds = 1;
		GameLevel.savePlayerData();
		StorageDataLite _data = saved();
		// Moves the stored time 30 minutes back so that the next boot credits the time the game
		// was closed.
		_data.setValue("last_time", DateTime.Now.AddMinutes(-30));
		_data.prepareToSerialize();
		StorageDataLoader.SaveObject((string)field(typeof(GameLevel), "global_path"), _data, true, (byte[])field(typeof(GameLevel), "global_key"));
		// Zeroing first shows that the 3 gems after boot come from the file (1 saved plus the
		// closed time).
		GameLevel.diamonds = 0;
		Play.Boot(_folder);
		Assert.Equal(3d, gems());
		Assert.Contains("timer_bg/dmnds_tf \"3\"", Play.Do("show"));
	}

	[Fact]
	public void TimeCheckCapsAtFiveAndStopsDuringPlay()
	{
		boot(0, 4.5);
		// An hour of refill from 4.5 stops at 5, and a count already above 5 (7) is left as it is.
		setLastTime(DateTime.Now.AddHours(-1));
		GameLevel.timeCheck();
		Assert.Equal(5d, GameLevel.diamonds);
		GameLevel.diamonds = 7;
		setLastTime(DateTime.Now.AddHours(-1));
		GameLevel.timeCheck();
		Assert.Equal(7d, GameLevel.diamonds);

		GameLevel.diamonds = 2;
		// During live play the refill does not run: an hour passes and the count stays at 2.
		toLevel();
		setLastTime(DateTime.Now.AddHours(-1));
		Play.Do("frames 1");
		Assert.Equal(2d, gems());
		// Paused (a help or shop window), dead or done: the time counts again.
		TimePause.setPause(true, "showBuyWindow");
		setLastTime(DateTime.Now.AddMinutes(-15));
		Play.Do("frames 1");
		Assert.Equal(3d, gems());
		TimePause.setPause(false, "showBuyWindow");
		GameLevel.level_done = true;
		setLastTime(DateTime.Now.AddMinutes(-15));
		Play.Do("frames 1");
		Assert.Equal(4d, gems());
	}

	// From the menu after a finished level with no gem, as a player reaches the shop.
	static void openShop(double _gems)
	{
		// A finished level with under one gem sends MenuPlay to the shop, the path a player takes.
		GameLevel.level_done = true;
		GameLevel.diamonds = _gems;
		Play.Do("tap MenuPlay");
		Assert.True(open("win_buy"));
		Play.Do("frames 1");
	}

	static bool blocked()
	{
		GameObject _block = GameObject.Find("win_buy(Clone)").transform.Find("block_screen").gameObject;
		// The screen counts as blocked while either the collider or the renderer of the overlay is
		// on.
		return _block.collider2D.enabled || _block.renderer.enabled;
	}

	[Fact]
	public void BuyAsksBillingWhichAnswersUnpaid()
	{
		boot(2, 0);
		AdBanner.shown = true;
		// Added before the shop's own listeners, so it sees the screen while billing answers.
		string _asked = string.Empty;
		// The listener is added before the shop's own, so it records whether the overlay was up
		// when each cancellation arrived.
		Action<PurchasableItem> _seen = (PurchasableItem _item) => _asked += _item.Id + (blocked() ? " blocked " : " open ");
		Unibiller.onPurchaseCancelled += _seen;
		openShop(0.5);
		Assert.True(TimePause.getPauseFromID("showBuyWindow"));
		foreach (string _pack in new string[] { "buy30", "buy45", "buy60" })
		{
			Play.Do("tap " + _pack);
			Assert.False(blocked());
		}
		Unibiller.onPurchaseCancelled -= _seen;
		// The three buttons ask for three packs in order, and each time the shop is blocked while
		// waiting and open again afterwards.
		Assert.Equal("gems20 blocked gems45 blocked gems100 blocked ", _asked);
		// Unpaid purchases leave gems, was_pay and the banner unchanged and keep the shop open.
		Assert.Equal(new object[] { 0.5d, false, true, true }, new object[] { gems(), GameLevel.was_pay, open("win_buy"), AdBanner.shown });
		Play.Do("tap close");
		Assert.False(open("win_buy") || TimePause.getPauseFromID("showBuyWindow"));
	}

	[Fact]
	public void BuyCallbackGrantsPackOnlyWhenPaid()
	{
		string[] _packs = { "buy30", "buy45", "buy60" };
		int[] _gems = { 20, 45, 100 };
		for (int _i = 0; _i < _packs.Length; _i++)
		{
			// Each pack gets its own fresh boot, so a grant from the previous pack cannot carry
			// over.
			boot(2, 0);
			AdBanner.shown = true;
			openShop(0.5);
			Unibiller.CompleteNextPurchaseForTest(Unibiller.AllPurchasableItems[_i].Id);
			Play.Do("tap " + _packs[_i]);
			// For example buy45 adds 45 to the half gem, giving 45.5; a paid purchase also hides
			// the banner and closes the shop.
			Assert.Equal(_gems[_i] + 0.5, gems());
			Assert.True(GameLevel.was_pay && saved<bool>("was_pay") && saved<double>("diamonds") > _gems[_i]);
			Assert.False(AdBanner.shown || open("win_buy") || TimePause.getPauseFromID("showBuyWindow"));
		}
	}

	static void reopenShop()
	{
		GameLevel.showBuyWindow();
		Play.Do("frames 1");
	}

	static bool shown(string _child)
	{
		return GameObject.Find("win_buy(Clone)").transform.Find(_child).renderer.enabled;
	}

	[Fact]
	public void ShareGivesTenGemsOnceEachAndBothMarkThePrize()
	{
		boot(2, 0);
		openShop(0.5);
		// A cancelled Facebook post gives nothing and leaves the shop open and unblocked.
		SPFacebook.instance.CancelNextPostForTest();
		Play.Do("tap fb");
		Assert.Equal(new object[] { 0.5d, false, true, false }, new object[] { gems(), GameLevel.fb_done, open("win_buy"), blocked() });

		// A Twitter share adds 10 gems and closes the shop; the prize mark needs both shares.
		Play.Do("tap twit");
		Assert.Equal(new object[] { 10.5d, true, false, false }, new object[] { gems(), GameLevel.twit_done, open("win_buy"), TimePause.getPauseFromID("showBuyWindow") });
		Assert.True(saved<bool>("twit_done"));
		reopenShop();
		Assert.True(shown("twit") && !shown("prize"));
		Play.Do("tap fb");
		Assert.Equal(new object[] { 20.5d, true, false }, new object[] { gems(), GameLevel.fb_done, open("win_buy") });
		Assert.True(saved<bool>("fb_done"));
		reopenShop();
		Assert.True(shown("twit") && shown("fb") && shown("prize"));
		// Repeated shares give nothing more, so the count stays at 20.5.
		Play.Do("tap twit");
		Play.Do("tap fb");
		Assert.Equal(20.5d, gems());
	}

	[Fact]
	public void ShareSignsInFirstThenRetriesThePost()
	{
		boot(2, 0);
		int _posts = 0;
		// Twitter adds 1 and Facebook adds 10, so 11 means each posted exactly once.
		AndroidTwitterManager.instance.addEventListener("post_succeeded", (CEvent _e) => _posts++);
		SPFacebook.instance.addEventListener("post_succeeded", (CEvent _e) => _posts += 10);
		foreach (Type _type in new Type[] { typeof(TwitTest), typeof(FBTest) })
		{
			// Clears the sign-in state so that each share has to sign in before it posts.
			setField(_type, "IsAuthorized", false);
			setField(_type, "IsInitiated", false);
		}
		AndroidTwitterManager.instance.LogOut();
		SPFacebook.instance.Logout();
		openShop(0.5);
		Play.Do("tap twit");
		reopenShop();
		Play.Do("tap fb");
		// 20.5 is the half gem plus 10 for each share that succeeded after signing in.
		Assert.Equal(new object[] { 11, 20.5d }, new object[] { _posts, gems() });
		Assert.True((bool)field(typeof(TwitTest), "IsAuthorized") && (bool)field(typeof(FBTest), "IsAuthorized"));
	}

	[Fact]
	public void SaveAndLoadEveryFieldAcrossRestart()
	{
		// Set before booting a fresh folder, these are overwritten by the defaults the test then
		// checks (level 0, 20 gems).
		GameLevel.level = 9;
		GameLevel.diamonds = 0;
		string _folder = Play.Boot();
		Assert.Equal(new object[] { 0, 20d, false }, new object[] { GameLevel.level, gems(), GameLevel.can_use[1] });

		GameLevel.snd_fx_vol.Value = 0.25f;
		GameLevel.music_vol.Value = 0.75f;
		GameLevel.help_st = new bool[] { true, false, true };
		GameLevel.level = 12;
		GameLevel.level_done = true;
		GameLevel.armor = 3;
		GameLevel.sword = 4;
		GameLevel.molot = 2;
		GameLevel.weap_type = 1;
		GameLevel.can_use = new bool[] { true, true, false, true, false, true, false, true };
		GameLevel.diamonds = 33;
		GameLevel.twit_done = GameLevel.fb_done = GameLevel.was_pay = true;
		GameLevel.savePlayerData();
		// Saving also stamps last_time with the current time, within the last five seconds.
		Assert.InRange(saved<DateTime>("last_time"), DateTime.Now.AddSeconds(-5), DateTime.Now);

		// Everything is cleared before the reboot, so each restored value must come from the file.
		GameLevel.snd_fx_vol.Value = GameLevel.music_vol.Value = 1f;
		GameLevel.level_done = GameLevel.twit_done = GameLevel.fb_done = GameLevel.was_pay = false;
		GameLevel.diamonds = 0;
		GameLevel.help_st = new bool[3];
		GameLevel.level = 0;
		GameLevel.resetPrizes();
		AdBanner.shown = true;
		Play.Boot(_folder);
		Assert.Equal(new object[] { 0.25f, 0.75f, 12, true, 3, 4, 2, 1, 33d, true, true, true },
			new object[] { GameLevel.snd_fx_vol.Value, GameLevel.music_vol.Value, GameLevel.level, GameLevel.level_done, GameLevel.armor, GameLevel.sword, GameLevel.molot, GameLevel.weap_type,
				gems(), GameLevel.twit_done, GameLevel.fb_done, GameLevel.was_pay });
		Assert.Equal(new bool[] { true, false, true }, GameLevel.help_st);
		Assert.Equal(new bool[] { true, true, false, true, false, true, false, true }, GameLevel.can_use);
		// With was_pay restored as true, the banner is expected to be hidden after loading.
		Assert.False(AdBanner.shown);
	}
}
