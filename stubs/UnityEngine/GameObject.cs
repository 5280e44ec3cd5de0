// Stand-in for the game engine's GameObject (UnityEngine): components, activity, messages and Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool activeFlag = true;
		internal bool keepOnLoad;
		// A prefab (registered as a resource) is an asset: never active in the scene.
		internal bool prefab;
		private Transform cachedTransform;
		private string tagName = "Untagged";

		public GameObject(string name) : this(name, true)
		{
		}

		// Instantiate passes wake false: the copy gets its Transform, no messages yet.
		internal GameObject(string name, bool wake)
		{
			this.name = name;
			Runtime.Register(this);
			cachedTransform = new Transform();
			Runtime.Attach(this, cachedTransform, wake);
		}

		public Transform transform { get { return cachedTransform; } }
		public GameObject gameObject { get { return this; } }

		public string tag
		{
			get { return tagName; }
			// Any string is stored as the tag in this stub, while Unity throws when the tag is not
			// defined in the project's tag list.
			set { tagName = value; }
		}

		public bool activeSelf { get { return activeFlag; } }

		public bool activeInHierarchy
		{
			get
			{
				if(destroyed || !activeFlag)
				{
					return false;
				}
				Transform p = cachedTransform.parent;
				return ReferenceEquals(p, null) ? !prefab : p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if(activeFlag == value || destroyed)
			{
				return;
			}
			activeFlag = value;
			Runtime.RefreshHierarchy(this);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			return Runtime.AddComponent(this, componentType);
		}

		public T GetComponent<T>()
		{
			foreach(Component c in components)
			{
				if(!c.destroyed && c is T)
				{
					return (T)(object)c;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach(Component c in components)
			{
				if(!c.destroyed && type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public void SendMessage(string methodName)
		{
			Runtime.SendMessage(this, methodName, null, false, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			Runtime.SendMessage(this, methodName, value, true, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			Runtime.SendMessage(this, methodName, null, false, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Runtime.SendMessage(this, methodName, value, true, options);
		}

		// By name, or by path "a/b/c" ("/a/b/c": a is a root object); only active objects are found.
		public static GameObject Find(string name)
		{
			if(string.IsNullOrEmpty(name))
			{
				return null;
			}
			bool rootOnly = name.StartsWith("/");
			string path = rootOnly ? name.Substring(1) : name;
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			foreach(GameObject go in Runtime.LiveObjects())
			{
				if(!go.activeInHierarchy || go.name != first || (rootOnly && !ReferenceEquals(go.transform.parent, null)))
				{
					continue;
				}
				if(slash < 0)
				{
					return go;
				}
				Transform t = go.transform.Find(path.Substring(slash + 1));
				if(!ReferenceEquals(t, null) && t.gameObject.activeInHierarchy)
				{
					return t.gameObject;
				}
			}
			return null;
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
	}
}
