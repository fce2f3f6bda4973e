/*
 * Tests the sync pipeline end to end. A .ts file of sync packets is turned into a JSON sync file,
 * and TimelineBuilder reads it into per-camera intervals. TimelineBuilder is also fed raw JSON
 * text and then narrowed by stream name. Each test works in its own temp folder, made when the
 * class is constructed and removed recursively in Dispose.
 */
using System;
using System.IO;
using System.Linq;
using SyriRio.Sync.Core;
using SyriRio.Sync.TimelineCreation;
using SyriRio.SyncPlayback;
using SyriRio.Tests.Support;
using Xunit;

namespace SyriRio.Tests.Sync
{
	public class SyncTimelineTests : IDisposable
	{
		static readonly DateTime T0 = new DateTime(2020, 5, 1, 10, 0, 0);
		/// <summary>
		/// Seconds from the Unix epoch to T0, so a sync packet with S seconds lands at T0.
		/// </summary>
		static readonly uint S = (uint)(T0 - new DateTime(1970, 1, 1)).TotalSeconds;

		/// <summary>
		/// A GUID in the name keeps each test's folder separate.
		/// </summary>
		readonly string _folder = Directory.CreateDirectory(
			Path.Combine(Path.GetTempPath(), "syririo-sync-" + Guid.NewGuid().ToString("N"))).FullName;

		public void Dispose() => Directory.Delete(_folder, true);

		/// <summary>
		/// Reduces a stream to (offset, start, stop) tuples so the whole interval list compares at
		/// once.
		/// </summary>
		static (TimeSpan, DateTime, DateTime)[] Intervals(StreamTimeline stream) =>
			stream.Intervals.Select(i => (i.Offset, i.Start, i.Stop)).ToArray();

		[Fact]
		public void Ts_video_becomes_a_sync_json_file_that_the_builder_reads_into_intervals_skipping_missing_files()
		{
			var video = Path.Combine(_folder, "video.ts");
			// The first packet of the second has 0 us and a later one in that second has 500000 us;
			// the gap after s+1 is more than a second, so a second interval starts at s+5.25.
			TransportStream.WriteFile(video, new[]
			{
				TransportStream.SyncPacket(S, 0, 0xE7),
				TransportStream.SyncPacket(S, 500000, 0xE7),
				TransportStream.SyncPacket(S + 1, 0, 0xE7),
				TransportStream.SyncPacket(S + 5, 250000, 0xE7),
				TransportStream.SyncPacket(S + 6, 0, 0xE7),
			});
			// A non-zero upper byte in the first QoS word holds no NTP source bits.
			File.WriteAllBytes(video, File.ReadAllBytes(video).Select((b, i) => i == 21 ? (byte)0x12 : b).ToArray());

			var result = SyncPlaybackJsonWriterFactory.Create().CreateSyncPlaybackFile(video);

			// The JSON is written next to the video with the same base name, and FilePath is
			// relative to that folder.
			Assert.Equal((SyncDataResultStatus.SyncData, "video.json"), (result.Status, result.FilePath));
			var points = Newtonsoft.Json.JsonConvert.DeserializeObject<SyncData>(File.ReadAllText(Path.Combine(_folder, result.FilePath))).DataPoints;
			// Every data point must carry these same three values, despite the altered byte at
			// index 21.
			Assert.All(points, p => Assert.Equal((7, 0, 7), (p.NtpOffset, p.GpsLockLevel, p.ConfidenceScore)));
			var request = new TimelineRequest();
			request.Add("camera 1", Path.Combine(_folder, result.FilePath));
			// No file exists at this path, so this camera gives no stream.
			request.Add("camera 2", Path.Combine(_folder, "missing.json"));
			var timeline = new TimelineBuilder().Create(request);

			// The timeline spans the first to the last sync point: S gives T0, and S + 6 gives T0
			// + 6 s.
			Assert.Equal((T0, T0.AddSeconds(6)), (timeline.Start, timeline.Stop));
			var stream = Assert.Single(timeline.Streams);
			Assert.Equal("camera 1", stream.Name);
			// The second interval's offset of 1 s equals the length of the first interval, T0 to
			// T0 + 1 s.
			Assert.Equal(new[]
			{
				(TimeSpan.Zero, T0, T0.AddSeconds(1)),
				(TimeSpan.FromSeconds(1), T0.AddSeconds(5.25), T0.AddSeconds(6)),
			}, Intervals(stream));
		}

		[Fact]
		public void Json_text_builds_a_timeline_skipping_blank_text_and_the_name_filter_narrows_it()
		{
			const string camera1 = "{\"Start\":\"2020-05-01T10:00:00\",\"Stop\":\"2020-05-01T10:01:00\",\"Intervals\":[" +
				"{\"Offset\":\"00:00:00\",\"Start\":\"2020-05-01T10:00:00\",\"Stop\":\"2020-05-01T10:01:00\"}]}";
			const string camera2 = "{\"Start\":\"2020-05-01T10:00:30\",\"Stop\":\"2020-05-01T10:02:00\",\"Intervals\":[" +
				"{\"Offset\":\"00:00:00\",\"Start\":\"2020-05-01T10:00:30\",\"Stop\":\"2020-05-01T10:01:00\"}," +
				"{\"Offset\":\"00:00:30\",\"Start\":\"2020-05-01T10:01:30\",\"Stop\":\"2020-05-01T10:02:00\"}]}";
			var request = new TimelineRequest();
			request.Add(new SyncFileDatum("camera 1", camera1));
			// Whitespace-only text adds no stream.
			request.Add(new SyncFileDatum("blank", " \r\n "));
			request.Add(new SyncFileDatum("camera 2", camera2));
			var builder = new TimelineBuilder();

			var timeline = builder.Create(request);
			// "camera 9" matches no stream and is ignored. Start and stop narrow to camera 2's own
			// range, not the full two minutes.
			var camera2Only = builder.Create(timeline, "camera 2", "camera 9");

			Assert.Equal((T0, T0.AddMinutes(2)), (timeline.Start, timeline.Stop));
			Assert.Equal(new[] { "camera 1", "camera 2" }, timeline.Streams.Select(s => s.Name));
			Assert.Equal((T0.AddSeconds(30), T0.AddMinutes(2)), (camera2Only.Start, camera2Only.Stop));
			var stream = Assert.Single(camera2Only.Streams);
			Assert.Equal(new[]
			{
				(TimeSpan.Zero, T0.AddSeconds(30), T0.AddMinutes(1)),
				(TimeSpan.FromSeconds(30), T0.AddSeconds(90), T0.AddMinutes(2)),
			}, Intervals(stream));
		}
	}
}
