// Stand-in for the game engine's ParticleSystem and Animator (UnityEngine): play time only. Particles
// are not simulated; the animator's clips are replaced by events the host lists per animator.
using System.Collections.Generic;

namespace UnityEngine
{
	// Plays from the moment its object wakes; a non-looping system is stopped once it
	// has run its duration since it woke.
	public class ParticleSystem : Component, IFrameTicker
	{
		public float duration = 5f;
		public bool loop = true;
		public bool enableEmission = true;
		[System.NonSerialized]
		private bool playing;
		[System.NonSerialized]
		private float elapsed;

		public bool isStopped { get { return !playing; } }

		private void Awake()
		{
			playing = true;
		}

		void IFrameTicker.Tick()
		{
			if(!playing)
			{
				return;
			}
			elapsed += Time.deltaTime;
			if(!loop && elapsed >= duration)
			{
				playing = false;
			}
		}
	}

	// Its time advances by Time.deltaTime * speed; each host event (EngineHost.AddAnimatorEvent) is
	// sent once, by SendMessage to the animator's object, in the frame its time is reached.
	public class Animator : Behaviour, IFrameTicker
	{
		public float speed = 1f;
		[System.NonSerialized]
		internal float playTime;
		[System.NonSerialized]
		internal List<AnimatorEvent> events = new List<AnimatorEvent>();

		internal sealed class AnimatorEvent
		{
			public float time;
			public string method;
			public object arg;
			public bool fired;
		}

		void IFrameTicker.Tick()
		{
			playTime += Time.deltaTime * speed;
			List<AnimatorEvent> due = new List<AnimatorEvent>();
			foreach(AnimatorEvent e in events)
			{
				if(!e.fired && playTime >= e.time)
				{
					due.Add(e);
				}
			}
			due.Sort(delegate(AnimatorEvent a, AnimatorEvent b) { return a.time.CompareTo(b.time); });
			foreach(AnimatorEvent e in due)
			{
				e.fired = true;
				if(destroyed || !gameObject.activeInHierarchy)
				{
					return;
				}
				if(e.arg == null)
				{
					gameObject.SendMessage(e.method, SendMessageOptions.DontRequireReceiver);
				}
				else
				{
					gameObject.SendMessage(e.method, e.arg, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
}
