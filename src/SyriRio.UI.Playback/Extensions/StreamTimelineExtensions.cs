/*
 * Looks up the stream interval that holds a time offset, and finds the length of the longest
 * interval in a timeline.
 */
namespace SyriRio.UI.Playback.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using SyriRio.Sync.Core;

    public static class StreamTimelineExtensions
    {
        public static StreamInterval Which(this IEnumerable<StreamInterval> source, TimeSpan time)
        {
            // The offset counts from the first interval's Start, so a time of 5 s finds the
            // interval holding that Start plus 5 s. An empty sequence makes First throw.
            var start = source.First().Start.Add(time);

            foreach (var interval in source)
            {
                // Both bounds are inclusive, so an instant that is one interval's Stop and the
                // next one's Start matches the earlier interval.
                if (start >= interval.Start && start <= interval.Stop)
                {
                    return interval;
                }
            }

            // The result is null when the instant falls outside every interval, such as in a gap.
            return null;
        }

        public static TimeSpan MaxDuration(this StreamTimeline streamTimeline)
        {
            if (streamTimeline is null)
            {
                return TimeSpan.Zero;
            }

            // This is the longest single interval, not the total length. A timeline with no
            // intervals makes Max throw.
            return streamTimeline.Intervals.Max(x => x.Stop.Subtract(x.Start));
        }
    }
}
