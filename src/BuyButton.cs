/*
 * Handles taps on menu and store buttons, choosing the action from the game object's name:
 * toggling pause, starting or advancing a level, reviving the player, replaying, going home,
 * buying diamonds and rewarding social shares. Purchases and shares run asynchronously: the
 * parent's block_screen collider and renderer are switched on before the call and off again in its
 * callback. On success the callback adds diamonds, saves player data, clears the showBuyWindow
 * pause and destroys the parent window. Game state is read and changed through static GameLevel
 * and TimePause members that other scripts share.
 */
using Syletix.Utils;
using Syletix.Controllers;
using UnityEngine;

public class BuyButton : MonoBehaviour {

	/// <summary>
	/// Text and links used by the twit and fb share posts; fb_link appears in both.
	/// </summary>
	static string share_name = "Legend of Hero";
	static string share_desc = "Legend of Hero is fantasy action game with RPG elements and real-time combat.";
	static string share_capt = "Legend of Hero";
	static string fb_link = "https://social.example/pages/game";
	static string fb_pict = "http://images.example/share.jpg";

	void Start () {
		// Only the enabled flag is cleared here; none of the handlers below check it.
		enabled = false;
	}

	/// <summary>
	/// _parent starts at this button and is walked upward by the reload branches.
	/// </summary>
	void xOnTouchBegan (TouchData _touch_data) {
		Transform _parent = transform;
		switch (name) {
		case "pause":
		// Отмена действия при начале проигрывания диалога
			if (MenuCamera.optWindow != null) return;
			if (TimePause.getPauseFromID("showBuyWindow")) return;	// на паузе показ окна покупки
			// The returned pause state decides whether the pause sprite is shown.
			bool _pause_state = TimePause.changePauseState("pause_button", false);
			Camera.main.GetComponent<GameCamera>().pause_sprite.SetActive(_pause_state);
			break;
		case "MenuPlay":
			// Starting is free while the current level is unfinished; a finished level needs at
			// least one diamond, e.g. level_done true with 0 diamonds opens the buy window
			// instead.
			if (!GameLevel.level_done || GameLevel.diamonds >= 1) {
				GameObject _camera = GameObject.Find("tk2dCamera");
				MenuCamera _menuCamera = _camera.GetComponent<MenuCamera>();
				_menuCamera.setAnimSpeed(1f);
				// включаем приветствие (нового) главного героя
				_menuCamera.ativate1.SetActive(true);
				_menuCamera.off1.enableEmission = false;
			}
			else
				GameLevel.showBuyWindow();
			break;
		case "play_next":
			TimePause.setPauseOFF("pause_button");
			// Past level 69 the outro plays instead of another level.
			if (GameLevel.level > 69) {
				FindObjectOfType<LevelMusic>().toOutro();
			}
			else {
				// Each next level costs one diamond: with 3 diamonds, level goes up by one, 2
				// remain and the data is saved.
				if (GameLevel.diamonds >= 1) {
					GameLevel.level++;
					GameLevel.diamonds--;
					GameLevel.level_done = false;
					GameLevel.savePlayerData(true);
					Camera.main.GetComponent<GameCamera>().isLoading = true;	// перезагрузка и уровня и бэкграунда
					// Climbs to the nearest ancestor holding a SpinePerson, or to the root if none
					// has one, and hides it before BgCycler reloads the level.
					while (_parent.GetComponent<SpinePerson>() == null){
						if (_parent.parent == null) break;
						_parent = _parent.parent;
					}
					_parent.gameObject.SetActive(false);
					BgCycler.startLevel();
				}
				else
					GameLevel.showBuyWindow();
			}
			break;
		case "liveup":
			TimePause.setPauseOFF("pause_button");
			GameLevel.liveUpPlayer(transform.parent.gameObject, false);
			break;
		case "replay":
			TimePause.setPauseOFF("pause_button");
			// Same reload path as play_next, but the level number and diamonds stay unchanged.
			GameLevel.level_done = false;
			Camera.main.GetComponent<GameCamera>().isLoading = true;	// перезагрузка и уровня и бэкграунда
			while (_parent.GetComponent<SpinePerson>() == null){
				if (_parent.parent == null) break;
				_parent = _parent.parent;
			}
			_parent.gameObject.SetActive(false);
			BgCycler.startLevel();
			break;
		case "close_opt":
			MenuCamera.hideOptWindow();
			break;
		case "close":
			// The showBuyWindow pause must be released, or later pause taps keep returning early
			// at the check above.
			TimePause.setPause(false, "showBuyWindow", false);
			Destroy(transform.parent.gameObject);
			break;
		case "home":
			TimePause.setPauseOFF("pause_button");
			TimePause.setPause(false, "showBuyWindow", false);
			FindObjectOfType<LevelMusic>().toMenu();
			BgCycler.toMainMenu();
			break;
		case "buy30":
			// The shown block_screen, with its collider on, catches taps while the purchase is
			// pending.
			transform.parent.Find("block_screen").GetComponent<Collider2D>().enabled = true;
			transform.parent.Find("block_screen").GetComponent<Renderer>().enabled = true;
			// The index passed to tryBuyItem selects from Unibiller.AllPurchasableItems; the
			// diamonds granted are set in the callback, 20 here, not by the button name.
			BuyUtil _util = transform.Find("BuyUtil").GetComponent<BuyUtil>();
			BuyUtil.Event_f _cb = (int _err_type) => {
				if (_err_type == 0) {
					GameLevel.diamonds += 20;
					GameLevel.was_pay = true;
					GameLevel.savePlayerData(true);
					GameLevel.drawDimondsTimer();
					GameLevel.drawMenuTimer();
					TimePause.setPause(false, "showBuyWindow", false);
					Destroy(transform.parent.gameObject);
					BgCycler _bg = FindObjectOfType<BgCycler>();
					// The banner restarts only when a BgCycler exists in the scene.
					if (_bg != null) _bg.startBanner(false);
				}
				// Runs on failure and cancel too; after success Unity destroys the parent only at
				// the end of the frame, so Find still works here.
				transform.parent.Find("block_screen").GetComponent<Collider2D>().enabled = false;
				transform.parent.Find("block_screen").GetComponent<Renderer>().enabled = false;
			};
			_util.tryBuyItem(0, _cb);
			break;
		case "buy45":
			transform.parent.Find("block_screen").GetComponent<Collider2D>().enabled = true;
			transform.parent.Find("block_screen").GetComponent<Renderer>().enabled = true;
			BuyUtil _util1 = transform.Find("BuyUtil").GetComponent<BuyUtil>();
			BuyUtil.Event_f _cb1 = (int _err_type) => {
				if (_err_type == 0) {
					// This item grants 45 diamonds.
					GameLevel.diamonds += 45;
					GameLevel.was_pay = true;
					GameLevel.savePlayerData(true);
					GameLevel.drawDimondsTimer();
					GameLevel.drawMenuTimer();
					TimePause.setPause(false, "showBuyWindow", false);
					Destroy(transform.parent.gameObject);
					BgCycler _bg = FindObjectOfType<BgCycler>();
					if (_bg != null) _bg.startBanner(false);
				}
				transform.parent.Find("block_screen").GetComponent<Collider2D>().enabled = false;
				transform.parent.Find("block_screen").GetComponent<Renderer>().enabled = false;
			};
			_util1.tryBuyItem(1, _cb1);
			break;
		case "buy60":
			transform.parent.Find("block_screen").GetComponent<Collider2D>().enabled = true;
			transform.parent.Find("block_screen").GetComponent<Renderer>().enabled = true;
			BuyUtil _util2 = transform.Find("BuyUtil").GetComponent<BuyUtil>();
			BuyUtil.Event_f _cb2 = (int _err_type) => {
				if (_err_type == 0) {
					// This item grants 100 diamonds.
					GameLevel.diamonds += 100;
					GameLevel.was_pay = true;
					GameLevel.savePlayerData(true);
					GameLevel.drawDimondsTimer();
					GameLevel.drawMenuTimer();
					TimePause.setPause(false, "showBuyWindow", false);
					Destroy(transform.parent.gameObject);
					BgCycler _bg = FindObjectOfType<BgCycler>();
					if (_bg != null) _bg.startBanner(false);
				}
				transform.parent.Find("block_screen").GetComponent<Collider2D>().enabled = false;
				transform.parent.Find("block_screen").GetComponent<Renderer>().enabled = false;
			};
			_util2.tryBuyItem(2, _cb2);
			break;
		case "prize":
			break;
		case "twit":
			// The twitter reward is paid once; twit_done is saved with the player data.
			if (GameLevel.twit_done) break;
			Texture2D _image = Resources.Load ("twit_image") as Texture2D;
			transform.parent.Find("block_screen").GetComponent<Collider2D>().enabled = true;
			transform.parent.Find("block_screen").GetComponent<Renderer>().enabled = true;
			TwitTest _twit = transform.Find("TwitUtil").GetComponent<TwitTest>();
			TwitTest.Event_f _cb_twit = (int _err_type) => {
				if (_err_type == 0) {
					// The button stays visible but stops taking taps, and the prize marker is
					// hidden when the fb button's renderer is off.
					GetComponent<Renderer>().enabled = true;
					GetComponent<Collider2D>().enabled = false;
					if (!transform.parent.Find("fb").GetComponent<Renderer>().enabled) {
						transform.parent.Find("prize").GetComponent<Renderer>().enabled = false;
					}
					GameLevel.diamonds += 10;
					GameLevel.twit_done = true;
					GameLevel.savePlayerData(true);
					if (GameLevel.self != null) {
						// Diamonds are cast to int before being shown.
						GameLevel.self.dmnds_text.text = (int)GameLevel.diamonds+"";
						GameLevel.self.dmnds_text.updateTextOnly();
					}
					TimePause.setPause(false, "showBuyWindow", false);
					Destroy(transform.parent.gameObject);
				}
				transform.parent.Find("block_screen").GetComponent<Collider2D>().enabled = false;
				transform.parent.Find("block_screen").GetComponent<Renderer>().enabled = false;
			};
			// The post text is the game name, a newline and fb_link, with an image loaded from
			// Resources.
			_twit.Post(_cb_twit, share_name + "\n" + fb_link, _image);
			break;
		case "fb":
			if (GameLevel.fb_done) break;
			transform.parent.Find("block_screen").GetComponent<Collider2D>().enabled = true;
			transform.parent.Find("block_screen").GetComponent<Renderer>().enabled = true;
			FBTest _fb = transform.Find("FBUtil").GetComponent<FBTest>();
			FBTest.Event_f _cb3 = (int _err_type) => {
				if (_err_type == 0) {
					GetComponent<Renderer>().enabled = true;
					GetComponent<Collider2D>().enabled = false;
					// Mirrors the twit case, checking the twit button's renderer before hiding the
					// prize.
					if (!transform.parent.Find("twit").GetComponent<Renderer>().enabled) {
						transform.parent.Find("prize").GetComponent<Renderer>().enabled = false;
					}
					GameLevel.diamonds += 10;
					GameLevel.fb_done = true;
					GameLevel.savePlayerData(true);
					if (GameLevel.self != null) {
						GameLevel.self.dmnds_text.text = (int)GameLevel.diamonds+"";
						GameLevel.self.dmnds_text.updateTextOnly();
					}
					TimePause.setPause(false, "showBuyWindow", false);
					Destroy(transform.parent.gameObject);
				}
				transform.parent.Find("block_screen").GetComponent<Collider2D>().enabled = false;
				transform.parent.Find("block_screen").GetComponent<Renderer>().enabled = false;
			};
			_fb.Post(_cb3, "", fb_link, share_name, share_capt, share_desc, fb_pict, "", "", "");
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Acts only for the twit button and only when _now is false, so the twit overlay is removed
	/// when the app regains focus or resumes, whether or not the post callback ran.
	/// </summary>
	void unBlockScreen(bool _now){
		if (_now || name != "twit")
			return;
		Transform _parent = transform.parent;
		Transform _block = _parent.Find("block_screen");
		_block.GetComponent<Collider2D>().enabled = false;
		_block.GetComponent<Renderer>().enabled = false;
	}

	void OnApplicationFocus( bool _focusStatus ) {
		unBlockScreen(!_focusStatus);
	}
	
	void OnApplicationPause( bool _pauseStatus ) {
		unBlockScreen(_pauseStatus);
	}
}
