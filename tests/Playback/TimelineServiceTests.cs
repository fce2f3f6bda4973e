/*
 * Tests how sync data becomes playback timelines, either through TimelineService or by calling
 * ToPlaybackTimeline directly. For the service, a stub event service supplies one recorded event,
 * and a Mediator resolves CreateMasterTimeline to a handler that converts a prepared sync
 * Timeline. Each test then selects streams and a playback mode and waits for the first selection
 * timeline that has streams. Describe reduces each stream to a string of intervals and gaps, with
 * seconds measured from T0, so one string equality checks the whole layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using MediatR;
using SuccincT.Options;
using SyriRio.Elx;
using SyriRio.Sync.Core;
using SyriRio.UI.Playback;
using Xunit;

namespace SyriRio.Tests.Playback
{
    public class TimelineServiceTests
    {
        /// <summary>
        /// Every interval start, stop and description is measured in seconds from this instant.
        /// </summary>
        static readonly DateTime T0 = new DateTime(2020, 1, 1, 10, 0, 0);
        /// <summary>
        /// Every camera stream id is derived from this one event id, so the sync stream names built
        /// from those ids match the event's cameras.
        /// </summary>
        static readonly Reid Event = Reid.Create("AA:BB:CC:DD:EE:FF-1000");

        /// <summary>
        /// Emits the single given event once, as both the main event and the only event, and never
        /// reports a refresh.
        /// </summary>
        class Events : IPlaybackRecordedEventService
        {
            public Events(RecordedEvent e) { MainEvent = Observable.Return(e); AllEvents = Observable.Return(new[] { e }); }
            public IObservable<bool> IsRefreshing => Observable.Return(false);
            public IObservable<RecordedEvent> MainEvent { get; }
            public IObservable<IEnumerable<RecordedEvent>> AllEvents { get; }
        }

        // Answers CreateMasterTimeline the way the export player does: sync timeline -> ToPlaybackTimeline.
        class MasterHandler : RequestHandler<CreateMasterTimeline, PlaybackTimeline>
        {
            /// <summary>
            /// Only the request's RecordedEvents reach the conversion; each request is answered
            /// from the same sync timeline.
            /// </summary>
            public MasterHandler(Timeline sync) { Handler = m => sync.ToPlaybackTimeline(m.RecordedEvents); }
        }

        /// <summary>
        /// A 30 s stream starting at T0 whose export URI ends in the given extension; the .ts and
        /// .mp4 theory rows differ only in that extension.
        /// </summary>
        static CameraStream Camera(int number, string extension) => new CameraStream(
            CameraStreamId.From(Event, StreamNumber.From(number)), T0, TimeSpan.FromSeconds(30), HasSyncData.Yes, null,
            AudioChannels.Stereo, null, null, Option<Uri>.Some(new Uri($"file:///export/cam{number}{extension}")),
            Option<Uri>.None(), Option<Uri>.None(), Option<Uri>.None(), false);

        /// <summary>
        /// A 40 s event holding the given cameras; called with none, it gives an event without
        /// cameras.
        /// </summary>
        static RecordedEvent EventWith(params CameraStream[] cameras) => new RecordedEvent(Event, T0, TimeSpan.FromSeconds(40), null, null, null,
            DvrDeviceType.V300, Option<Uri>.None(), Option<Uri>.None(), Option<Uri>.None(), Option<Uri>.None(), Observable.Return(true),
            Option<SplitInformation>.None(), cameras, new List<EventTagAnswer>());

        /// <summary>
        /// The stream is named camera.StreamId.ToString(), the name that ToPlaybackTimeline matches
        /// against the event's cameras; a name with no camera throws, as the last test shows.
        /// </summary>
        static StreamTimeline Sync(CameraStream camera, params (int start, int stop, int offset)[] intervals) => new StreamTimeline
        {
            Name = camera.StreamId.ToString(),
            Intervals = intervals.Select(i => new StreamInterval { Start = T0.AddSeconds(i.start), Stop = T0.AddSeconds(i.stop), Offset = TimeSpan.FromSeconds(i.offset) }).ToList()
        };

        /// <summary>
        /// Groups a flat InlineData array into (start, stop, offset) triples, e.g.
        /// {0,10,0,20,30,10} gives (0,10,0) and (20,30,10); the length must be a multiple of three,
        /// or indexing the short last chunk throws.
        /// </summary>
        static (int, int, int)[] Triples(int[] numbers) => numbers.Chunk(3).Select(i => (i[0], i[1], i[2])).ToArray();

        static string Describe(TimelineStream s) => string.Join(" ", s.Intervals.Select(i =>
            $"{(i.IsGap ? "G" : "I")}{(i.Range.Start - T0).TotalSeconds}-{(i.Range.Stop - T0).TotalSeconds}@{i.VideoOffset.TotalSeconds}"));

        /// <summary>
        /// The mode is reported before the selection. The wait skips emissions with no streams and
        /// fails after 10 s instead of blocking forever.
        /// </summary>
        static PlaybackTimeline SelectionTimeline(RecordedEvent recordedEvent, Timeline sync, SelectedStreams selection, PlaybackMode mode)
        {
            var handler = new MasterHandler(sync);
            // Only the CreateMasterTimeline handler resolves; every other handler type resolves to
            // null and every multi-instance request gets an empty list.
            var mediator = new Mediator(t => t == typeof(IRequestHandler<CreateMasterTimeline, PlaybackTimeline>) ? handler : null, t => Enumerable.Empty<object>());
            var service = new TimelineService(mediator, new Events(recordedEvent));
            service.NotifyOfPlaybackMode(mode);
            service.NotifyOfSelection(selection);
            return service.CurrentSelectionTimeline.FirstAsync(t => t.Streams.Any()).Timeout(TimeSpan.FromSeconds(10)).Wait();
        }

        /// <summary>
        /// Same two intervals, 0–10 at offset 0 and 20–30 at offset 10. For .ts in OneUp each
        /// interval edge beside the gap moves 1 s into it (10 becomes 9, 20 becomes 21), and the
        /// second interval's offset becomes 21. For .mp4 the edges stay put and the offset stays
        /// 10.
        /// </summary>
        [Theory]
        [InlineData(".ts", PlaybackMode.OneUp, new[] { 0, 10, 0, 20, 30, 10 }, "I0-9@0 G9-21@9 I21-30@21")]   // TS: gaps count into the offset, 1 s padding around gaps
        [InlineData(".mp4", PlaybackMode.OneUp, new[] { 0, 10, 0, 20, 30, 10 }, "I0-10@0 G10-20@10 I20-30@10")]
        [InlineData(".ts", PlaybackMode.Single, new[] { 0, 10, 0, 20, 30, 10 }, "I0-9@0 G9-10@21 I10-19@21")]  // Single: gaps collapsed to 1 s
        [InlineData(".mp4", PlaybackMode.Single, new[] { 0, 10, 0, 20, 25, 10, 25, 30, 15 }, "I0-10@0 G10-11@10 I11-16@10 I16-21@15")]  // no gap between adjacent intervals
        public void Builds_the_timeline_of_the_selected_camera(string extension, PlaybackMode mode, int[] intervals, string expected)
        {
            var camera = Camera(1, extension);
            var sync = new Timeline { Streams = new[] { Sync(camera, Triples(intervals)) } };
            // Left video and stereo audio both come from the one camera, so the first stream holds
            // its timeline.
            var selection = new SelectedStreams(LeftVideoSelection.From(camera), RightVideoSelection.Empty, AudioStreamSelection.From(MediaAudioChannel.Stereo, camera));

            var timeline = SelectionTimeline(EventWith(camera), sync, selection, mode);

            Assert.Equal(expected, Describe(timeline.Streams.First()));
        }

        /// <summary>
        /// The video runs from videoStart to 30 s, and the audio intervals are trimmed to that
        /// range. Row one: audio 5–40 becomes a gap 0–5 and an interval 5–30. Row two: audio 0–2
        /// lies before the video and drops out, and 3–40 at offset 2 is cut to 5–30 with offset 4,
        /// which is 2 plus the 2 s removed from its front.
        /// </summary>
        [Theory]
        [InlineData(0, new[] { 5, 40, 0 }, "G0-5@0 I5-30@0")]
        // An interval that ends before the video starts leaves the cursor there; the next is clipped at both ends.
        [InlineData(5, new[] { 0, 2, 0, 3, 40, 2 }, "I5-30@4")]
        public void Boxes_the_audio_stream_to_the_range_of_the_video(int videoStart, int[] audioIntervals, string expectedAudio)
        {
            var video = Camera(1, ".mp4");
            var audio = Camera(2, ".mp4");
            var sync = new Timeline { Streams = new[] { Sync(video, (videoStart, 30, 0)), Sync(audio, Triples(audioIntervals)) } };
            var selection = new SelectedStreams(LeftVideoSelection.From(video), RightVideoSelection.Empty, AudioStreamSelection.From(MediaAudioChannel.Stereo, audio));

            var timeline = SelectionTimeline(EventWith(video, audio), sync, selection, PlaybackMode.OneUp);

            Assert.Equal(new[] { $"I{videoStart}-30@0", expectedAudio }, timeline.Streams.Select(Describe));
            // The total range follows the video, e.g. 25 s when the video starts at 5 s.
            Assert.Equal(TimeSpan.FromSeconds(30 - videoStart), timeline.TotalRange.Duration);
        }

        [Fact]
        public void Sync_timeline_streams_are_padded_to_one_shared_range()
        {
            var first = Camera(1, ".ts");
            var second = Camera(2, ".ts");
            // The first stream ends at 30 s and the second spans 5–40 s, so both must stretch to
            // the shared 0–40 range.
            var sync = new Timeline { Streams = new[] { Sync(first, (0, 10, 0), (20, 30, 10)), Sync(second, (5, 40, 0)) } };

            var timeline = sync.ToPlaybackTimeline(new[] { EventWith(first, second) });

            // The first stream gets a trailing gap 30–40 at offset 20, which is the second
            // interval's offset 10 plus its 10 s length. The second stream gets a leading gap 0–5.
            Assert.Equal(new[] { "I0-10@0 G10-20@10 I20-30@10 G30-40@20", "G0-5@0 I5-40@0" }, timeline.Streams.Select(Describe));
            // An equal timeline built again hashes the same.
            Assert.Contains(sync.ToPlaybackTimeline(new[] { EventWith(first, second) }), new HashSet<PlaybackTimeline> { timeline });
        }

        [Fact]
        public void Padding_an_empty_stream_adds_no_interval()
        {
            // A stream with no intervals at all.
            var stream = TimelineStream.Empty(Camera(1, ".ts").StreamId);

            Assert.Empty(stream.AddPaddingAroundGaps(TimeSpan.FromSeconds(1)).Intervals);
        }

        [Fact]
        public void Events_without_cameras_give_the_empty_master_timeline()
        {
            // The export player's real handler, built over the real file system.
            var handler = new SyriRio.ExportPlayer.Playback.CreateMasterTimelineHandler(new System.IO.Abstractions.FileSystem(), new ShellObjectWrapper());

            // Same, not Equal: the result must be the shared Empty instance itself.
            Assert.Same(PlaybackTimeline.Empty, handler.Handle(new CreateMasterTimeline(new[] { EventWith() })));
        }

        [Fact]
        public void A_sync_stream_without_a_camera_is_refused()
        {
            // The sync data names camera 3, but the event only has camera 1.
            var sync = new Timeline { Streams = new[] { Sync(Camera(3, ".ts"), (0, 10, 0)) } };

            Assert.Throws<InvalidOperationException>(() => sync.ToPlaybackTimeline(new[] { EventWith(Camera(1, ".ts")) }));
        }
    }
}
