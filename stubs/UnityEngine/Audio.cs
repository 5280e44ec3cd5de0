// Stand-in for the game engine's audio (UnityEngine): AudioClip (a name and a length), AudioSource whose
// play position advances with the frame, AudioListener.pause. No sound is made.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		internal float m_Length;

		public float length { get { return m_Length; } }
	}

	public static class AudioListener
	{
		// While true no AudioSource advances.
		public static bool pause { get; set; }
	}

	// time advances each frame by Time.unscaledDeltaTime * pitch (sound plays on while timeScale is 0) while playing and not AudioListener.pause; a
	// source that is not looping stops at the clip's end (time back to 0), a looping one wraps.
	public class AudioSource : Behaviour, IFrameTicker
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		[System.NonSerialized]
		private bool playing;
		[System.NonSerialized]
		private float position;

		public bool isPlaying { get { return playing; } }

		public float time
		{
			get { return position; }
			set { position = value < 0f ? 0f : value; }
		}

		// Starts from the current time (0 after Stop or the clip's end); restarts if already playing.
		public void Play()
		{
			if(clip == null)
			{
				return;
			}
			if(playing)
			{
				position = 0f;
			}
			playing = true;
		}

		public void Stop()
		{
			playing = false;
			position = 0f;
		}

		void IFrameTicker.Tick()
		{
			if(!playing || AudioListener.pause || clip == null)
			{
				return;
			}
			position += Time.unscaledDeltaTime * pitch;
			float length = clip.length;
			if(position >= length)
			{
				if(loop && length > 0f)
				{
					position %= length;
				}
				else
				{
					playing = false;
					position = 0f;
				}
			}
		}
	}
}
