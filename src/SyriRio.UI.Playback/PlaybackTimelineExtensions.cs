/*
 * Derives new PlaybackTimeline values from existing ones and builds one from a synced Timeline
 * plus recorded events. Each transform maps or filters the streams and rebuilds through
 * PlaybackTimeline.From, so the total range is recomputed and an empty result becomes
 * PlaybackTimeline.Empty. ToPlaybackTimeline matches each timeline stream to a camera stream id by
 * name. It then fills the time before, between and after that stream's intervals with gaps, so
 * every stream that has intervals runs from the shared start to the shared stop.
 */
namespace SyriRio.UI.Playback {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Elx;
    using Sync.Core;

    public static class PlaybackTimelineExtensions {
        public static PlaybackTimeline CreateCollapsed(this PlaybackTimeline @this, TimeSpan gapDuration = default) {
            return PlaybackTimeline.From(
                @this.Streams.Select(x => x.CreateCollapsed(gapDuration))
            );
        }

        /// <summary>
        /// Streams whose ids are not listed are dropped; if none match, the result is
        /// PlaybackTimeline.Empty.
        /// </summary>
        public static PlaybackTimeline CreateFilteredBy(this PlaybackTimeline @this, IEnumerable<CameraStreamId> streamIds) {
            return PlaybackTimeline.From(
                @this.Streams.Where(x => streamIds.Contains(x.StreamId))
                    .ToList()
            );
        }
        
        /// <summary>
        /// Only playable intervals count, so leading and trailing gaps do not widen the range.
        /// </summary>
        public static DateTimeRange GetPlayableRange(this PlaybackTimeline @this) {
            return @this.Streams.SelectMany(stream => stream.Intervals
                                                              .Where(interval => interval.IsPlayable)
                                                              .Select(interval => interval.Range))
                              .GetOuterBounds();
        }

        public static PlaybackTimeline AddGapToVideoOffset(this PlaybackTimeline @this) {
            return PlaybackTimeline.From(@this.Streams
                                             .Select(x => x.AddGapToVideoOffset())
                                             .ToList()
            );
        }

        public static PlaybackTimeline AddPaddingAroundGaps(this PlaybackTimeline @this, TimeSpan padding) {
            return PlaybackTimeline.From(@this.Streams.Select(x => x.AddPaddingAroundGaps(padding)).ToList());
        }

        public static PlaybackTimeline BoxTo(this PlaybackTimeline @this, DateTimeRange totalRange) {
            return PlaybackTimeline.From(@this.Streams.Select(x => x.BoxTo(totalRange)).ToList());
        }

        /// <summary>
        /// A missing id gives an empty stream that still carries the requested id, so callers get
        /// no null and can still read StreamId.
        /// </summary>
        public static TimelineStream GetStreamFor(this PlaybackTimeline @this, CameraStreamId streamId) {
            return @this.Streams.FirstOrDefault(x => x.StreamId == streamId)
                ?? TimelineStream.Empty(streamId);
        }

        public static PlaybackTimeline ToPlaybackTimeline(this Timeline timeline, IEnumerable<RecordedEvent> recordedEvents) {
            // Camera ids are flattened across all events and may repeat; the lookup below takes
            // the first whose text equals the stream name.
            var eventCameraStreams = recordedEvents
                .SelectMany(x => x.Cameras)
                .Select(camera => camera.StreamId);

            var streams = timeline.Streams.Select(stream => new {
                                             stream.Intervals,
                                             StreamId = eventCameraStreams
                                                 .First(id => string.Equals(id.ToString(), stream.Name))
                                         }
                                  )
                                  .ToList();

            // The shared range is the outer bounds of all intervals of all streams, and every
            // stream's gaps are measured against it.
            var totalRange = streams.SelectMany(stream => stream.Intervals)
                                   .Select(interval => DateTimeRange.From(interval.Start, interval.Stop))
                                   .GetOuterBounds();

            return PlaybackTimeline.From(streams.Select(stream => {
                                                    var intervals = new List<TimelineStreamInterval>();

                                                    // The cursor starts at the shared start, so a stream
                                                    // whose first interval begins later gets a leading
                                                    // gap.
                                                    var current = totalRange.Start;
                                                    foreach (var interval in stream.Intervals) {
                                                        // Intervals are taken in the order given. A gap is
                                                        // added only when the cursor lies before the next
                                                        // start, so touching or overlapping intervals get
                                                        // none.
                                                        if (current < interval.Start) {
                                                            var range = DateTimeRange.From(current, interval.Start);
                                                            // The gap takes the following interval's video
                                                            // offset. For example, with a shared start of 09:00
                                                            // and a first interval of 09:05 to 09:10 at offset
                                                            // 0, the gap runs from 09:00 to 09:05 at offset 0.
                                                            intervals.Add(TimelineStreamInterval.CreateGap(range, interval.Offset));
                                                        }

                                                        var rangeFromInterval = DateTimeRange.From(interval.Start, interval.Stop);
                                                        intervals.Add(TimelineStreamInterval.CreateInterval(rangeFromInterval, interval.Offset));

                                                        current = interval.Stop;
                                                    }

                                                    // A stream with no intervals gets no gaps at all,
                                                    // not even one covering the whole range.
                                                    if (intervals.Count > 0 && intervals.Last().Range.Stop < totalRange.Stop) {
                                                        var rangeFromInterval = DateTimeRange.From(intervals.Last().Range.Stop, totalRange.Stop);
                                                        // The trailing gap's offset is the total playable
                                                        // time before it. For example, intervals of 09:05 to
                                                        // 09:10 and 09:20 to 09:30 give 5 + 10 = 15 minutes.
                                                        var offset = intervals.Where(interval => interval.IsPlayable)
                                                                              .Select(interval => interval.Range.Duration)
                                                                              .Sum();
                                                        intervals.Add(TimelineStreamInterval.CreateGap(rangeFromInterval, offset));
                                                    }

                                                    return TimelineStream.From(stream.StreamId, intervals);
                                                }
                                         )
            );
        }


    }

}
