using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using MediatR;
using SyriRio.Elx;
using SyriRio.Sync.Core;
using SyriRio.UI.Playback;
using Timeline = SyriRio.Sync.Core.Timeline;

namespace SyriRio.ExportPlayer.Playback
{
    /// <summary>
    /// Builds one master timeline over every camera stream of the requested events. Streams with
    /// sync data take their intervals from sync files. The others get one interval starting at the
    /// event start and lasting the length of the video.
    /// </summary>
    public class CreateMasterTimelineHandler : RequestHandler<CreateMasterTimeline, PlaybackTimeline>
    {
        private const string DurationFormat = @"d\.hh\:mm\:ss\.FFFFF";
        private const string VerboseDateTimeFormat = @"dddd, MMMM d, yyyy HH:mm:ss:FFFFF";
        private const string CompactDateTimeFormat = @"yyyyMMdd HH:mm:ss";

        public CreateMasterTimelineHandler(IFileSystem fileSystem, IShellObject shellObject)
        {
            Handler = request =>
            {
                // A null or empty event list gives the empty timeline instead of an exception.
                if (request.RecordedEvents == null || !request.RecordedEvents.Any())
                {
                    return PlaybackTimeline.Empty;
                }

                Timeline timelineData = null;
                var allCameraStreams = GetAllStreams(request.RecordedEvents);
                var syncStreams = allCameraStreams.Where(x => x.Stream.HasSyncData.Value);
                // EventStreamCombo does not override Equals, so Except matches by reference. This
                // works only because both sequences read the same materialised list.
                var nonSyncStreams = allCameraStreams.Except(syncStreams);

                var hasSyncStreams = syncStreams.Any();
                var hasNonSyncStreams = nonSyncStreams.Any();

                if (hasSyncStreams)
                {
                    timelineData = CreateTimelineFromSyncStreams(syncStreams);
                }

                // Sync streams must be built first. Non-sync streams are appended to that
                // timeline, or to a new one when there were none.
                if (hasNonSyncStreams)
                {
                    timelineData = CreateTimelineFromNonSyncStreams(fileSystem, shellObject, nonSyncStreams, timelineData);
                }

                // Events without any camera stream give the empty timeline too.
                if (timelineData == null)
                {
                    return PlaybackTimeline.Empty;
                }

                ShowTimelineDebugOutput(timelineData);

                return timelineData.ToPlaybackTimeline(request.RecordedEvents);
            };
        }

        private void ShowTimelineDebugOutput(Timeline timeline)
        {
            var start = timeline.Start.ToString(CompactDateTimeFormat);
            var stop = timeline.Stop.ToString(CompactDateTimeFormat);
            var duration = (timeline.Stop - timeline.Start).ToString(DurationFormat);
            var totalSecondsDuration = (timeline.Stop - timeline.Start).TotalSeconds;
            // For a 400 s timeline starting at 10:00:00, the quarter, half and three-quarter marks
            // are 10:01:40, 10:03:20 and 10:05:00.
            var half = timeline.Start.AddSeconds(totalSecondsDuration*0.5).ToString(CompactDateTimeFormat);
            var quarter = timeline.Start.AddSeconds(totalSecondsDuration*0.25).ToString(CompactDateTimeFormat);
            var threeQuarters = timeline.Start.AddSeconds(totalSecondsDuration*0.75).ToString(CompactDateTimeFormat);

            this.Log().Debug($"[Master Timeline]: [Start] = {start}, [Stop] = {stop}, [Duration] = {duration}]");
            this.Log().Debug($"[Master Timeline]: [1/4] = {quarter}, [1/2] = {half}, [3/4] = {threeQuarters}");

            foreach (var stream in timeline.Streams)
            {
                for (var i = 0; i < stream.Intervals.Count; i++)
                {
                    var interval = stream.Intervals[i];

                    var intervalStart = interval.Start.ToString(CompactDateTimeFormat);
                    var intervalStop = interval.Stop.ToString(CompactDateTimeFormat);
                    var intervalDuration = (interval.Stop - interval.Start).ToString(DurationFormat);

                    this.Log().Debug(
                        $@"[Stream] = {stream.Name} " + $"[Interval {i}] = " +
                        $"Offset = {interval.Offset.TotalSeconds}s, " +
                        $"Start = {intervalStart}, " +
                        $@"Stop = {intervalStop}, " +
                        $@"Duration = {intervalDuration}]");
                }
            }
        }

        /// <summary>
        /// ToList creates each combo once, so the reference-based Except in the handler sees the
        /// same instances on every enumeration.
        /// </summary>
        private static IEnumerable<EventStreamCombo> GetAllStreams(IEnumerable<RecordedEvent> recordedEvents)
        {
            return recordedEvents.SelectMany(@event => @event.Cameras,
                    (@event, camera) => new EventStreamCombo(@event, camera))
                .ToList();
        }

        private class EventStreamCombo
        {
            public EventStreamCombo(RecordedEvent @event, CameraStream stream)
            {
                Event = @event;
                Stream = stream;
            }

            public RecordedEvent Event { get; }
            public CameraStream Stream { get; }
        }

        private static Timeline CreateTimelineFromSyncStreams(IEnumerable<EventStreamCombo> syncStreams)
        {
            var syncFiles = syncStreams.Select(x =>
            {
                var eventReid = Reid.Create(x.Event.Reid);
                var streamNumber = StreamNumber.From(x.Stream.StreamNumber);
                var syncFilePath = x.Stream.SyncDataPath.Value.LocalPath;
                // Streams are named by their CameraStreamId string, the same naming the non-sync
                // streams use.
                return new SyncFile(CameraStreamId.From(eventReid, streamNumber).ToString(), syncFilePath);
            });

            var request = new TimelineRequest();
            syncFiles.ToList().ForEach(x => { request.Add(x); });
            var timelineBuilder = new SyriRio.Sync.TimelineCreation.TimelineBuilder();
            return timelineBuilder.Create(request);
        }

        private static Timeline CreateTimelineFromNonSyncStreams(IFileSystem fileSystem,
            IShellObject shellObject,
            IEnumerable<EventStreamCombo> nonSyncStreams,
            Timeline timeline)
        {
            var timelines = new List<StreamTimeline>();

            foreach (var x in nonSyncStreams)
            {
                var eventReid = Reid.Create(x.Event.Reid);
                var streamNumber = StreamNumber.From(x.Stream.StreamNumber);
                var cameraSteamId = CameraStreamId.From(eventReid, streamNumber);
                var fileName = x.Stream.VideoUri.Value.LocalPath;
                var duration = GetVideoDuration(fileSystem, shellObject, fileName);
                var start = x.Event.StartTime;
                // Without sync data the stream is assumed to run unbroken from the event start
                // with zero offset. An event at 10:00:00 with a 90 s video gives 10:00:00 to
                // 10:01:30.
                var interval = new StreamInterval
                {
                    Offset = TimeSpan.Zero,
                    Start = start,
                    Stop = start.Add(duration)
                };
                var streamTimeline = new StreamTimeline
                {
                    Name = cameraSteamId.ToString(),
                    Intervals = new List<StreamInterval>
                    {
                        interval
                    }
                };

                timelines.Add(streamTimeline);
            }

            if (timeline == null)
            {
                timeline = new Timeline();
            }

            timeline.Streams = timeline.Streams.Concat(timelines);

            return timeline;
        }

        private static TimeSpan GetVideoDuration(IFileSystem fileSystem, IShellObject shellObject, string fileName)
        {
            // A missing video throws, which aborts the whole timeline rather than skipping one
            // stream.
            if (!fileSystem.File.Exists(fileName))
            {
                throw new FileNotFoundException(fileName + " does not exist.");
            }

            return shellObject.GetDuration(fileName);
        }
    }
}
