/*
 * Rebuilds timeline streams, each a list of playable and gap intervals carrying a video offset,
 * into new streams: collapsing gaps, recomputing offsets, padding gaps, clipping to a range and
 * trimming edge gaps. Most transforms walk the intervals once in list order, build a fresh list
 * and wrap it with TimelineStream.From under the same stream id. BoxTo runs the trim helper first.
 * The lookup methods at the end find intervals by time and return SuccincT options.
 * TimelineStreamInterval is the immutable value type that all of them create through its factory
 * methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SuccincT.Options;
using SyriRio.Elx;

namespace SyriRio.UI.Playback
{
    public static class TimelineStreamExtensions
    {
        /// <summary>
        /// Removes gap time: every playable interval after a gap moves earlier by the total length
        /// of all gaps seen so far, and the original gaps are dropped. With a non-zero gapSize, a
        /// fresh gap of that size goes back wherever a gap preceded a playable interval, and later
        /// intervals are pushed on by those fresh gaps. Example: P[0,10) G[10,30) P[30,40) gives
        /// P[0,10) P[10,20) with zero gapSize, and P[0,10) G[10,15) P[15,25) with gapSize 5.
        /// </summary>
        public static TimelineStream CreateCollapsed(this TimelineStream @this, TimeSpan gapSize = new TimeSpan())
        {
            // Holds every gap met so far; while it is empty, playable intervals pass through
            // unchanged.
            var leadingGaps = new List<TimelineStreamInterval>();
            var intervals = new List<TimelineStreamInterval>();
            // The original interval before the current one. It is never null where it is read,
            // because that branch needs a gap to have been seen already.
            TimelineStreamInterval previous = null;
            foreach (var interval in @this.Intervals)
            {
                if (EnumerableExtensions.NullOrEmpty(leadingGaps) && interval.IsPlayable)
                {
                    intervals.Add(interval);
                }
                else if (interval.IsPlayable)
                {
                    var pastGapsDuration = leadingGaps.Select(x => x.Range.Duration).Sum();
                    var intervalStart = interval.Range.Start.Add(pastGapsDuration.Negate());
                    if (gapSize != TimeSpan.Zero)
                    {
                        // Sums only the fresh gaps already inserted, since those are the only gaps
                        // in the output list.
                        var gapsDuration = intervals.Where(x => x.IsGap).Select(x => x.Range.Duration).Sum();
                        intervalStart = intervalStart.Add(gapsDuration);

                        // A gap is inserted only where the original had one, not between
                        // adjacent playable intervals.
                        if (previous.IsGap)
                        {
                            var newGap = TimelineStreamInterval.CreateGap(intervalStart, gapSize, interval.VideoOffset);
                            intervals.Add(newGap);
                            intervalStart = intervalStart.Add(gapSize);
                        }
                    }
                    var newInterval = TimelineStreamInterval.CreateInterval(intervalStart, interval.Range.Duration, interval.VideoOffset);
                    intervals.Add(newInterval);
                }
                else if (interval.IsGap)
                {
                    leadingGaps.Add(interval);
                }
                previous = interval;
            }

            return TimelineStream.From(@this.StreamId, intervals);
        }

        /// <summary>
        /// Makes video offsets count gap time. Leading gaps and the first playable interval are
        /// copied unchanged. Each later interval keeps its range, and its offset becomes the summed
        /// durations of the output from that first playable interval on, gaps included. Example:
        /// P[0,10) G[10,15) P[15,25) keeps the first offset, then gives offsets 10 and 15.
        /// </summary>
        public static TimelineStream AddGapToVideoOffset(this TimelineStream @this)
        {
            var intervals = new List<TimelineStreamInterval>();
            foreach (var interval in @this.Intervals)
            {
                if (intervals.Any() == false && interval.IsPlayable)
                {
                    intervals.Add(interval);
                }
                else if (intervals.All(x => x.IsGap))
                {
                    intervals.Add(interval);
                }
                else if (interval.IsPlayable)
                {
                    // SkipWhile drops the copied leading gaps, so their time is not counted.
                    var gapsDuration = intervals.SkipWhile(x => x.IsGap).Select(x => x.Range.Duration).Sum();
                    var newInterval = TimelineStreamInterval.CreateInterval(interval.Range, gapsDuration);
                    intervals.Add(newInterval);
                }
                else if (interval.IsGap)
                {
                    var gapsDuration = intervals.SkipWhile(x => x.IsGap).Select(x => x.Range.Duration).Sum();
                    var newInterval = TimelineStreamInterval.CreateGap(interval.Range, gapsDuration);
                    intervals.Add(newInterval);
                }
            }

            return TimelineStream.From(@this.StreamId, intervals);
        }

        /// <summary>
        /// Widens each gap by padding on every side that touches a playable interval, taking the
        /// time from that neighbour, and shifts the video offset of each moved start by the same
        /// amount. Example with padding 2: P[0,10) G[10,20) P[20,30) becomes P[0,8) G[8,22)
        /// P[22,30). Each interval is written one step late, as previous, so a gap adjusted at one
        /// boundary is adjusted again at the next.
        /// </summary>
        public static TimelineStream AddPaddingAroundGaps(this TimelineStream @this, TimeSpan padding)
        {
            TimelineStreamInterval previous = null;
            TimelineStreamInterval active = null;
            var intervals = new List<TimelineStreamInterval>();
            foreach (var interval in @this.Intervals)
            {
                active = interval;
                // The first interval has no neighbour before it, so nothing is written for it yet.
                if (previous != null)
                {
                    if (active.IsGap && previous.IsPlayable)
                    {
                        previous = TimelineStreamInterval.CreateInterval(previous.Range.Start, previous.Range.Stop.Add(padding.Negate()), previous.VideoOffset);
                        active = TimelineStreamInterval.CreateGap(active.Range.Start.Add(padding.Negate()), active.Range.Stop, active.VideoOffset.Add(padding.Negate()));
                    }
                    else if (active.IsPlayable && previous.IsGap)
                    {
                        previous = TimelineStreamInterval.CreateGap(previous.Range.Start, previous.Range.Stop.Add(padding), previous.VideoOffset);
                        active = TimelineStreamInterval.CreateInterval(active.Range.Start.Add(padding), active.Range.Stop, active.VideoOffset.Add(padding));
                    }

                    intervals.Add(previous);
                }
                previous = active;
            }

            // Adds the last interval, which the loop never writes; an empty stream has none.
            if (active != null)
            {
                intervals.Add(active);
            }
            return TimelineStream.From(@this.StreamId, intervals);
        }

        /// <summary>
        /// Clips the stream to totalRange and fills uncovered time with gaps, after first dropping
        /// one gap from each edge. A cursor starts at totalRange.Start. Time before an interval's
        /// start becomes a gap. An interval starting before the cursor is cut to begin there, with
        /// its video offset advanced by the cut amount. An interval ending past totalRange.Stop is
        /// cut to end there. Example with box [10,50): P[0,20) G[20,30) P[30,60) becomes P[10,20)
        /// with offset +10, G[20,30) and P[30,50).
        /// </summary>
        public static TimelineStream BoxTo(this TimelineStream @this, DateTimeRange totalRange)
        {
            var boxed = new List<TimelineStreamInterval>();
            var active = totalRange.Start;
            foreach (var interval in TrimLeadingAndTrailingGaps(@this.Intervals))
            {
                var newInterval = interval;
                if (active < interval.Range.Start)
                {
                    // The filling gap ends at the interval's start, but never past the box's stop.
                    var end = ((totalRange.Stop < interval.Range.Start) ? totalRange.Stop : interval.Range.Start);
                    var range = DateTimeRange.From(active, end);
                    // The filling gap takes the offset of the interval that follows it.
                    boxed.Add(TimelineStreamInterval.CreateGap(range, interval.VideoOffset));
                }

                if (active > interval.Range.Start)
                {
                    var offset = active - interval.Range.Start;
                    var start = interval.VideoOffset.Add(offset);
                    newInterval = (interval.IsPlayable) ?
                        TimelineStreamInterval.CreateInterval(
                            active, interval.Range.Stop, start) :
                        TimelineStreamInterval.CreateGap(
                            active, interval.Range.Stop, start);
                }

                // Clipping the stop builds on the start clipped just above, when both apply.
                if (totalRange.Stop < interval.Range.Stop)
                {
                    newInterval = (interval.IsPlayable) ?
                        TimelineStreamInterval.CreateInterval(
                            newInterval.Range.Start, totalRange.Stop, newInterval.VideoOffset) :
                        TimelineStreamInterval.CreateGap(
                            newInterval.Range.Start, totalRange.Stop, newInterval.VideoOffset);
                }

                // Only intervals overlapping the box are kept; those wholly before or after it are
                // skipped.
                if (newInterval.Range.Stop > totalRange.Start &&
                    newInterval.Range.Start < totalRange.Stop)
                {
                    boxed.Add(newInterval);
                }

                // The cursor follows the unclipped stop, and never moves back past an interval
                // that ended before it.
                if (interval.Range.Stop > active)
                {
                    active = interval.Range.Stop;
                }
            }

            // Fills the tail up to totalRange.Stop with a gap whose offset is the summed length of
            // the kept playable intervals. Example: box [0,100) with P[20,40) yields G[0,20),
            // P[20,40) and G[40,100) at offset 20.
            if (boxed.Count > 0 && boxed.Last().Range.Stop < totalRange.Stop)
            {
                var range = DateTimeRange.From(boxed.Last().Range.Stop, totalRange.Stop);
                var duration = boxed.Where(interval => interval.IsPlayable).Select(interval => interval.Range.Duration).Sum();
                boxed.Add(TimelineStreamInterval.CreateGap(range, duration));
            }

            // When nothing overlaps, the result is one gap covering the whole box at offset zero,
            // so the returned stream is never empty.
            if (boxed.IsEmpty())
            {
                boxed.Add(TimelineStreamInterval.CreateGap(totalRange, TimeSpan.Zero));
            }

            return TimelineStream.From(@this.StreamId, boxed);
        }

        /// <summary>
        /// Returns the same stream instance when there is nothing to trim, and a new stream
        /// otherwise.
        /// </summary>
        public static TimelineStream TrimLeadingAndTrailingGaps(this TimelineStream @this)
        {
            if (@this.Intervals.IsEmpty() || @this.Intervals.All(x => x.IsPlayable))
            {
                return @this;
            }

            var intervals = TrimLeadingAndTrailingGaps(@this.Intervals).ToList();
            return TimelineStream.From(@this.StreamId, intervals);
        }

        /// <summary>
        /// Removes at most one gap from the start and one from the end, so further gaps at an edge
        /// remain. A list holding a single gap ends up empty, which the count check guards before
        /// the second look.
        /// </summary>
        public static IEnumerable<TimelineStreamInterval> TrimLeadingAndTrailingGaps(this IEnumerable<TimelineStreamInterval> @this)
        {
            if (@this.IsEmpty() || @this.All(x => x.IsPlayable))
            {
                return @this;
            }

            var trimmed = @this.ToList();
            if (trimmed.First().IsGap)
            {
                trimmed.Remove(trimmed.First());
            }

            if (trimmed.Count > 0 && trimmed.Last().IsGap)
            {
                trimmed.Remove(trimmed.Last());
            }

            return trimmed;
        }

        /// <summary>
        /// Finds the first interval whose range intersects currentTime, or none.
        /// </summary>
        public static SuccincT.Options.Option<TimelineStreamInterval> GetActiveInterval(this TimelineStream @this, DateTime currentTime)
        {
            return @this.Intervals.FirstOrNone(x => x.Range.Intersects(currentTime));
        }

        public static SuccincT.Options.Option<TimelineStreamInterval> GetActiveInterval(this TimelineStream @this, DateTime currentTime, TimelineIntervalType type)
        {
            return @this.Intervals.FirstOrNone(x => x.Range.Intersects(currentTime) && x.Type == type);
        }

        /// <summary>
        /// Takes the last interval in list order that stopped strictly before currentTime, so an
        /// interval still running at currentTime is not counted.
        /// </summary>
        public static SuccincT.Options.Option<TimelineStreamInterval> GetPreviousInterval(this TimelineStream @this, DateTime currentTime)
        {
            return @this.Intervals.LastOrNone(x => x.Range.Stop < currentTime);
        }

        public static SuccincT.Options.Option<TimelineStreamInterval> GetPreviousInterval(this TimelineStream @this, DateTime currentTime, TimelineIntervalType type)
        {
            return @this.Intervals.LastOrNone(x => x.Range.Stop < currentTime && x.Type == type);
        }

        /// <summary>
        /// Takes the first interval in list order that starts strictly after currentTime.
        /// </summary>
        public static SuccincT.Options.Option<TimelineStreamInterval> GetNextInterval(this TimelineStream @this, DateTime currentTime)
        {
            return @this.Intervals.FirstOrNone(x => x.Range.Start > currentTime);
        }

        public static SuccincT.Options.Option<TimelineStreamInterval> GetNextInterval(this TimelineStream @this, DateTime currentTime, TimelineIntervalType type)
        {
            return @this.Intervals.FirstOrNone(x => x.Range.Start > currentTime && x.Type == type);
        }
    }
    /// <summary>
    /// Immutable interval, either playable or a gap, with a time range and an offset into the
    /// video. Instances come only from the factory methods, and equality compares type, offset and
    /// range by value.
    /// </summary>
    public class TimelineStreamInterval : ValueObject<TimelineStreamInterval>
    {
        public static TimelineStreamInterval CreateGap(DateTimeRange range, TimeSpan videoOffset)
        {
            return new TimelineStreamInterval(range, videoOffset, TimelineIntervalType.Gap);
        }

        public static TimelineStreamInterval CreateGap(DateTime start, DateTime stop, TimeSpan videoOffset)
        {
            var range = DateTimeRange.From(start, stop);
            return CreateGap(range, videoOffset);
        }

        public static TimelineStreamInterval CreateGap(DateTime start, TimeSpan duration, TimeSpan videoOffset)
        {
            var range = DateTimeRange.From(start, duration);
            return CreateGap(range, videoOffset);
        }

        public static TimelineStreamInterval CreateInterval(DateTimeRange range, TimeSpan videoOffset)
        {
            return new TimelineStreamInterval(range, videoOffset, TimelineIntervalType.Playable);
        }

        public static TimelineStreamInterval CreateInterval(DateTime start, DateTime stop, TimeSpan videoOffset)
        {
            var range = DateTimeRange.From(start, stop);
            return CreateInterval(range, videoOffset);
        }

        public static TimelineStreamInterval CreateInterval(DateTime start, TimeSpan duration, TimeSpan videoOffset)
        {
            var range = DateTimeRange.From(start, duration);
            return CreateInterval(range, videoOffset);
        }

        private TimelineStreamInterval(DateTimeRange range, TimeSpan videoOffset, TimelineIntervalType type)
        {
            Range = range;
            VideoOffset = videoOffset;
            Type = type;
        }

        protected override bool EqualsCore(TimelineStreamInterval other)
        {
            return
                Type == other.Type && 
                VideoOffset == other.VideoOffset && 
                Range == other.Range;
        }
        protected override int GetHashCodeCore()
        {
            // Combines the same three fields that EqualsCore compares, so equal intervals hash
            // alike.
            return Type.GetHashCode() ^ VideoOffset.GetHashCode() ^ Range.GetHashCode() ^ 0x288;
        }
        public override string ToString()
        {
            var label = (Type == TimelineIntervalType.Gap) ? "GAP" : "INT";
            return $"{label}: Start: {Range.Start:T} Duration: {Range.Duration:g} Offset: {VideoOffset:g}";
        }
        public DateTimeRange Range { get; }
        public TimeSpan VideoOffset { get; }

        [Obsolete("Making this private soon...")]
        public TimelineIntervalType Type { get; }

        public bool IsPlayable => Type == TimelineIntervalType.Playable;

        public bool IsGap => Type == TimelineIntervalType.Gap;
    }
}
