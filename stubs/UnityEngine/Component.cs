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

		public void SendMessage(string methodName)
		{
			owner.SendMessage(methodName);
		}

		public Renderer renderer { get { return owner.renderer; } }
		public Camera camera { get { return owner.camera; } }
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
