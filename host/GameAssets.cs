// The assets of the engine's project folder, made in code: audio clips, placeholder sprites, prefabs
// (windows, effects, projectiles, the level skin), the persons with their skeletons, and the level files.
using System.Collections.Generic;
using System.Reflection;
using Syletix.Controllers;
using Syletix.LocalData;
using Syletix.Text;
using UnityEngine;

namespace Host
{
	public static class GameAssets
	{
		public static Dictionary<string, AudioClip> clips;
		public static Font font;
		public static SpinePerson player;
		public static FireRain fire_rain;
		public static GameObject tourch_fx;
		public static tk2dSpriteAnimator lightning;
		public static GameObject ice_wawes;
		public static GameObject freeze_fx;
		public static SpinePerson berserk_fx;
		public static List<string> levels_name;

		// Skeleton animations every person has, by index (anim_ind), with their lengths in seconds; the
		// first twelve are also the animation groups, in the same order.
		static readonly string[] anim_names = { "run", "stop", "stay", "attack", "pain", "die", "victory", "dance", "med", "rise", "summon", "jerk",
			"st_1", "st_2", "st_3", "st_4", "st_5", "st_6", "st_7", "st_8", "st_9", "attack_sword", "attack_molot" };
		static readonly float[] anim_lengths = { 0.8f, 0.3f, 1f, 0.6f, 0.4f, 0.8f, 1f, 1.2f, 0.6f, 1f, 1f, 0.8f,
			1.5f, 1.6f, 1.7f, 1.8f, 1.9f, 2f, 2.1f, 2.2f, 2.3f, 0.5f, 0.7f };
		static readonly string[] weapon_names = { "sword1", "sword2", "sword3", "sword4", "sword5", "molot1", "molot2", "molot3", "molot4", "molot5" };

		public static AudioClip Clip(string name)
		{
			return clips[name];
		}

		// Everything Resources.Load finds and every prefab a field refers to; called once per boot, before
		// the first scene.
		public static void Build()
		{
			font = new Font();
			font.name = "Arial";
			clips = new Dictionary<string, AudioClip>();
			string[] names = { "menu", "calm0", "calm1", "battle2", "battle3", "end_battle", "theme", "outro_theme", "wind", "swing", "hit", "step",
				"thunder", "prize", "win", "loss", "spawn", "fireball", "button", "magic", "shield" };
			// The four level clips run in parallel (LevelMusic switches at the same offset): one length.
			float[] lengths = { 24f, 16f, 16f, 16f, 16f, 3f, 14f, 14f, 5f, 0.4f, 0.3f, 0.2f, 1.2f, 1.5f, 2f, 2f, 0.6f, 0.8f, 0.2f, 1f, 0.5f };
			for(int i = 0; i < names.Length; i++)
			{
				clips[names[i]] = EngineHost.MakeClip(names[i], lengths[i]);
			}
			Texture2D twit_image = new Texture2D(64, 64);
			twit_image.name = "twit_image";
			EngineHost.RegisterResource("twit_image", twit_image);

			BuildWindows();
			BuildEffects();
			BuildPersons();
			BuildSkin();
			BuildLevels();
		}

		// ---- small builders the scenes use too ----

		public static GameObject Child(GameObject parent, string name, float x, float y, float z)
		{
			GameObject go = new GameObject(name);
			if(parent != null)
			{
				go.transform.parent = parent.transform;
			}
			go.transform.localPosition = new Vector3(x, y, z);
			return go;
		}

		public static SpriteRenderer Sprite(GameObject go, float w, float h)
		{
			SpriteRenderer r = go.AddComponent<SpriteRenderer>();
			r.sprite = EngineHost.MakeSprite(go.name, w, h);
			return r;
		}

		public static BoxCollider2D Box(GameObject go, float w, float h)
		{
			BoxCollider2D b = go.AddComponent<BoxCollider2D>();
			b.size = new Vector2(w, h);
			return b;
		}

		// A tappable sprite with a script that gets the touch messages.
		public static T Button<T>(GameObject parent, string name, float x, float y, float w, float h) where T : Component
		{
			GameObject go = Child(parent, name, x, y, -0.5f);
			Sprite(go, w, h);
			Box(go, w, h);
			return go.AddComponent<T>();
		}

		public static TextAreaMesh Text(GameObject parent, string name, float x, float y, float size)
		{
			GameObject go = Child(parent, name, x, y, -0.1f);
			go.AddComponent<MeshRenderer>();
			TextMesh tm = go.AddComponent<TextMesh>();
			tm.font = font;
			tm.characterSize = size;
			tm.anchor = TextAnchor.MiddleCenter;
			return go.AddComponent<TextAreaMesh>();
		}

		// A prefab: an asset outside the scene that Instantiate copies.
		static GameObject Prefab(string path, GameObject go)
		{
			EngineHost.RegisterResource(path, go);
			return go;
		}

		static ParticleSystem Fx(string name, float duration, bool loop)
		{
			GameObject go = new GameObject(name);
			ParticleSystem ps = go.AddComponent<ParticleSystem>();
			ps.duration = duration;
			ps.loop = loop;
			Prefab("fx/" + name, go);
			return ps;
		}

		// ---- windows ----

		// A full-screen window: a backing collider that catches taps, its buttons in front of it.
		static GameObject Window(string name)
		{
			GameObject go = Child(null, name, 0f, 0f, -7f);
			Sprite(go, 10.24f, 7.68f);
			Box(go, 10.24f, 7.68f);
			return go;
		}

		// The window's "animation": a person that plays once when the window opens.
		static void WindowAnimation(GameObject window)
		{
			SpinePerson p = MakePerson("animation", 0, 1f, null, null);
			p.transform.parent = window.transform;
			p.transform.localPosition = new Vector3(0f, 1.5f, -0.2f);
		}

		static void BuildWindows()
		{
			// Options: the two volume sliders (a "btn" knob each) and close_opt.
			GameObject opt = Window("OptWindow");
			foreach(string s in new string[] { "fx_scroll", "mus_scroll" })
			{
				OptScrollButton sb = Button<OptScrollButton>(opt, s, 0f, s == "fx_scroll" ? 1f : -0.5f, 2.4f, 0.6f);
				sb.scroll_limit = 1f;
				Sprite(Child(sb.gameObject, "btn", 0f, 0f, -0.1f), 0.4f, 0.4f);
			}
			Button<BuyButton>(opt, "close_opt", 3.5f, 2.6f, 0.8f, 0.8f);
			Prefab("OptWindow", opt);

			// Shop: three gem packs (each with its BuyUtil), sharing for gems, the prize mark, close, and
			// the block_screen shown while a purchase or share is under way.
			GameObject buy = Window("win_buy");
			GameObject block = Child(buy, "block_screen", 0f, 0f, -1f);
			Sprite(block, 10.24f, 7.68f).enabled = false;
			Box(block, 10.24f, 7.68f).enabled = false;
			string[] packs = { "buy30", "buy45", "buy60" };
			for(int i = 0; i < packs.Length; i++)
			{
				BuyButton b = Button<BuyButton>(buy, packs[i], -3f + 3f * i, 0.5f, 2f, 1.2f);
				Child(b.gameObject, "BuyUtil", 0f, 0f, 0f).AddComponent<BuyUtil>();
			}
			BuyButton twit = Button<BuyButton>(buy, "twit", -1.2f, -2f, 1f, 1f);
			twit.renderer.enabled = false;
			Child(twit.gameObject, "TwitUtil", 0f, 0f, 0f).AddComponent<TwitTest>();
			BuyButton fb = Button<BuyButton>(buy, "fb", 1.2f, -2f, 1f, 1f);
			fb.renderer.enabled = false;
			Child(fb.gameObject, "FBUtil", 0f, 0f, 0f).AddComponent<FBTest>();
			GameObject prize = Child(buy, "prize", 3f, -2f, -0.5f);
			Sprite(prize, 1f, 1f).enabled = false;
			Button<BuyButton>(buy, "close", 4.2f, 3f, 0.8f, 0.8f);
			Prefab("win_buy", buy);

			GameObject win = Window("win_win");
			WindowAnimation(win);
			Button<BuyButton>(win, "play_next", 2.5f, -2f, 1.6f, 1f);
			Button<BuyButton>(win, "replay", 0f, -2f, 1.6f, 1f);
			Button<BuyButton>(win, "home", -2.5f, -2f, 1.6f, 1f);
			Prefab("win_win", win);

			GameObject loss = Window("LossWin");
			WindowAnimation(loss);
			Button<BuyButton>(loss, "liveup", 2.5f, -2f, 1.6f, 1f);
			Button<BuyButton>(loss, "replay", 0f, -2f, 1.6f, 1f);
			Button<BuyButton>(loss, "home", -2.5f, -2f, 1.6f, 1f);
			Prefab("LossWin", loss);

			for(int i = 0; i < 3; i++)
			{
				GameObject help = Window("help_" + i);
				Text(help, "time_count", 4f, 3f, 0.1f);
				Prefab("help_" + i, help);
			}
		}

		// ---- effects and projectiles ----

		// The freeze block: "ice1" (tall) and "ice2" (wide) are scaled over the frozen person.
		static ParticleSystem Freeze()
		{
			ParticleSystem ps = Fx("freeze", 1f, false);
			Sprite(Child(ps.gameObject, "ice1", 0f, 0f, 0f), 1f, 2f);
			Sprite(Child(ps.gameObject, "ice2", 0f, 0f, 0f), 2f, 1f);
			return ps;
		}

		// A projectile: FireBall (or IceBall, ArrowBullet) with its trail particles, its "sprite" and a light.
		static ParticleSystem Ball<T>(string name, float speed, float damage, ParticleSystem attack) where T : FireBall
		{
			GameObject go = new GameObject(name);
			ParticleSystem trail = go.AddComponent<ParticleSystem>();
			T b = go.AddComponent<T>();
			b.sprite = Child(go, "sprite", 0f, 0f, 0f);
			Sprite(b.sprite, 0.5f, 0.3f);
			GameObject light = Child(go, "light", 0f, 0f, 0f);
			b.light_sprite = light.AddComponent<LightSprite>();
			b.light_sprite.sprites.Add(light.AddComponent<tk2dSprite>());
			b.explosion_pref = Fx(name + "_explosion", 0.5f, false);
			b.attack_effect = attack;
			b.sound = Clip("fireball");
			b.speedX = speed;
			b.fight_power = 0.3f;
			b.fight_damage = damage;
			Prefab("projectiles/" + name, go);
			return trail;
		}

		static ParticleSystem fireball, iceball, arrow, freeze, hit, burn, spark, slow, poison, puff;
		static SpinePerson shield, dust, rip, smoke;
		static tk2dSprite shadow;

		static void BuildEffects()
		{
			hit = Fx("hit", 0.3f, false);
			burn = Fx("burn", 1f, false);
			spark = Fx("spark", 0.4f, false);
			slow = Fx("slow", 1f, true);
			poison = Fx("Poison", 1f, true);
			puff = Fx("summon_puff", 0.5f, false);
			freeze = Freeze();
			fireball = Ball<FireBall>("fireball", -5f, 2f, burn);
			iceball = Ball<IceBall>("iceball", -5f, 1f, freeze);
			iceball.GetComponent<IceBall>().freeze_time = 1.5f;
			arrow = Ball<ArrowBullet>("arrow", -7f, 2f, hit);

			GameObject sh = new GameObject("shadow");
			Sprite(sh, 1.2f, 0.3f);
			shadow = sh.AddComponent<tk2dSprite>();
			Prefab("fx/shadow", sh);

			// Fire rain, torch on burning enemies, storm lightning, ice waves, freeze, berserk aura.
			GameObject rain = new GameObject("fire_rain");
			rain.transform.position = new Vector3(0f, 2f, 3f);
			rain.AddComponent<ParticleSystem>().duration = 3f;
			fire_rain = rain.AddComponent<FireRain>();
			Prefab("fx/fire_rain", rain);
			tourch_fx = Fx("Torch", 1f, true).gameObject;
			GameObject storm = new GameObject("lightning");
			storm.transform.position = new Vector3(0f, 0f, 3f);
			Sprite(storm, 0.6f, 6f);
			lightning = storm.AddComponent<tk2dSpriteAnimator>();
			storm.AddComponent<lightning_ps>().sound_fx = Clip("thunder");
			Prefab("fx/lightning", storm);
			ParticleSystem waves = Fx("ice_wawes", 3f, false);
			waves.transform.position = new Vector3(0f, -1.5f, 3f);
			ice_wawes = waves.gameObject;
			freeze_fx = Fx("freeze_fx", 1f, true).gameObject;
		}

		// ---- persons ----

		static Spine.SkeletonData Skeleton(string bone, string[] slots)
		{
			Spine.SkeletonData data = new Spine.SkeletonData();
			Spine.BoneData root = new Spine.BoneData("root", null);
			data.Bones.Add(root);
			Spine.Skin skin = new Spine.Skin("default");
			if(bone != null)
			{
				Spine.BoneData b = new Spine.BoneData(bone, root) { x = 0.3f, y = 1f };
				data.Bones.Add(b);
				for(int i = 0; i < slots.Length; i++)
				{
					data.Slots.Add(new Spine.SlotData(slots[i], b));
					skin.AddAttachment(i, slots[i], new Spine.RegionAttachment(slots[i]) { width = 1f, height = 0.3f });
				}
			}
			data.Skins.Add(skin);
			for(int i = 0; i < anim_names.Length; i++)
			{
				data.animations.Add(new Spine.Animation(anim_names[i], anim_lengths[i]));
			}
			return data;
		}

		// A person: its skeleton, one animation group per action, one strike, body and strike boxes at
		// its feet, a shadow. Scene persons (menu hero) use it too; prefabs are registered by the caller.
		public static SpinePerson MakePerson(string name, int logic, float health, string bone, string[] slots)
		{
			GameObject go = new GameObject(name);
			EngineHost.SetRendererSize(go.AddComponent<MeshRenderer>(), new Vector2(1.2f, 2.2f));
			SkeletonDataAsset asset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
			asset.name = name + "_SkeletonData";
			asset.skeletonData = Skeleton(bone, slots);
			SkeletonAnimation sa = go.AddComponent<SkeletonAnimation>();
			sa.skeletonDataAsset = asset;
			SpinePerson p = go.AddComponent<SpinePerson>();
			p.spine_anim = sa;
			p.logic_type = logic;
			p.health = p.max_health = health;
			p.light_prefabs = new List<SpinePersonEffect>();
			p.weapons = new List<SpinePersonWeapon>();
			p.anim_groups = new List<SpinePersonAnimGroup>();
			for(int g = 0; g < 12; g++)
			{
				SpinePersonAnimGroup group = new SpinePersonAnimGroup();
				group.name = anim_names[g];
				SpinePersonAnimation a = group.anim_list[0];
				a.anim_ind = g;
				a.anim_name = anim_names[g];
				a.time_event = anim_lengths[g] * 0.5f;
				a.event_len = 0.1f;
				p.anim_groups.Add(group);
			}
			p.run1_anim_id = 0;
			p.stop1_anim_id = 1;
			p.stay1_anim_id = 2;
			p.pain1_anim_id = 4;
			p.die1_anim_id = 5;
			p.victory1_anim_id = 6;
			p.dance_anim_id = 7;
			p.med1_anim_id = 8;
			p.rise1_anim_id = 9;
			p.summon_anim_id = 10;
			p.jerk_anim_id = 11;
			p.strikes = new List<StrikeData> { new StrikeData { strike_speed = 1.5f, strike_power = 0.2f, strike_damage = 2, strike_group_id = 3 } };
			p.body_rect = new Rect(-0.5f, 0f, 1f, 2f);
			p.strike_rect = new Rect(-0.5f, 0.2f, 1f, 1.6f);
			p.fx_rect = new Rect(-0.6f, 0f, 1.2f, 2f);
			p.pos_x = 1150f;
			p.speedX = -3f;
			p.shadow_prefab = shadow;
			p.shadow_pos = new Vector3(0f, 0.02f, 0.1f);
			p.shadow_scale = Vector3.one;
			p.init_sound = clips["spawn"];
			p.anim_groups[3].anim_list[0].sound = clips["swing"];
			return p;
		}

		// An effect person that only plays its "run" group (shield bubble, dust, grave, smoke, aura).
		static SpinePerson EffectPerson(string name)
		{
			SpinePerson p = MakePerson(name, 0, 1f, null, null);
			p.shadow_prefab = null;
			p.init_sound = null;
			Prefab("persons/" + name, p.gameObject);
			return p;
		}

		static SpinePerson Enemy(string name, int logic, float health)
		{
			SpinePerson p = MakePerson(name, logic, health, null, null);
			p.rip = rip;
			p.attack_effect = hit;
			Prefab("persons/" + name, p.gameObject);
			Res(name, p);
			return p;
		}

		// The Persons/NAME asset that names the prefab a level spawns.
		static void Res(string name, SpinePerson prefab)
		{
			PersRes res = ScriptableObject.CreateInstance<PersRes>();
			res.name = name;
			res.prefab = prefab;
			EngineHost.RegisterResource("Persons/" + name, res);
		}

		static SummonerData Summon(float after, SpinePerson[] bots, float to_battle_time)
		{
			SummonerData s = new SummonerData();
			s.event_time = after;
			s.to_battle_time = to_battle_time;
			for(int i = 0; i < bots.Length; i++)
			{
				s.summoned.Add(bots[i]);
				s.summon_time.Add(0.5f + i);
				s.die_event.Add(false);
				s.health_event.Add(0.5f);
			}
			return s;
		}

		// The hero (with armors 1..5 as whole prefabs of their own) and one enemy of every logic type.
		static void BuildPersons()
		{
			shield = EffectPerson("shield");
			dust = EffectPerson("dust");
			rip = EffectPerson("rip");
			smoke = EffectPerson("smoke");
			berserk_fx = EffectPerson("berserk");

			player = Hero("hero");
			player.armors.Add(player);
			for(int i = 1; i <= 5; i++)
			{
				player.armors.Add(Hero("hero_armor" + i));
			}
			Res("hero", player);

			SpinePerson goblin = Enemy("goblin", 2, 6f);
			SpinePerson boar = Enemy("boar", 4, 8f);
			boar.edit_first_do_x = 800f;
			boar.jerk_wait = 0.5f;
			boar.jerk_speed = 8f;
			boar.jerk_damage = 3;
			SpinePerson shaman = Enemy("shaman", 5, 8f);
			shaman.edit_first_do_x = 850f;
			shaman.alt_effect = puff;
			shaman.summon.Add(Summon(1f, new SpinePerson[] { goblin, goblin }, 3f));
			SpinePerson knight = Enemy("knight", 6, 10f);
			knight.shield_prefab = shield;
			knight.shield_time = 3f;
			knight.shield_absorp = 0.5f;
			SpinePerson totem = Enemy("totem", 7, 5f);
			totem.attack_effect = fireball;
			totem.wait_for_die = 8f;
			totem.pos_x = 950f;
			totem.strikes[0].strike_speed = 2.5f;
			SpinePerson wizard = Enemy("wizard", 8, 6f);
			wizard.alt_effect = iceball;
			SpinePerson hunter = Enemy("hunter", 9, 6f);
			hunter.alt_effect = arrow;
			hunter.jerk_speed = 2f;
			hunter.jerk_damage = 2;
			hunter.jerk_power = 0.2f;
			hunter.summon.Add(Summon(5f, new SpinePerson[] { goblin }, 1f));
			SpinePerson warlock = Enemy("warlock", 10, 6f);
			warlock.alt_effect = poison;
			warlock.pois_time = 3f;
			warlock.pois_int = 1f;
			warlock.pois_damage = 1;
			warlock.jerk_damage = 2;
			warlock.jerk_power = 0.3f;
			SpinePerson rogue = Enemy("rogue", 11, 6f);
			rogue.spine_effect = smoke;
			rogue.jerk_wait = 1f;
			rogue.jerk_damage = 4;

			// The prize box: a "bone_icon" bone with one image slot per PrizeBoxTypes name.
			string[] icons = System.Enum.GetNames(typeof(PrizeBoxTypes));
			SpinePerson box = MakePerson("prize_box", (int)BotLogic.BotType.Prize, 1f, "bone_icon", icons);
			box.init_sound = clips["prize"];
			Prefab("persons/prize_box", box.gameObject);
			Res("prize_box", box);
		}

		// The player: ten weapons on the "sword_r" bone (five swords, five hammers), medicine, shield.
		static SpinePerson Hero(string name)
		{
			SpinePerson p = MakePerson(name, 0, 30f, "sword_r", weapon_names);
			p.pos_x = 300f;
			p.speedX = 1f;
			p.anim_speed = 1f;
			p.init_sound = null;
			p.body_rect = new Rect(-0.5f, 0f, 1f, 2f);
			p.strike_rect = new Rect(-0.5f, 0.2f, 1.5f, 1.6f);
			p.strikes[0] = new StrikeData { strike_speed = 0.3f, strike_power = 0.1f, strike_damage = 1, strike_group_id = 3 };
			p.med_speed = 8f;
			p.med_pow = 10f;
			p.shield_speed = 8f;
			p.shield_time = 3f;
			p.shield_absorp = 0.7f;
			p.shield_prefab = shield;
			p.dust_prefab = dust;
			p.rip = rip;
			p.attack_effect = hit;
			p.walk_sound = clips["step"];
			p.walk_snd_time = 0.4f;
			for(int i = 0; i < weapon_names.Length; i++)
			{
				SpinePersonWeapon w = new SpinePersonWeapon();
				w.type = i < 5 ? 0 : 1;
				w.name = weapon_names[i];
				w.anim_ind = i < 5 ? 21 : 22;
				w.anim_name = i < 5 ? "attack_sword" : "attack_molot";
				w.damage = 2 + i % 5;
				w.power = i < 5 ? 0.05f : 0.15f;
				w.speed = i < 5 ? 0.5f : 0.9f;
				w.combo_num = 3;
				w.combo_fx1 = i < 5 ? burn.gameObject : slow.gameObject;
				w.combo_fx2 = i < 5 ? spark.gameObject : freeze.gameObject;
				w.combo_dmg2 = i < 5 ? 3f : 1.5f;
				p.weapons.Add(w);
			}
			Prefab("persons/" + name, p.gameObject);
			return p;
		}

		// ---- level skin ----

		// The skin: a background and the "ground" layer of four 8-wide tiles that LayerAnimator recycles.
		static void BuildSkin()
		{
			GameObject skin = new GameObject("forest");
			skin.transform.position = new Vector3(0f, 0f, 6f);
			Sprite(Child(skin, "back", 0f, 0f, 2f), 20f, 8f);
			GameObject ground = Child(skin, "ground", 0f, -3f, 0f);
			LayerAnimator la = ground.AddComponent<LayerAnimator>();
			la.speedX = -3f;
			for(int i = 0; i < 4; i++)
			{
				GameObject tile = Child(ground, "tile" + i, -12f + 8f * i, 0f, 0f);
				Sprite(tile, 8f, 2f);
				la.tiles.Add(new TileData { size = new Vector3(8f, 2f, 0f), pos = new Vector3(-4f, 0f, 0f), prefab = tile });
				la.game_objects.Add(tile);
				la.game_objects_id.Add(i);
			}
			Prefab("skins/forest", skin);
		}

		// ---- level files ----

		// Written through StorageDataLite and StorageDataLoader with the key Levels reads them with; level
		// a holds enemies of logic 2, 4, 6 and a fire-rain prize box, level b those of 5, 7, 8, 9, 10, 11
		// and two prize boxes (elixir, hammer). Levels 0..70 alternate between them (play_next
		// after level 69 loads level 70 before the outro).
		static void BuildLevels()
		{
			Level("level_a",
				new object[] { 1f, "prize_box", 0.5f, (int)PrizeTypes.FireRain, "goblin", 3f, 0 },
				new object[] { 2f, "boar", 0.5f, 0, "knight", 1.5f, 0 });
			Level("level_b",
				new object[] { 1f, "prize_box", 0.5f, (int)PrizeTypes.Elixir, "wizard", 3f, 0, "totem", 1f, 0 },
				new object[] { 2f, "prize_box", 0.5f, (int)PrizeTypes.Sword2, "hunter", 3f, 0, "warlock", 1.5f, 0 },
				new object[] { 2f, "prize_box", 0.5f, (int)PrizeTypes.Molot1, "rogue", 3f, 0, "shaman", 1f, 0 },
				new object[] { 2f, "prize_box", 0.5f, (int)PrizeTypes.Armor1, "goblin", 3f, 0 });
			levels_name = new List<string>();
			for(int i = 0; i <= 70; i++)
			{
				levels_name.Add(i % 2 == 0 ? "levels/level_a" : "levels/level_b");
			}
		}

		// Each stage: its wait, then (person asset, wait, prize id) per person.
		static void Level(string name, params object[][] stages)
		{
			StorageDataLite data = new StorageDataLite();
			for(int i = 0; i < stages.Length; i++)
			{
				string pref = "st" + i + "_";
				data.setValue(pref + "var3", (float)stages[i][0]);
				data.setValue(pref + "var1", 0);
				data.setValue(pref + "var2", 0);
				for(int j = 0; j * 3 + 1 < stages[i].Length; j++)
				{
					string pers_pref = pref + "ps" + j + "_";
					data.setValue(pers_pref + "var10", (string)stages[i][j * 3 + 1]);
					data.setValue(pers_pref + "var2", (float)stages[i][j * 3 + 2]);
					data.setValue(pers_pref + "var5", (int)stages[i][j * 3 + 3]);
				}
			}
			data.setValue("level_skin", "skins/forest");
			data.setValue("fight_mus", 1);
			data.setValue("prizes_test", new int[0]);
			RegisterLevel(name, data);
		}

		// Registers the store as the level file levels/NAME, encrypted with the key Levels reads it with.
		public static void RegisterLevel(string name, StorageDataLite data)
		{
			data.prepareToSerialize();
			byte[] key = (byte[])typeof(Levels).GetField("level_key", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			EngineHost.RegisterResource("levels/" + name, EngineHost.MakeTextAsset(name, StorageDataLoader.SaveToBytes(data, true, key)));
		}
	}
}
