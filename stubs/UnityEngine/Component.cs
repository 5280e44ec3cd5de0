// Stand-in for the game engine's Component, Behaviour and MonoBehaviour (UnityEngine): the parts of a
// GameObject and the scripts the frame loop calls.
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized]
		internal GameObject owner;
		[NonSerialized]
		internal bool awoken;
		[NonSerialized]
		internal bool onEnableCalled;
		[NonSerialized]
		internal bool started;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return ReferenceEquals(owner, null) ? null : owner.transform; } }

		public override string name
		{
			get { return ReferenceEquals(owner, null) ? base.name : owner.name; }
			set
			{
				if(ReferenceEquals(owner, null))
				{
					base.name = value;
				}
				else
				{
					owner.name = value;
				}
			}
		}

		public string tag
		{
			get { return owner.tag; }
			set { owner.tag = value; }
		}

		public bool CompareTag(string tag)
		{
			return owner.CompareTag(tag);
		}

		// Components without an enabled switch count as enabled.
		internal virtual bool IsOn { get { return true; } }

		public T GetComponent<T>()
		{
			return owner.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return owner.GetComponent(type);
		}

		public T[] GetComponents<T>()
		{
			return owner.GetComponents<T>();
		}

		public Component[] GetComponents(Type type)
		{
			return owner.GetComponents(type);
		}

		public T GetComponentInChildren<T>()
		{
			return owner.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return owner.GetComponentsInChildren<T>(includeInactive);
		}

		public void SendMessage(string methodName)
		{
			owner.SendMessage(methodName);
		}

		public void SendMessage(string methodName, object value)
		{
			owner.SendMessage(methodName, value);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			owner.SendMessage(methodName, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			owner.SendMessage(methodName, value, options);
		}

		public Renderer renderer { get { return owner.renderer; } }
		public Camera camera { get { return owner.camera; } }
		public Collider collider { get { return owner.collider; } }
		public Collider2D collider2D { get { return owner.collider2D; } }
		public ParticleSystem particleSystem { get { return owner.particleSystem; } }
		public AudioSource audio { get { return owner.audio; } }
	}

	public class Behaviour : Component
	{
		[SerializeField]
		private bool m_Enabled = true;

		internal override bool IsOn { get { return m_Enabled; } }

		// Switching runs OnEnable / OnDisable when the object is active.
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if(m_Enabled == value)
				{
					return;
				}
				m_Enabled = value;
				if(!destroyed && !ReferenceEquals(owner, null))
				{
					Runtime.RefreshComponent(this);
				}
			}
		}

		public bool isActiveAndEnabled { get { return m_Enabled && !ReferenceEquals(owner, null) && owner.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public static void print(object message)
		{
			Debug.Log(message);
		}
	}

	public class YieldInstruction
	{
	}

	// Waits in game time (scaled by Time.timeScale).
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}
}
