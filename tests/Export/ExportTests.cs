/*
 * Copies the SampleExport folder from the test output into a fresh temp directory and reads it
 * through the request handlers. It uses a MediatR Mediator whose single-instance factory looks
 * handlers up in a dictionary. Register keys each handler by its closed IRequestHandler interface;
 * a type that is not registered makes the factory return null. ExportPlayerRecordedEventService
 * loads in the background, so Load waits on IsRefreshing before reading AllEvents. Describe and
 * Relative reduce cameras and URIs to short paths relative to the export, and Dispose deletes the
 * temp parent together with the copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using MediatR;
using SuccincT.Options;
using SyriRio.Dvr;
using SyriRio.Elx;
using SyriRio.Elx.Subtitles;
using SyriRio.ExportPlayer.Playback;
using SyriRio.Tests.Support;
using SyriRio.UI.Playback;
using Xunit;

namespace SyriRio.Tests.Export
{
    /// <summary>Reads a temp copy of tests/SampleExport through the handlers AppBootstrapper registers.</summary>
    public class ExportTests : IDisposable
    {
        /// <summary>
        /// Start time of the sample events. Every timeline number below is a count of seconds from
        /// this instant.
        /// </summary>
        static readonly DateTime T0 = new DateTime(2021, 3, 4, 10, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// CreateTempSubdirectory makes a unique parent folder. The copy goes into its SampleExport
        /// child, and Dispose removes the parent.
        /// </summary>
        readonly string _root = Path.Combine(Directory.CreateTempSubdirectory("export").FullName, "SampleExport");
        readonly Dictionary<Type, object> _handlers = new Dictionary<Type, object>();
        readonly IMediator _mediator;

        public ExportTests()
        {
            // The sample is copied for each test, so tests that write files, such as the generated
            // vtt or the Event folder, leave the source sample unchanged.
            Microsoft.VisualBasic.FileIO.FileSystem.CopyDirectory(Path.Combine(AppContext.BaseDirectory, "SampleExport"), _root);
            var fileSystem = new FileSystem();
            // The multi-instance factory returns nothing, so published notifications reach no
            // handler.
            _mediator = new Mediator(t => _handlers.GetValueOrDefault(t), t => Enumerable.Empty<object>());
            Register(new RetrieveRecordedEventsHandler(fileSystem, _mediator, new SyriRioXmlSerializer(fileSystem)));
            Register(new RetrieveRecordedEventHandler(fileSystem));
            Register(new CreateMasterTimelineHandler(fileSystem, new ShellObjectWrapper()));
            Register(new GenerateSubtitlesFileHandler(fileSystem, new SyriRio.Subtitles.VttGenerator()));
            Register(new ParseSubtitlesFileHandler(_mediator, fileSystem, new OverlayGenerator(new VttParser())));
        }

        public void Dispose() => Directory.Delete(Path.GetDirectoryName(_root), true);

        /// <summary>
        /// The key is the closed generic interface type, which is the type the mediator passes to
        /// its factory.
        /// </summary>
        void Register<TRequest, TResponse>(IRequestHandler<TRequest, TResponse> handler) where TRequest : IRequest<TResponse>
            => _handlers[typeof(IRequestHandler<TRequest, TResponse>)] = handler;

        // NotifyOfPath loads on another thread: wait for IsRefreshing to go true, then false.
        List<RecordedEvent> Load(ExportPlayerRecordedEventService service, string folder = "")
        {
            // The wait is set up before NotifyOfPath so that no change is missed. SkipWhile drops
            // the leading false values, FirstAsync takes the first false after a true, and Timeout
            // fails the wait after 20 seconds instead of hanging.
            var loaded = service.IsRefreshing.SkipWhile(r => !r).FirstAsync(r => !r).Timeout(TimeSpan.FromSeconds(20)).ToTask();
            // A null folder is passed through as null; an empty string makes the path the export
            // root itself.
            service.NotifyOfPath(folder == null ? null : Path.Combine(_root, folder));
            loaded.Wait();
            // AllEvents is read once, after loading has ended.
            return service.AllEvents.FirstAsync().Wait().ToList();
        }

        /// <summary>
        /// Finds an event by the number at the end of its Reid; Single throws if the number is
        /// missing or appears twice.
        /// </summary>
        static RecordedEvent Event(IEnumerable<RecordedEvent> events, string number) => events.Single(e => e.Reid == Reid.Create("00:11:22:33:44:55-" + number));

        /// <summary>
        /// Prints "-" for an absent URI, so missing files show up in the expected strings.
        /// </summary>
        string Relative(Option<Uri> uri, string folder = "") => uri.HasValue ? Path.GetRelativePath(Path.Combine(_root, folder), uri.Value.LocalPath) : "-";

        // Number, folder: video, subtitles, sync and thumbnail paths inside it, HasSubtitles, AudioChannels.
        string Describe(CameraStream c)
        {
            // VideoUri must be present here, because Value throws on an empty option.
            var folder = Path.GetDirectoryName(c.VideoUri.Value.LocalPath);
            return $"{c.StreamNumber} {Path.GetRelativePath(_root, folder)}: {string.Join(" ", new[] { c.VideoUri, c.SubtitlesPath, c.SyncDataPath, c.ThumbnailUri }.Select(u => Relative(u, folder)))} {c.HasSubtitles} {c.AudioChannels}";
        }

        [Fact]
        public void Loads_one_event_per_reid_with_its_details_and_cameras_skipping_other_xml()
        {
            var service = new ExportPlayerRecordedEventService(_mediator);
            var selected = new List<RecordedEvent>();
            using var subscription = service.MainEvent.Subscribe(selected.Add);

            var events = Load(service);

            Assert.Equal(2, events.Count);
            var stop = Event(events, "1001");
            // Several properties are compared as a single tuple, so a failure shows all of them at
            // once.
            Assert.Equal((T0, 30.0, "Smith, John", "DUI", "Car 54", DvrDeviceType.M500), (stop.StartTime, stop.Duration.TotalSeconds, (string)stop.Officer.Name, (string)stop.Category, stop.DeviceId.ToString(), stop.DvrDeviceType));
            Assert.Equal(("Case Number=2021-0001", "TrafficStop/AuditLog.html", "-", false), (string.Join(",", stop.SecondaryTags.Select(t => $"{t.Key}={t.Answer}")),
                Relative(stop.AuditLogPath), Relative(stop.LegacyAuditLogPath), stop.SplitInformation.HasValue));
            Assert.Equal(new[]
            {
                "1 TrafficStop/Camera 1: video.mp4 video.vtt video.json Thumbnails/front.jpg True Stereo",
                "2 TrafficStop/Camera 2: video.mp4 - - - False Stereo",
            }, stop.Cameras.Select(Describe));

            var pursuit = Event(events, "1002");
            var split = pursuit.SplitInformation.Value;
            Assert.Equal(("Jones, Ann", "UNCATEGORIZED", DvrDeviceType.Ferrari, 0, "-", "Pursuit/AuditLog.wgva", "00:11:22:33:44:55-1000 1/2"), ((string)pursuit.Officer.Name, (string)pursuit.Category,
                pursuit.DvrDeviceType, pursuit.SecondaryTags.Count, Relative(pursuit.AuditLogPath), Relative(pursuit.LegacyAuditLogPath), $"{split.GroupId} {split.PartNumber}/{split.TotalParts}"));
            // Its sync file says DataPresent false; the .ts names the .vtt that is generated on first show.
            Assert.Equal(new[] { "1 Pursuit/Camera 1: video.ts video.vtt - - True None" }, pursuit.Cameras.Select(Describe));

            // The values seen on MainEvent are null at subscription, then the first event after
            // loading, then the event selected here.
            service.SelectReid(events[1].Reid).Wait();
            Assert.Equal(new[] { null, events[0], events[1] }, selected);
            // Refreshing has finished after the selection.
            Assert.False(service.IsRefreshing.FirstAsync().Wait());
        }

        [Theory]
        [InlineData(null)]
        [InlineData("Missing")]
        public void A_load_without_a_folder_or_from_a_missing_one_ends_with_no_events(string folder)
        {
            // A null folder and a missing folder both end refreshing with an empty list, rather
            // than throwing or timing out.
            Assert.Empty(Load(new ExportPlayerRecordedEventService(_mediator), folder));
        }

        [Fact]
        public void Master_timeline_takes_sync_intervals_from_the_json_and_runs_the_others_from_the_event_start()
        {
            var timeline = _mediator.Send(new CreateMasterTimeline(Load(new ExportPlayerRecordedEventService(_mediator))));

            // Without sync data Camera 2 runs its MP4 header's 25 s from the event start; TagLib reads
            // no .ts, so the Pursuit camera gets a zero-length interval.
            Assert.Equal(new[]
            {
                "00:11:22:33:44:55-1001 - Camera 1: I0-10@0 G10-20@10 I20-30@10 G30-60@20",
                "00:11:22:33:44:55-1001 - Camera 2: I0-25@0 G25-60@25",
                "00:11:22:33:44:55-1002 - Camera 1: G0-60@0 I60-60@0",
            }, timeline.Streams.Select(s => $"{s.StreamId}: " + string.Join(" ", s.Intervals.Select(i =>
                $"{(i.IsGap ? "G" : "I")}{(i.Range.Start - T0).TotalSeconds}-{(i.Range.Stop - T0).TotalSeconds}@{i.VideoOffset.TotalSeconds}"))));
        }

        [Fact]
        public void Overlay_entries_are_read_from_the_cameras_vtt_and_generated_from_its_ts_when_missing()
        {
            // Visibility 0x1 shows the time, 0x1000 the mic: on, off, on; each later packet closes a cue with its own state.
            var vtt = Path.Combine(_root, "Pursuit", "Camera 1", "video.vtt");
            File.Delete(vtt); // left by a run of the program on the sample, if any
            // The .ts file takes the deleted vtt's name and sits beside it, so the handler has to
            // generate the overlay from it.
            TransportStream.WriteFile(Path.ChangeExtension(vtt, ".ts"), new[] { 1000u, 1002u, 1004u }.Select(t => TransportStream.MetadataPacket(t, t == 1002 ? 0x1u : 0x1001u)));
            var events = Load(new ExportPlayerRecordedEventService(_mediator));

            // Sends ParseSubtitlesFile for the first camera of each event, with that camera's
            // subtitle path and video. Each entry is formatted as start-finish in seconds, then
            // speed, then mic.
            var entries = new[] { Event(events, "1001"), Event(events, "1002") }.Select(e => e.Cameras.First())
                .Select(c => _mediator.Send(new ParseSubtitlesFile(c.SubtitlesPath, c.VideoUri)).Select(x => $"{x.Start.TotalSeconds}-{x.Finish.TotalSeconds} {x.PatrolSpeed} {x.Mic}").ToArray());

            // The 1001 camera reads its existing vtt and gives one 10 s cue with speed 35 and the
            // mic on. The generated cues are each two half-second ticks long, so 0-1 s and 1-2 s,
            // and they carry no speed.
            Assert.Equal(new[] { new[] { "0-10 35 True" }, new[] { "0-1  False", "1-2  True" } }, entries);
            Assert.True(File.Exists(vtt));
        }

        [Theory]
        [InlineData("Camera 1", "v300", "Wireless", "none", "1 Mono")]
        [InlineData("camera_2", "4re", "Wireless", "Cabin", "2 Stereo")]
        [InlineData("Stream1", "m200", "NONE", "none", "1 None")]
        [InlineData("Camera 12", "m500", "Wireless", "Cabin", "")]
        [InlineData("Camera 1|../Camera 1", "v300", "Wireless", "none", "1 Mono")]
        public void A_stream_folder_is_matched_by_name_and_its_audio_follows_the_device_and_channel_names(string folder, string dvr, string left, string right, string expected)
        {
            // Each row builds a new Event folder, with its own event.xml, beside the sample
            // events.
            var eventFolder = Path.Combine(_root, "Event");
            // A "|" separates several folders. In the last row the second folder resolves outside
            // Event, yet stream 1 is still found, just as in the first row.
            foreach (var name in folder.Split('|'))
            {
                Directory.CreateDirectory(Path.Combine(eventFolder, name));
                File.WriteAllText(Path.Combine(eventFolder, name, "video.mp4"), "");
            }
            // Streams 1 and 2 are both declared with the same channel names. Only streams whose
            // folder is found appear in the result, so Camera 12 matches neither and the expected
            // string is empty.
            var streams = string.Concat(new[] { 1, 2 }.Select(n => $"<stream num=\"{n}\" audio-left=\"{left}\" audio-right=\"{right}\" />"));
            File.WriteAllText(Path.Combine(eventFolder, "event.xml"), $"<recording-event reid=\"00:11:22:33:44:55-1003\" start-time=\"2021-03-04T10:00:00Z\" " +
                $"stop-time=\"2021-03-04T10:00:30Z\" dvr=\"{dvr}\"><info><officer id=\"1\">Lee</officer></info><video><streams>{streams}</streams></video></recording-event>");

            // Sends the request directly rather than through the service, and expects exactly one
            // event.
            var recordedEvent = _mediator.Send(new RetrieveRecordedEventsRequest(eventFolder)).Single();

            // Each camera prints its number and its AudioChannels. For example, v300 with
            // Wireless/none gives Mono, 4re with Wireless/Cabin gives Stereo, and m200 with
            // NONE/none gives None.
            Assert.Equal(expected, string.Join(",", recordedEvent.Cameras.Select(c => $"{c.StreamNumber} {c.AudioChannels}")));
        }
    }
}
