// Stand-in for the skeletal animation plug-in's AnimationState (Spine): which animation plays on each track, its time, and the start/complete callbacks.
using System.Collections.Generic;

namespace Spine
{
	public delegate void TrackStartFunction(AnimationState state, int trackIndex);
	public delegate void TrackCompleteFunction(AnimationState state, int trackIndex, int loopCount);

	public class AnimationState
	{
		/// <summary>Called by SetAnimation once the new animation is current.</summary>
		public TrackStartFunction		Start;

		/// <summary>
		/// Called each time an animation passes its end: once if not looping, at every wrap if
		/// looping (loopCount = passes so far). A callback may set the next animation.
		/// </summary>
		public TrackCompleteFunction	Complete;

		private class Track
		{
			public Animation	animation;
			public bool			loop;
			public float		time;
			public int			loops;
		}

		private List<Track>	tracks	= new List<Track>();

		public void SetAnimation(int trackIndex, Animation animation, bool loop)
		{
			while(tracks.Count <= trackIndex)
			{
				tracks.Add(null);
			}
			tracks[trackIndex]	= new Track { animation = animation, loop = loop };
			if(Start != null)
			{
				Start(this, trackIndex);
			}
		}

		/// <summary>The animation now on the track, or null (the host shows it).</summary>
		public Animation CurrentAnimation(int trackIndex)
		{
			return trackIndex < tracks.Count && tracks[trackIndex] != null ? tracks[trackIndex].animation : null;
		}

		public void Update(float delta)
		{
			for(int i=0;i<tracks.Count;i++)
			{
				Track track		= tracks[i];
				if(track == null)
				{
					continue;
				}
				track.time		+= delta;
				float duration	= track.animation.Duration;
				// Stops when a callback has set another animation on this track. An animation of no
				// length completes once, looping or not.
				while(tracks[i] == track && (track.loops == 0 || (track.loop && duration > 0)) && track.time >= (track.loops + 1) * duration)
				{
					track.loops++;
					if(Complete != null)
					{
						Complete(this, i, track.loops);
					}
				}
			}
		}
	}
}
