// The engine's part, for the console and for tests: boot (assets, scenes, level files, main_menu), then
// typed commands that run frames, touch named objects through the camera and describe the scene.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Syletix.Controllers;
using Syletix.Utils;
using UnityEngine;

namespace Host
{
	public static class GameHost
	{
		// A finger on the screen: its id, the object it touched and where it is (screen pixels).
		class Finger
		{
			/// <summary>
			/// The lowest id no held finger uses when it goes down (from FreeId), so ids are reused
			/// after a release.
			/// </summary>
			public int id;
			/// <summary>
			/// The name or path exactly as typed; Release finds a held finger by comparing this
			/// string, so release must use the same text that press used.
			/// </summary>
			public string name;
			/// <summary>
			/// Screen pixels, computed once in Begin; a held finger stays on that pixel even if the
			/// object moves.
			/// </summary>
			public Vector2 pos;
		}

		/// <summary>
		/// Fingers left down by press (and by drag while it runs); every frame reports each of them
		/// as Stationary besides the one that changes.
		/// </summary>
		static List<Finger> held = new List<Finger>();
		/// <summary>
		/// Warnings and errors gathered by OnLog between commands; Execute appends them to its
		/// reply and then clears them.
		/// </summary>
		static List<string> log = new List<string>();
		/// <summary>
		/// Display names for GameLevel.can_use by index, so it needs at least as many entries as
		/// can_use has.
		/// </summary>
		static readonly string[] abilities = { "sword", "molot", "shield", "med_pack", "fire_rain", "berserk", "ice_wawes", "lightning" };
		static readonly string[] pause_ids = { "optWindow", "showBuyWindow", "pause_button" };
		/// <summary>
		/// Name prefixes: Show lists a root object as an open window when its name starts with one
		/// of these, so a copy with a suffix on its name still counts.
		/// </summary>
		static readonly string[] windows = { "OptWindow", "win_buy", "win_win", "LossWin", "help_0", "help_1", "help_2" };

		/// <summary>
		/// Clears what an earlier run left in statics, then builds assets before registering scenes
		/// and loading main_menu; the final Step runs main_menu's first frame.
		/// </summary>
		public static void Boot(string saveFolder, int width = 1280, int height = 720)
		{
			// Statics a previous run in this process may have left behind.
			TimePause.resetAllPauses();
			MenuCamera.optWindow = null;
			EngineHost.Reset();
			held.Clear();
			log.Clear();
			// Registered before the assets are built, so warnings from building and the first
			// frame are already collected.
			Application.RegisterLogCallback(OnLog);
			Directory.CreateDirectory(saveFolder);
			EngineHost.PersistentDataPath = System.IO.Path.GetFullPath(saveFolder);
			EngineHost.SetScreen(width, height);
			GameAssets.Build();
			Scenes.Register();
			EngineHost.LoadScene("main_menu");
			EngineHost.Step();
		}

		static void OnLog(string message, string stack, LogType type)
		{
			// Plain log messages are dropped; only warnings, errors, asserts and exceptions reach
			// the reply.
			if(type == LogType.Log)
			{
				return;
			}
			string where = string.Empty;
			// Takes the first stack line that looks like a source location as the " @" suffix; a
			// null or empty stack gives no suffix.
			foreach(string line in (stack ?? string.Empty).Split('\n'))
			{
				if(line.Contains(" in ") || line.Contains(".cs"))
				{
					where = " @" + line.Trim();
					break;
				}
			}
			string entry = type + ": " + message + where;
			// At most 200 entries, with exact repeats dropped, so a warning raised every frame
			// appears once per command.
			if(log.Count < 200 && !log.Contains(entry))
			{
				log.Add(entry);
			}
		}

		public static string Execute(string commandLine)
		{
			// Blank input returns an empty reply without running a frame.
			string[] words = commandLine.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if(words.Length == 0)
			{
				return string.Empty;
			}
			string scene = Application.loadedLevelName;
			string result;
			try
			{
				// A command that throws becomes "error: " plus the message; for example "frames"
				// with no count fails on words[1] and no frame runs.
				result = Run(words);
			}
			catch(Exception e)
			{
				result = "error: " + e.Message;
			}
			StringBuilder sb = new StringBuilder(result);
			// Compares the scene before and after the command, so a tap that loads another level
			// reports "scene changed: main_menu -> ..." under the result.
			if(Application.loadedLevelName != scene)
			{
				sb.Append("\nscene changed: " + scene + " -> " + Application.loadedLevelName);
			}
			foreach(string entry in log)
			{
				sb.Append("\nlog " + entry);
			}
			log.Clear();
			return sb.ToString();
		}

		static string Run(string[] words)
		{
			// Null when only the command word was typed; Resolve then throws an ArgumentException,
			// which Execute turns into an error line.
			string name = words.Length > 1 ? words[1] : null;
			switch(words[0])
			{
				case "frames":
					// Invariant culture, so "0.5" parses the same whatever the machine's locale.
					EngineHost.RunFrames(int.Parse(words[1], CultureInfo.InvariantCulture));
					return "ran " + words[1] + " frames" + Clock();
				case "seconds":
					EngineHost.RunSeconds(float.Parse(words[1], CultureInfo.InvariantCulture));
					return "ran " + words[1] + " s" + Clock();
				case "tap":
					return Tap(name);
				case "press":
					return Press(name);
				case "release":
					return Release(name);
				case "drag":
					return Drag(name, float.Parse(words[2], CultureInfo.InvariantCulture));
				case "show":
					return Show();
				case "quit":
					// Only replies; the caller decides whether to stop reading commands.
					return "bye";
				default:
					return "commands: frames N | seconds S | tap NAME | press NAME | release NAME | drag NAME X | show | quit";
			}
		}

		static string Clock()
		{
			return string.Format(CultureInfo.InvariantCulture, " (scene {0}, real {1:0.00} s, game {2:0.00} s, timeScale {3})",
				Application.loadedLevelName, Time.realtimeSinceStartup, Time.time, Time.timeScale);
		}

		// ---- touches ----

		public static string Path(GameObject go)
		{
			// Builds the root-first path, e.g. "btn" under "fx_scroll" under "OptWindow" gives
			// "OptWindow/fx_scroll/btn".
			string p = go.name;
			for(Transform t = go.transform.parent; t != null; t = t.parent)
			{
				p = t.gameObject.name + "/" + p;
			}
			return p;
		}

		// By name or path among active objects (a path may also be the end of an object's full path).
		static GameObject Resolve(string name)
		{
			if(string.IsNullOrEmpty(name))
			{
				throw new ArgumentException("no object named");
			}
			GameObject go = GameObject.Find(name);
			if(go != null)
			{
				return go;
			}
			// Falls back to matching the whole path or its tail, so "fx_scroll/btn" finds
			// "OptWindow/fx_scroll/btn"; when several objects match, the first in AllObjects order
			// wins.
			foreach(GameObject g in EngineHost.AllObjects())
			{
				if(g.activeInHierarchy && (Path(g) == name || Path(g).EndsWith("/" + name)))
				{
					return g;
				}
			}
			throw new ArgumentException("no active object " + name);
		}

		// Touches are turned into world points by the TouchController's camera, so that camera is the
		// one that sees the objects it delivers to.
		static Camera TouchCamera()
		{
			if(TouchController.current != null && TouchController.current.current_camera != null)
			{
				return TouchController.current.current_camera;
			}
			return Camera.main ?? Camera.current;
		}

		static Vector3 WorldPoint(GameObject go)
		{
			BoxCollider2D box = go.GetComponent<BoxCollider2D>();
			// The centre of the box collider, where the tap is most likely to hit it, rather than
			// the transform's pivot.
			return box != null ? go.transform.TransformPoint(box.offset) : go.transform.position;
		}

		static Vector2 ScreenPoint(Vector3 world)
		{
			Camera cam = TouchCamera();
			if(cam == null)
			{
				throw new InvalidOperationException("no camera");
			}
			return cam.WorldToScreenPoint(world);
		}

		// What the touch at this screen point lands on.
		static string HitAt(Vector2 screen)
		{
			Vector3 w = TouchCamera().ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0f));
			Collider2D c = Physics2D.OverlapPoint(new Vector2(w.x, w.y));
			return c == null ? "nothing" : Path(c.gameObject);
		}

		static int FreeId()
		{
			// Counts up from 0 past ids in use: with fingers 0 and 2 held, the new finger gets 1.
			int id = 0;
			while(held.Exists(delegate(Finger f) { return f.id == id; }))
			{
				id++;
			}
			return id;
		}

		// Sets this frame's touches (held fingers stay Stationary) and runs the frame; afterwards only
		// the held fingers stay on the screen, Stationary, for the frames that follow.
		static void Frame(Finger active, TouchPhase phase, Vector2 delta)
		{
			// Between the two SetTouches calls exactly one frame sees the active finger in its
			// given phase.
			SetTouches(active, phase, delta);
			EngineHost.Step();
			SetTouches(null, TouchPhase.Stationary, Vector2.zero);
		}

		static void SetTouches(Finger active, TouchPhase phase, Vector2 delta)
		{
			List<Touch> touches = new List<Touch>();
			foreach(Finger f in held)
			{
				if(f != active)
				{
					// The active finger is skipped here, so a finger already in held is reported
					// once, with its own phase.
					touches.Add(EngineHost.MakeTouch(f.id, f.pos, TouchPhase.Stationary));
				}
			}
			if(active != null)
			{
				touches.Add(EngineHost.MakeTouch(active.id, active.pos, phase, delta));
			}
			EngineHost.SetTouches(touches.ToArray());
		}

		static Finger Begin(string name)
		{
			GameObject go = Resolve(name);
			Finger f = new Finger();
			f.id = FreeId();
			f.name = name;
			f.pos = ScreenPoint(WorldPoint(go));
			return f;
		}

		static string Describe(Finger f, string what)
		{
			return string.Format(CultureInfo.InvariantCulture, "{0} {1}: finger {2} at ({3:0}, {4:0}) px on {5}", what, f.name, f.id, f.pos.x, f.pos.y, HitAt(f.pos));
		}

		// Began, then Ended on the same spot: the TouchController sends began, tap, ended, leave.
		static string Tap(string name)
		{
			Finger f = Begin(name);
			string s = Describe(f, "tap");
			// Three frames: Began, Ended, then one with only the held fingers, so the
			// TouchController also sees the finger leave.
			Frame(f, TouchPhase.Began, Vector2.zero);
			Frame(f, TouchPhase.Ended, Vector2.zero);
			Frame(null, TouchPhase.Canceled, Vector2.zero);
			return s + Clock();
		}

		// Began, then held (Stationary every frame) until release.
		static string Press(string name)
		{
			Finger f = Begin(name);
			string s = Describe(f, "press");
			// Added before its Began frame; it is left Stationary on every later frame until
			// release.
			held.Add(f);
			Frame(f, TouchPhase.Began, Vector2.zero);
			return s + " (held)" + Clock();
		}

		static string Release(string name)
		{
			Finger f = held.Find(delegate(Finger h) { return h.name == name; });
			if(f == null)
			{
				return "nothing held on " + name;
			}
			string s = Describe(f, "release");
			// Removed before the Ended frame, so the frame after it no longer reports the finger
			// as Stationary.
			held.Remove(f);
			Frame(f, TouchPhase.Ended, Vector2.zero);
			Frame(null, TouchPhase.Canceled, Vector2.zero);
			return s + Clock();
		}

		// Began on the object, moved over ten frames to world x (same height), ended there.
		static string Drag(string name, float x)
		{
			Finger f = Begin(name);
			Vector3 start = WorldPoint(Resolve(name));
			string s = Describe(f, "drag");
			held.Add(f);
			Frame(f, TouchPhase.Began, Vector2.zero);
			for(int i = 1; i <= 10; i++)
			{
				Vector2 last = f.pos;
				// Linear steps in world x at the start height: from x 0 to 3, step 5 puts the
				// finger at x 1.5; the delta is the change in pixels since the last frame.
				f.pos = ScreenPoint(new Vector3(start.x + (x - start.x) * i / 10f, start.y, start.z));
				Frame(f, TouchPhase.Moved, f.pos - last);
			}
			held.Remove(f);
			Frame(f, TouchPhase.Ended, Vector2.zero);
			Frame(null, TouchPhase.Canceled, Vector2.zero);
			// HitAt runs after the drag ends, so it names what is under the final point now, not
			// at the start.
			return s + string.Format(CultureInfo.InvariantCulture, ", to x {0:0.00} on {1}", x, HitAt(f.pos)) + Clock();
		}

		// ---- show ----

		static string Show()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat(CultureInfo.InvariantCulture, "scene {0}: real {1:0.00} s, game {2:0.00} s, timeScale {3}",
				Application.loadedLevelName, Time.realtimeSinceStartup, Time.time, Time.timeScale);
			List<string> on = new List<string>();
			for(int i = 0; i < GameLevel.can_use.Length; i++)
			{
				if(GameLevel.can_use[i])
				{
					on.Add(abilities[i]);
				}
			}
			sb.AppendFormat(CultureInfo.InvariantCulture, "\nlevel {0} (done {1}), gems {2:0.00}, abilities: {3}; sword {4}, molot {5}, armor {6}, weapon {7}",
				GameLevel.level, GameLevel.level_done, GameLevel.diamonds, string.Join(" ", on), GameLevel.sword, GameLevel.molot, GameLevel.armor, GameLevel.weap_type == 0 ? "sword" : "molot");
			sb.AppendFormat(CultureInfo.InvariantCulture, "\nvolumes fx {0:0.00} music {1:0.00}; twit {2}, fb {3}, paid {4}",
				GameLevel.snd_fx_vol.Value, GameLevel.music_vol.Value, GameLevel.twit_done, GameLevel.fb_done, GameLevel.was_pay);
			List<string> pauses = new List<string>();
			foreach(string id in pause_ids)
			{
				if(TimePause.getPauseFromID(id))
				{
					pauses.Add(id);
				}
			}
			// Only the ids in pause_ids are checked; other active pause ids are not listed.
			sb.Append("\npauses: " + (pauses.Count == 0 ? "none" : string.Join(" ", pauses)) + (AudioListener.pause ? " (sound paused)" : string.Empty));
			if(held.Count > 0)
			{
				sb.Append("\nheld: " + string.Join(" ", held.ConvertAll(delegate(Finger f) { return f.name; })));
			}

			List<string> open = new List<string>(), objects = new List<string>(), texts = new List<string>(), sounds = new List<string>();
			foreach(GameObject go in EngineHost.AllObjects())
			{
				if(!go.activeInHierarchy)
				{
					continue;
				}
				string path = Path(go);
				objects.Add(path);
				// Only root objects count, so a child whose name starts with a window name is not
				// listed as open.
				if(go.transform.parent == null && Array.Exists(windows, delegate(string w) { return go.name.StartsWith(w); }))
				{
					open.Add(go.name);
				}
				TextMesh tm = go.GetComponent<TextMesh>();
				if(tm != null && !string.IsNullOrEmpty(tm.text))
				{
					texts.Add(path + " \"" + tm.text.Replace("\n", "\\n") + "\"");
				}
				AudioSource au = go.GetComponent<AudioSource>();
				// Only playing sources with a clip are listed, with position and length in
				// seconds.
				if(au != null && au.isPlaying && au.clip != null)
				{
					sounds.Add(string.Format(CultureInfo.InvariantCulture, "{0}{1} {2:0.0}/{3:0.0}s vol {4:0.00}", au.clip.name, au.loop ? " (loop)" : string.Empty, au.time, au.clip.length, au.volume));
				}
			}
			sb.Append("\nwindows: " + (open.Count == 0 ? "none" : string.Join(", ", open)));
			sb.Append("\npersons:");
			foreach(SpinePerson p in UnityEngine.Object.FindObjectsOfType<SpinePerson>())
			{
				// Track 0's current animation, or "-" when the person has no animation state.
				Spine.Animation anim = p.spine_anim != null && p.spine_anim.state != null ? p.spine_anim.state.CurrentAnimation(0) : null;
				sb.AppendFormat(CultureInfo.InvariantCulture, "\n  {0} logic {1} group {2} state {3}{4} hp {5:0.#}/{6:0.#} x {7:0.00} anim {8}",
					Path(p.gameObject), p.logic_type, p.game_group, p.anim_state == string.Empty ? "-" : p.anim_state, p.dead ? " dead" : string.Empty,
					p.health, p.max_health, p.transform.position.x, anim == null ? "-" : anim.Name);
			}
			sb.Append("\ntexts: " + string.Join("; ", texts));
			sb.Append("\nsounds: " + (sounds.Count == 0 ? "none" : string.Join("; ", sounds)));
			sb.Append("\nobjects: " + string.Join(", ", objects));
			return sb.ToString();
		}
	}
}
