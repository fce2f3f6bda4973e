/*
 * Wraps a set of timeline streams as a value object whose TotalRange is the outer bounds of every
 * stream's total range. From maps a null or empty input to the shared Empty instance. Two
 * timelines are equal when their total ranges and stream counts match and their streams are
 * pairwise equal in the same order.
 */
namespace SyriRio.UI.Playback {
    using System.Collections.Generic;
    using System.Linq;
    using Elx;
    using SuccincT.Options;

    public class PlaybackTimeline: ValueObject<PlaybackTimeline> {
        public static PlaybackTimeline From(IEnumerable<TimelineStream> streams) {
            return streams.NullOrEmpty()
                       ? Empty
                       : new PlaybackTimeline(streams);
        }

        /// <summary>
        /// The sequence is stored as passed. A deferred query is therefore evaluated again each
        /// time Streams, Count or Zip reads it.
        /// </summary>
        PlaybackTimeline(IEnumerable<TimelineStream> streams) {
            Streams = streams;
            TotalRange = streams.Select(x => x.TotalRange).GetOuterBounds();
        }

        protected override bool EqualsCore(PlaybackTimeline other) {
            // The count check comes first because Zip stops at the shorter sequence, so without it
            // a timeline could equal a longer one that shares its leading streams.
            if(TotalRange == other.TotalRange && Streams.Count() == other.Streams.Count()) {
                return Streams.Zip(other.Streams, (first, second) => new {first,second})
                    .All(x => x.first == x.second);
            }
            return false;
        }

        protected override int GetHashCodeCore() {
            // The hash uses the stream count, not the sequence's reference hash, so two equal
            // timelines with separate sequences hash the same.
            return TotalRange.GetHashCode() ^ Streams.Count() ^ 847;
        }

        public DateTimeRange TotalRange { get; }
        public IEnumerable<TimelineStream> Streams { get; }

        public static readonly PlaybackTimeline Empty = new PlaybackTimeline(Enumerable.Empty<TimelineStream>());

    }

}
