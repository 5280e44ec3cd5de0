// Stand-in for the game engine's asset types (UnityEngine): Resources (what the host registers),
// TextAsset, ScriptableObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		internal static Dictionary<string, Object> assets = new Dictionary<string, Object>();
		private static Dictionary<string, Object> builtin = new Dictionary<string, Object>();

		/// <summary>
		/// Finds only what the host placed in assets under this exact path, whereas the engine
		/// reads assets from Resources folders in the build.
		/// </summary>
		public static Object Load(string path)
		{
			Object o;
			return assets.TryGetValue(path, out o) && o != null ? o : null;
		}

		// A component type is looked up on a registered GameObject.
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object o = Load(path);
			if(o == null)
			{
				return null;
			}
			if(systemTypeInstance.IsInstanceOfType(o))
			{
				return o;
			}
			GameObject go = o as GameObject;
			if(go != null && typeof(Component).IsAssignableFrom(systemTypeInstance))
			{
				return go.GetComponent(systemTypeInstance);
			}
			return null;
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		// Any name gives an asset of that type (e.g. the built-in font "Arial.ttf").
		public static Object GetBuiltinResource(Type type, string path)
		{
			string key = type.FullName + ":" + path;
			Object o;
			if(!builtin.TryGetValue(key, out o) || o == null)
			{
				// The engine instead logs an error and gives null for a name it does not ship.
				o = (Object)Activator.CreateInstance(type, true);
				o.name = System.IO.Path.GetFileNameWithoutExtension(path);
				builtin[key] = o;
			}
			return o;
		}

		internal static void Reset()
		{
			assets.Clear();
			builtin.Clear();
		}
	}

	public class TextAsset : Object
	{
		internal byte[] m_Bytes = new byte[0];

		public byte[] bytes { get { return (byte[])m_Bytes.Clone(); } }
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject o = (ScriptableObject)Activator.CreateInstance(type, true);
			o.name = string.Empty;
			Runtime.scriptables.Add(o);
			Runtime.Call(o, "Awake");
			Runtime.Call(o, "OnEnable");
			return o;
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}
	}
}
