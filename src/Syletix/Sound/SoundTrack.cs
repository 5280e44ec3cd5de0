using UnityEngine;

namespace Syletix.Sound
{
	/// <summary>
	/// One clip played on its own AudioSource, on a GameObject of its own. loop 0 plays the clip
	/// once, -1 loops it for ever, a value above 0 loops it for that many seconds; max time, when
	/// above 0, is the longest the track plays. The track counts its own place in the clip from
	/// Time.unscaledDeltaTime x pitch, as its AudioSource plays, standing still while AudioListener.pause is set. complete_action runs
	/// at the end of every pass of the clip with the time already played past the end. A track that
	/// ends by these rules stops and destroys itself.
	/// </summary>
	public class SoundTrack : MonoBehaviour
	{
		public float volume = 1f;
		/// <summary>
		/// Shared factor for volume, read every frame; null counts as 1.
		/// </summary>
		public RefValue<float> refVolume;
		/// <summary>
		/// Runs every frame while the track exists, also after it was stopped from outside.
		/// </summary>
		public ProcessingSound processing;
		public CompleteSound complete_action;

		private AudioSource source;
		private float pitch = 1f;
		private float loop = 0f;
		private float max_time = 0f;
		private float position = 0f;
		private float played = 0f;
		private bool playing = false;

		public static SoundTrack PlaySound(AudioClip _clip, RefValue<float> _ref_volume, float _pitch = 1, float _loop = 0, float _max_time = 0)
		{
			SoundTrack _track = PlaySound(_clip, 1f, _pitch, _loop, _max_time);
			_track.refVolume = _ref_volume;
			_track.applyVolume();
			return _track;
		}

		public static SoundTrack PlaySound(AudioClip _clip, float _volume, float _pitch = 1, float _loop = 0, float _max_time = 0)
		{
			GameObject _track_object = new GameObject("SoundTrack");
			SoundTrack _track = _track_object.AddComponent<SoundTrack>();
			_track.source = _track_object.AddComponent<AudioSource>();
			_track.volume = _volume;
			_track.pitch = _pitch;
			_track.loop = _loop;
			_track.max_time = _max_time;

			_track.source.clip = _clip;
			_track.source.pitch = _pitch;
			_track.source.loop = _loop != 0;
			_track.applyVolume();
			_track.source.Play();
			_track.playing = true;
			return _track;
		}

		/// <summary>
		/// Place in the clip, in seconds of the clip.
		/// </summary>
		public float time_position
		{
			get
			{
				return position;
			}
		}

		public void setTimePosition(float _time)
		{
			position = _time;
			source.time = _time;
		}

		public void destroyTrack()
		{
			playing = false;
			source.Stop();
			Destroy(gameObject);
		}

		void Update()
		{
			if(playing && !AudioListener.pause)
			{
				if(source.isPlaying)
				{
					advance(Time.unscaledDeltaTime);
				}
				else if(loop == 0)
				{
					// The source ended the one-shot pass before the count did.
					passEnd(0f);
				}
				else
				{
					// Stopped from outside (audio.Stop()): the track stays, silent, until destroyTrack.
					playing = false;
				}
			}
			if(processing != null)
			{
				processing();
			}
			applyVolume();
		}

		private void advance(float _delta)
		{
			float _length = source.clip.length;
			position += _delta * pitch;
			played += _delta;
			while(playing && position >= _length)
			{
				position -= _length;
				passEnd(position);
			}
			if(playing && (max_time > 0 && played >= max_time || loop > 0 && played >= loop))
			{
				finish();
			}
		}

		private void passEnd(float _offset)
		{
			if(complete_action != null)
			{
				complete_action(_offset);
			}
			if(loop == 0)
			{
				finish();
			}
		}

		private void finish()
		{
			if(playing)
			{
				destroyTrack();
			}
		}

		private void applyVolume()
		{
			source.volume = volume * (refVolume != null ? refVolume.Value : 1f);
		}
	}
}
