using System.Collections.Generic;

namespace Spine
{
	/// <summary>
	/// The interface for all timelines.
	/// </summary>
	public interface Timeline
	{
		/// <summary>
		/// Applies this timeline for the specified time.
		/// </summary>
		/// <param name="skeleton">The skeleton the timeline is being applied to.</param>
		/// <param name="lastTime">The last time the timeline was applied.</param>
		/// <param name="time">The time the timeline is being applied to.</param>
		/// <param name="firedEvents">Any events fired during the time are added to this list.</param>
		/// <param name="alpha">1 applies the full amount of the timeline, 0 applies none.</param>
		void Apply (Skeleton skeleton, float lastTime, float time, List<Event> firedEvents, float alpha);
	}
}
