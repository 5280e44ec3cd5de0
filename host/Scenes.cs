// The engine's scenes, as builder methods: each makes only the objects the scripts look up, with the
// components and fields an engine scene file would give them. Awake runs once a builder returns.
using Syletix.Controllers;
using Syletix.Text;
using UnityEngine;

namespace Host
{
	public static class Scenes
	{
		// Scene index = order: game_level is 0 (the scripts load it by index).
		public static void Register()
		{
			EngineHost.RegisterScene("game_level", GameLevelScene);
			EngineHost.RegisterScene("main_menu", MainMenu);
			EngineHost.RegisterScene("intro", Intro);
			EngineHost.RegisterScene("outro", Outro);
		}

		static GameObject Child(GameObject parent, string name, float x, float y, float z)
		{
			return GameAssets.Child(parent, name, x, y, z);
		}

		// Half the width the camera sees (orthographic size 3.84 high, 1024 x 0.00375).
		static float HalfWidth()
		{
			return 3.84f * Screen.width / Screen.height;
		}

		// The scene camera: orthographic, tagged MainCamera, with the sprite toolkit's tk2dCamera.
		static Camera MainCamera(string name)
		{
			GameObject go = Child(null, name, 0f, 0f, -10f);
			go.tag = "MainCamera";
			Camera cam = go.AddComponent<Camera>();
			cam.orthographic = true;
			cam.orthographicSize = 3.84f;
			go.AddComponent<tk2dCamera>();
			return cam;
		}

		static void Touches(Camera cam)
		{
			Child(null, "TouchController", 0f, 0f, 0f).AddComponent<TouchController>().current_camera = cam;
		}

		// Main menu: the kept scene-flow object first, the music, the menu camera with its title
		// buttons and the animator events that zoom out and end the run, the idling hero, the gem panel.
		static void MainMenu()
		{
			GameObject bg = Child(null, "BgCycler", 0f, 0f, 0f);
			GameObject preloader = Child(bg, "preloader", 0f, 0f, -8f);
			GameAssets.Sprite(preloader, 20f, 10f);
			GameAssets.Box(preloader, 20f, 10f);
			preloader.SetActive(false);
			bg.AddComponent<BgCycler>().preloader = preloader;

			LevelMusic music = Child(null, "LevelMusic", 0f, 0f, 0f).AddComponent<LevelMusic>();
			music.clip0 = GameAssets.Clip("calm0");
			music.clip1 = GameAssets.Clip("calm1");
			music.clip2 = GameAssets.Clip("battle2");
			music.clip3 = GameAssets.Clip("battle3");
			music.end_battle = GameAssets.Clip("end_battle");
			music.menu_clip = GameAssets.Clip("menu");

			Camera cam = MainCamera("tk2dCamera");
			GameObject cam_go = cam.gameObject;
			Animator anim = cam_go.AddComponent<Animator>();
			EngineHost.AddAnimatorEvent(anim, 1f, "unZoomed");
			EngineHost.AddAnimatorEvent(anim, 1.3f, "endRunAnim");
			MenuCamera menu = cam_go.AddComponent<MenuCamera>();
			GameObject title = Child(cam_go, "TitleCamera", 0f, 0f, 5f);
			GameAssets.Button<BuyButton>(title, "MenuPlay", 2.2f, -1f, 2f, 1f);
			// In front of the windows (z -7), so show_opt closes the options window it opened.
			GameAssets.Button<testRestart>(title, "show_opt", 4.2f, 2.8f, 0.8f, 0.8f).transform.localPosition = new Vector3(4.2f, 2.8f, -3f);
			menu.flash_light = Child(cam_go, "flash_light", -2f, 1f, 9f);
			GameAssets.Sprite(menu.flash_light, 3f, 3f);
			menu.ativate1 = Child(cam_go, "greeting", -0.5f, 0.8f, 6f);
			GameAssets.Sprite(menu.ativate1, 1.5f, 0.8f);
			menu.ativate1.SetActive(false);
			menu.off1 = Child(cam_go, "menu_particles", 0f, 0f, 7f).AddComponent<ParticleSystem>();
			GameAssets.Sprite(Child(cam_go, "background", 0f, 0f, 14f), 20f, 8f);

			GameObject panel = Child(cam_go, "timer_bg", -4f, 3.2f, 5f);
			GameAssets.Sprite(panel, 3f, 0.8f);
			GameAssets.Text(panel, "level_tf", -0.8f, 0f, 0.1f);
			GameAssets.Text(panel, "dmnds_tf", 0.3f, 0f, 0.1f);
			GameAssets.Text(panel, "timer_tf", 1f, 0f, 0.1f);

			GameObject hero = Child(null, "PlayerPers", -1.5f, -1.62f, 4f);
			SpinePerson p = GameAssets.MakePerson("animation", 0, 1f, null, null);
			p.transform.parent = hero.transform;
			p.transform.localPosition = Vector3.zero;

			Touches(cam);
		}

		// Game level: the game camera with its HUD (abilities, bars, gems, pause) and dark mask, touches,
		// then LevelLoader (Levels reads the level file in Awake) before GameLevel, whose Awake needs it.
		static void GameLevelScene()
		{
			Camera cam = MainCamera("tk2dCamera");
			GameObject cam_go = cam.gameObject;
			GameCamera game_cam = cam_go.AddComponent<GameCamera>();
			game_cam.pause_sprite = Child(cam_go, "pause_sprite", 0f, 0f, 4f);
			GameAssets.Sprite(game_cam.pause_sprite, 4f, 1.5f);
			game_cam.pause_sprite.SetActive(false);
			GameObject dark = Child(cam_go, "dark", 0f, 0f, 9f);
			GameAssets.Sprite(dark, 7.67f, 6.39f);
			dark.AddComponent<DarkMask>();

			float hw = HalfWidth();
			GameObject left = Child(cam_go, "Anchor (UpperLeft)", -hw, 3.84f, 5f);
			GameObject right = Child(cam_go, "Anchor (UpperRight)", hw, 3.84f, 5f);
			Bar(left, "health", -0.35f, false);
			Bar(left, "sword_combo", -0.83f, true);
			Bar(left, "molot_combo", -1.35f, true);
			GameObject diamond = Child(left, "diamond", 1f, -1.87f, 0f);
			GameAssets.Sprite(diamond, 0.5f, 0.5f);
			GameAssets.Text(diamond, "text", 0.6f, 0f, 0.1f);
			Ability(left, "sword", 0.9f, 0, 0, "swing");
			Ability(left, "molot", 2.1f, 0, 1, "swing");
			Ability(left, "shield", 3.3f, 1, 0, "shield");
			Ability(left, "med_pack", 4.5f, 2, 0, "magic");
			Ability(right, "fire_rain", -0.9f, 3, 0, "magic");
			Ability(right, "ice_wawe", -2.1f, 3, 3, "magic");
			Ability(right, "lighting", -3.3f, 3, 1, "thunder");
			Ability(right, "berserk", -4.5f, 3, 2, "magic");
			GameAssets.Button<BuyButton>(right, "pause", -0.6f, -0.6f, 0.8f, 0.8f);

			Touches(cam);

			Levels loader = Child(null, "LevelLoader", 0f, 0f, 0f).AddComponent<Levels>();
			loader.levels_name = GameAssets.levels_name;
			loader.player_pref = GameAssets.player;
			loader.fire_rain = GameAssets.fire_rain;
			loader.tourch_fx = GameAssets.tourch_fx;
			loader.lightning = GameAssets.lightning;
			loader.ice_wawes = GameAssets.ice_wawes;
			loader.freeze_fx = GameAssets.freeze_fx;
			loader.berserk_fx = GameAssets.berserk_fx;
			loader.prize_audio = GameAssets.Clip("prize");
			loader.loss_audio = GameAssets.Clip("loss");
			loader.win_audio = GameAssets.Clip("win");

			Child(null, "GameLevel", 0f, 0f, 0f).AddComponent<GameLevel>();
		}

		// A HUD bar: a "bar" whose material cutoff shows the value; combo bars also have a "flag".
		static void Bar(GameObject anchor, string name, float y, bool flag)
		{
			GameObject go = Child(anchor, name, 1.8f, y, 0f);
			GameAssets.Sprite(go, 2.4f, 0.35f);
			GameAssets.Sprite(Child(go, "bar", 0f, 0f, -0.05f), 2.2f, 0.25f);
			if(flag)
			{
				GameObject f = Child(go, "flag", -1.4f, 0f, -0.05f);
				GameAssets.Sprite(f, 0.3f, 0.3f);
				f.AddComponent<tk2dSprite>();
			}
		}

		// An ability button: its "off" look and its "cd" cooldown overlay.
		static void Ability(GameObject anchor, string name, float x, int type, int thing_id, string sound)
		{
			AttackButton b = GameAssets.Button<AttackButton>(anchor, name, x, -6.9f, 1f, 1f);
			b.type = type;
			b.thing_id = thing_id;
			b.act_sound = GameAssets.Clip(sound);
			b.act_snd_time = 0.3f;
			GameAssets.Sprite(Child(b.gameObject, "off", 0f, 0f, -0.05f), 1f, 1f).enabled = false;
			GameAssets.Sprite(Child(b.gameObject, "cd", 0f, 0f, -0.1f), 1f, 1f);
		}

		// Intro and outro: a camera with its "back", the first part whose animator plays the theme and
		// switches to scene2, and scene2 whose animator ends the story (introComplete / gameComplete).
		static void Story(string name, string theme, string end)
		{
			Camera cam = MainCamera("Camera");
			GameAssets.Sprite(Child(cam.gameObject, "back", 0f, 0f, 14f), 10.24f, 7.68f);

			GameObject scene1 = Child(null, name, 0f, 0f, 0f);
			GameAssets.Sprite(scene1, 8f, 5f);
			Animator a1 = scene1.AddComponent<Animator>();
			IntroScene s1 = scene1.AddComponent<IntroScene>();
			GameObject scene2 = Child(null, "scene2", 0f, 0f, 0f);
			GameAssets.Sprite(scene2, 8f, 5f);
			Animator a2 = scene2.AddComponent<Animator>();
			scene2.AddComponent<IntroScene>();
			scene2.SetActive(false);
			s1.scene2 = scene2;
			EngineHost.AddAnimatorEvent(a1, 0.1f, "playThemeMusic", GameAssets.Clip(theme));
			EngineHost.AddAnimatorEvent(a1, 0.5f, "playSound", GameAssets.Clip("magic"));
			EngineHost.AddAnimatorEvent(a1, 2f, "changeScene");
			EngineHost.AddAnimatorEvent(a2, 0.3f, "playSoftLoopSound", GameAssets.Clip("wind"));
			EngineHost.AddAnimatorEvent(a2, 2f, end);
		}

		static void Intro()
		{
			Story("intro", "theme", "introComplete");
		}

		static void Outro()
		{
			Story("outro", "outro_theme", "gameComplete");
		}
	}
}
