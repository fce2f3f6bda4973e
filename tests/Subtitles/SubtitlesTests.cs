/*
 * Tests WebVTT subtitles made from synthetic transport-stream packets. Part "001" uses the Elx
 * generator, and every other part code uses the SyriRio.Subtitles generator. Output is read back
 * by the Elx overlay generator, which needs a file, and by the Subtitles overlay generator, which
 * takes a TextReader. The tests check cue timings, field values, trigger highlighting and the
 * SeekParse windows. Junk bytes, an adaptation field or a hidden date must not change what is
 * read, while an unescaped quote makes both readers throw a JSON exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using SyriRio.Tests.Support;
using Xunit;
using ElxSubtitles = SyriRio.Elx.Subtitles;
using SubtitlesParse = SyriRio.Subtitles.Parse;

namespace SyriRio.Tests.Subtitles
{
	public class SubtitlesTests
	{
		// time, GPS, GPS speed, officer, vehicle, unit/department
		const uint Shown = 0x01 | 0x02 | 0x04 | 0x40 | 0x80 | 0x100;
		/// <summary>
		/// Trigger bits OR-ed into the visibility word next to the display bits of Shown.
		/// </summary>
		const uint Brakes = 0x200, Lights = 0x800, Mic = 0x1000;
		/// <summary>
		/// Colour tags the expected trigger strings place around a highlighted trigger label.
		/// </summary>
		const string On = @"{\c&H4AC866&}", Off = @"{\c&HFFFFFF&}";

		/// <summary>
		/// GPS text, vehicle, department and all speeds are fixed, so cues differ only by tick,
		/// visibility flags and officer.
		/// </summary>
		static byte[] Telemetry(uint tick, uint visibility, string officer = "Smith") =>
			TransportStream.MetadataPacket(tick, visibility, gps: "40.7128 N@74.0060 W", officer: officer,
				vehicle: "Unit 7", department: "Metro PD", gpsSpeed: 500, patrolSpeed: 30, targetSpeed: 45);

		// Tick 1000 fixes time zero, 1001 changes nothing, 1002 and 1004 each change flags.
		static readonly byte[][] Recording =
		{
			TransportStream.VideoPacket(90000),
			Telemetry(1000, Shown | Mic),
			Telemetry(1001, Shown | Mic),
			Telemetry(1002, Shown | Brakes),
			Telemetry(1004, 0x01 | 0x08 | 0x20 | Lights),
		};

		/// <summary>
		/// Any part other than "001" picks the second generator. The stream is disposed once
		/// generation returns.
		/// </summary>
		static string Generate(string part, IEnumerable<byte[]> packets)
		{
			using (var stream = TransportStream.ToStream(packets))
				return part == "001" ? new ElxSubtitles.VttGenerator().Create(stream) : new SyriRio.Subtitles.VttGenerator().GenerateVttStringFrom(stream);
		}

		/// <summary>
		/// Uses a fresh temp path and deletes the file in finally, even when read throws, as in the
		/// JSON failure test.
		/// </summary>
		static T WithFile<T>(string text, Func<string, T> read)
		{
			var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".vtt");
			File.WriteAllText(path, text);
			try { return read(path); }
			finally { File.Delete(path); }
		}

		/// <summary>
		/// The Elx overlay generator reads from a path, so the text goes through a temp file.
		/// </summary>
		static List<ElxSubtitles.VttEntry> Load(string vtt) =>
			WithFile(vtt, path => new ElxSubtitles.OverlayGenerator(new ElxSubtitles.VttParser()).Create(path).ToList());

		/// <summary>
		/// Multiline makes ^ match at each line start, so each "start --&gt; end" timing line is
		/// captured once per cue.
		/// </summary>
		static string[] Timings(string vtt) => Regex.Matches(vtt, @"^\S+ --> \S+", RegexOptions.Multiline).Select(m => m.Value).ToArray();

		[Theory]
		[InlineData("001")]
		[InlineData("005")]
		public void Changed_metadata_packets_become_cues_that_the_overlay_reader_loads(string part)
		{
			// Four telemetry packets yield two cues: tick 1000 only sets the start and 1001
			// repeats the flags.
			var vtt = Generate(part, Recording);

			Assert.StartsWith("WEBVTT", vtt);
			// The first packet only fixes the start and the unchanged one writes nothing.
			Assert.Equal(new[] { "00:00:00.000 --> 00:00:01.500", "00:00:01.500 --> 00:00:02.000" }, Timings(vtt));

			var entries = Load(vtt);
			Assert.Equal(2, entries.Count);
			var first = entries[0];
			// The overlay Timeframe uses a different notation from the VTT timing line for the
			// same 0–1.5 s span.
			Assert.Equal("0:00:00.00,0:00:01.50", first.Timeframe);
			Assert.Equal(TimeSpan.FromSeconds(1.5), first.Finish);
			Assert.Equal("2020-12-31 10:00:00", first.DateTime);
			Assert.Equal("40.7128 N74.0060 W", first.Gps);
			Assert.Equal("Patrol: 58 MPH", first.PatrolSpeedDisplay);
			Assert.Equal(("Smith", "Unit 7", "Metro PD"), (first.Officer, first.Vehicle, first.Department));
			Assert.Equal("[mic] " + On + "[brakes]" + Off + " [lights]", first.Triggers);

			var second = entries[1];
			// The second cue starts exactly where the first finishes.
			Assert.Equal(TimeSpan.FromSeconds(1.5), second.Start);
			Assert.Equal("Target: 45 MPH", second.RadarSpeedDisplay);
			Assert.Equal("Patrol: 30 MPH", second.PatrolSpeedDisplay);
			Assert.Equal("[mic] [brakes] " + On + "[lights]" + Off, second.Triggers);
			// Hidden GPS and officer keep the earlier values.
			Assert.Equal(("40.7128 N74.0060 W", "Smith"), (second.Gps, second.Officer));
		}

		[Fact]
		public void The_TextReader_reader_gives_the_same_entries()
		{
			var vtt = Generate("001", Recording);
			var expected = Load(vtt);

			// The same VTT text goes to the other reader through a TextReader, with no file.
			var entries = new SubtitlesParse.OverlayGenerator().ParseVttEntries(new StringReader(vtt)).ToList();

			Assert.Equal(expected.Select(e => (e.Timeframe, e.Start, e.Finish, e.Gps, e.Officer, e.Triggers)),
				entries.Select(e => (e.Timeframe, e.Start, e.Finish, e.Gps, e.Officer, e.Triggers)));
			// This reader also fills Speed, which the tuple above leaves out.
			Assert.Equal(new[] { "GPS 58", "GPS 30" }, entries.Select(e => e.Speed));
		}

		[Theory]
		[InlineData("001", 1200, 3000, "00:00:01.500")]
		[InlineData("001", 0, 1500, "00:00:00.000")]
		[InlineData("006", 1200, 3000, "00:00:01.500")]
		public void SeekParse_returns_only_the_cues_starting_in_its_window(string part, int fromMs, int toMs, string start)
		{
			// The text always comes from the "001" generator; part only picks the parser.
			var vtt = Generate("001", Recording);
			var found = new List<string>();
			Action<string, string> collect = (timing, body) => found.Add(timing);
			TimeSpan from = TimeSpan.FromMilliseconds(fromMs), to = TimeSpan.FromMilliseconds(toMs);

			if (part == "001")
				WithFile(vtt, path => { new ElxSubtitles.VttParser().SeekParse(path, from, to, collect); return 0; });
			else
				new SubtitlesParse.VttParser().SeekParse(new StringReader(vtt), from, to, collect);

			// A window of 0–1500 ms still yields one cue, so the cue starting at exactly 1.5 s is
			// not included. The first 12 characters are the cue's start time.
			Assert.Equal(start, Assert.Single(found).Substring(0, 12));
		}

		[Theory]
		[InlineData("001")]
		[InlineData("005")]
		public void A_lost_sync_byte_is_reacquired_and_the_cues_stay_the_same(string part)
		{
			// Five bytes put ahead of the packets, so the 188-byte boundaries no longer line up.
			var junk = new byte[] { 0xFF, 0x00, 0x12, 0x34, 0x56 };

			// The packet read across the junk (the video packet) is lost; the telemetry is not.
			Assert.Equal(Generate(part, Recording), Generate(part, new[] { junk }.Concat(Recording)));
		}

		[Theory]
		[InlineData("001")]
		[InlineData("005")]
		public void A_telemetry_packet_behind_an_adaptation_field_gives_the_same_cue(string part)
		{
			// Recording[3] is the tick 1002 packet. Its payload is moved 20 bytes back and loses
			// its tail, yet the cues must stay identical.
			Assert.Equal(Generate(part, Recording), Generate(part, Recording.Select(p => p == Recording[3] ? TransportStream.WithAdaptationField(p, 20) : p)));
		}

		[Theory]
		[InlineData("001")]
		[InlineData("005")]
		public void A_packet_with_the_date_hidden_still_reads_the_fields_after_it(string part)
		{
			// The second packet clears bit 0x01 (time, per the Shown comment), adds Mic and
			// changes the officer.
			var vtt = Generate(part, new[] { Telemetry(1000, Shown), Telemetry(1001, Shown & ~1u | Mic, "Jones") });

			var cue = Assert.Single(Load(vtt));
			// One cue, from tick 1000 to tick 1001.
			Assert.Equal(TimeSpan.FromSeconds(1), cue.Finish);
			Assert.Equal(("Jones", "Unit 7", "Metro PD", "40.7128 N74.0060 W"), (cue.Officer, cue.Vehicle, cue.Department, cue.Gps));
			Assert.True(cue.Mic);
			// The hidden date keeps the earlier value.
			Assert.Equal("2020-12-31 10:00:00", cue.DateTime);
		}

		[Fact]
		public void A_body_that_is_not_JSON_fails_the_load()
		{
			// Names are written unescaped, so a quote breaks the cue body.
			var vtt = Generate("001", new[] { Telemetry(1000, Shown), Telemetry(1001, Shown | Mic, "Smith \"Jr\"") });

			// Both readers must fail on the same broken text.
			Assert.ThrowsAny<JsonException>(() => Load(vtt));
			Assert.ThrowsAny<JsonException>(() => new SubtitlesParse.OverlayGenerator().ParseVttEntries(new StringReader(vtt)));
		}
	}
}
