/*
 * Runs SoundTrack on the engine host with a fixed step of 0.1 seconds and a one-second clip,
 * checking completion callbacks, looping, time limits, shared volume and pause. Each test starts
 * from a reset engine, so no track carries over between tests.
 */
using System.Collections.Generic;
using Syletix;
using Syletix.Sound;
using UnityEngine;
using Xunit;

public class SoundTrackTests
{
	static AudioClip start(float _length)
	{
		EngineHost.Reset();
		EngineHost.FixedStep = 0.1f;
		// One step before making the clip, so tracks start from a running clock.
		EngineHost.Step();
		return EngineHost.MakeClip("clip", _length);
	}

	[Fact]
	public void OneShotCompletesOnceAndRemovesItself()
	{
		AudioClip _clip = start(1f);
		List<float> _ends = new List<float>();
		SoundTrack _track = SoundTrack.PlaySound(_clip, 0.5f);
		_track.complete_action = delegate(float _offset) { _ends.Add(_offset); };
		EngineHost.RunFrames(5);
		Assert.Empty(_ends);
		Assert.True(_track.GetComponent<AudioSource>().isPlaying);
		// Fifteen frames in total, 1.5 seconds, pass the end once; the track then destroys itself
		// and compares equal to null.
		EngineHost.RunFrames(10);
		Assert.Single(_ends);
		Assert.True(_track == null);
	}

	[Fact]
	public void LoopingTrackCompletesAtEachWrapWithTheOffset()
	{
		AudioClip _clip = start(1f);
		List<float> _ends = new List<float>();
		SoundTrack _track = SoundTrack.PlaySound(_clip, 1f, 2f, -1);
		_track.complete_action = delegate(float _offset) { _ends.Add(_offset); };
		// Sixteen frames give three wraps, and each callback gets the small overshoot past the
		// wrap.
		EngineHost.RunFrames(16);
		Assert.Equal(3, _ends.Count);
		Assert.InRange(_ends[0], 0f, 0.21f);
		Assert.True(_track != null);
		Assert.InRange(_track.time_position, 0.1f, 0.3f);
	}

	[Fact]
	public void TimedLoopAndMaxTimeEndTheTrack()
	{
		AudioClip _clip = start(1f);
		SoundTrack _timed = SoundTrack.PlaySound(_clip, 1f, 1f, 2.5f);
		SoundTrack _capped = SoundTrack.PlaySound(_clip, 1f, 1f, 0, 0.5f);
		EngineHost.RunFrames(7);
		Assert.True(_capped == null);
		Assert.True(_timed != null);
		EngineHost.RunFrames(20);
		Assert.True(_timed == null);
	}

	[Fact]
	public void VolumeFollowsTheSharedValueAndPauseHoldsTheTrack()
	{
		AudioClip _clip = start(1f);
		RefValue<float> _music = new RefValue<float>(0.5f);
		SoundTrack _track = SoundTrack.PlaySound(_clip, _music, 1f, -1);
		_track.volume = 0.5f;
		_music.Value = 0.2f;
		EngineHost.Step();
		// The track volume is multiplied by the shared value: 0.5 × 0.2 = 0.1.
		Assert.Equal(0.1f, _track.GetComponent<AudioSource>().volume, 4);
		float _at = _track.time_position;
		// While the listener is paused, the play position does not move.
		AudioListener.pause = true;
		EngineHost.RunFrames(5);
		Assert.Equal(_at, _track.time_position);
	}
}
