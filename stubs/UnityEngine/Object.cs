// Stand-in for the game engine's Object (UnityEngine): the base of every engine object, with lifetime,
// Instantiate, Destroy and the "destroyed object equals null" rule.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized]
		internal bool destroyed;
		[NonSerialized]
		internal bool dying;
		[NonSerialized]
		internal long serial = Runtime.NextSerial();
		[NonSerialized]
		private string objectName = string.Empty;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public HideFlags hideFlags { get; set; }

		// A destroyed object (or a missing one) is null and false.
		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if(an || bn)
			{
				return an && bn;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			if(other == null)
			{
				return IsNull(this);
			}
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return serial.GetHashCode();
		}

		internal static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.destroyed;
		}

		public static Object Instantiate(Object original)
		{
			return Runtime.Instantiate(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Runtime.Instantiate(original, true, position, rotation);
		}

		// Destroyed at the end of the frame, or once t seconds of game time have passed.
		public static void Destroy(Object obj, float t)
		{
			Runtime.ScheduleDestroy(obj, t);
		}

		public static void Destroy(Object obj)
		{
			Runtime.ScheduleDestroy(obj, 0f);
		}

		// Assets may be destroyed too here; the flag changes nothing.
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			Runtime.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if(ReferenceEquals(go, null) && target is Component)
			{
				go = ((Component)target).gameObject;
			}
			if(!IsNull(go))
			{
				go.transform.root.gameObject.keepOnLoad = true;
			}
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach(Object o in Runtime.FindActive(type))
			{
				return o;
			}
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return FindObjectOfType(typeof(T)) as T;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach(Object o in Runtime.FindActive(typeof(T)))
			{
				list.Add((T)o);
			}
			return list.ToArray();
		}
	}

	public enum HideFlags
	{
		None = 0,
		NotEditable = 8
	}
}
