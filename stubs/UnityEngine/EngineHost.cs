// Host-only members of the engine stand-in (not engine API): they let the host and the tests do the
// engine's part: register scenes, resources and animator events, set screen and input, run frames.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class EngineHost
	{
		// Seconds per frame before timeScale.
		public static float FixedStep = 1f / 60f;

		// What Application.persistentDataPath returns.
		public static string PersistentDataPath { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "engine_persistent");

		// Destroys every object at once and forgets scenes, resources, animator events, the log callback
		// and input; time back to 0, frame step 1/60, timeScale 1, AudioListener.pause false. Until LoadScene or Step the
		// engine is stopped again: objects made meanwhile get Awake/OnEnable then.
		public static void Reset()
		{
			Application.logCallback = null;
			FixedStep = 1f / 60f;
			Runtime.Clear();
			Resources.Reset();
			Time.Reset();
			Input.Reset();
			AudioListener.pause = false;
			Application.loadedLevelName = string.Empty;
			Random.Reseed(0);
		}

		// Scene index = order of registration. The builder makes the scene's objects; their Awake and
		// OnEnable run after it returns, as after loading an engine scene.
		public static void RegisterScene(string name, Action build)
		{
			if(!Runtime.scenes.ContainsKey(name))
			{
				Runtime.sceneOrder.Add(name);
			}
			Runtime.scenes[name] = build;
		}

		// Resources.Load(path) finds it. A GameObject registered here becomes a prefab: an asset outside
		// the scene (never active, no messages, not found by Find/FindObjectOfType, kept over scene loads),
		// for Instantiate to copy. Register every prefab, also those only referenced by fields.
		public static void RegisterResource(string path, Object asset)
		{
			GameObject go = asset as GameObject;
			if(go != null)
			{
				go.transform.root.gameObject.prefab = true;
			}
			Resources.assets[path] = asset;
		}

		// Sends SendMessage(method, arg) (no argument when arg is null) to the animator's object once its
		// time passes `time`.
		public static void AddAnimatorEvent(Animator animator, float time, string method, object arg = null)
		{
			Animator.AnimatorEvent e = new Animator.AnimatorEvent();
			e.time = time;
			e.method = method;
			e.arg = arg;
			animator.events.Add(e);
		}

		public static void SetScreen(int width, int height)
		{
			Screen.w = width;
			Screen.h = height;
		}

		public static Touch MakeTouch(int fingerId, Vector2 position, TouchPhase phase, Vector2 deltaPosition = default(Vector2))
		{
			Touch t = new Touch();
			t.m_FingerId = fingerId;
			t.m_Position = position;
			t.m_Phase = phase;
			t.m_PositionDelta = deltaPosition;
			return t;
		}

		// What Input.touchCount / GetTouch give from the next frame on, until set again.
		public static void SetTouches(params Touch[] touches)
		{
			Input.SetTouches(touches);
		}

		// Bounds size (before scale) for a renderer with no sprite or text.
		public static void SetRendererSize(Renderer renderer, Vector2 size)
		{
			renderer.hasHostSize = true;
			renderer.hostSize = size;
		}

		public static AudioClip MakeClip(string name, float length)
		{
			AudioClip c = new AudioClip();
			c.name = name;
			c.m_Length = length;
			return c;
		}

		// A sprite of that size in world units, centred on its object.
		public static Sprite MakeSprite(string name, float width, float height)
		{
			Sprite s = new Sprite();
			s.name = name;
			s.m_Bounds = new Bounds(Vector3.zero, new Vector3(width, height, 0f));
			return s;
		}

		public static TextAsset MakeTextAsset(string name, byte[] bytes)
		{
			TextAsset t = new TextAsset();
			t.name = name;
			t.m_Bytes = bytes == null ? new byte[0] : (byte[])bytes.Clone();
			return t;
		}

		// Loads now (used once at start): as Application.LoadLevel followed by the end of a frame.
		public static void LoadScene(string name)
		{
			Application.LoadLevel(name);
			Runtime.EndOfFrame();
		}

		// One frame: Start of new behaviours, FixedUpdate (per 0.02 s of game time), Update, coroutines,
		// animator/audio/particle time, LateUpdate, then the end of frame (due destroys, pending LoadLevel).
		public static void Step()
		{
			Runtime.Step();
		}

		public static void RunFrames(int count)
		{
			for(int i = 0; i < count; i++)
			{
				Runtime.Step();
			}
		}

		// Frames until Time.realtimeSinceStartup has advanced by seconds (FixedStep per frame).
		public static void RunSeconds(float seconds)
		{
			RunFrames((int)Math.Ceiling(seconds / FixedStep - 1e-4));
		}

		// Every live GameObject (active or not, prefabs too), in creation order.
		public static IEnumerable<GameObject> AllObjects()
		{
			return Runtime.LiveObjects();
		}
	}
}
