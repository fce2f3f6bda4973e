/*
 * Loads recorder event XML through SyriRioXmlSerializer and checks four things: the values read,
 * the round trip on write, the rebuild of an early stop time, and the exception raised for files
 * that are not event XML. Each test instance gets its own temp folder, created in a field
 * initializer and deleted with its contents in Dispose. WriteFile puts each file into that folder
 * with trailing NUL bytes. Reading is done from a path and from a TextReader; writing is done to a
 * PathString and to a TextWriter.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Text;
using SyriRio.Dvr;
using SyriRio.Dvr.Event.Xml;
using SyriRio.Elx;
using Xunit;

namespace SyriRio.Tests.EventXml
{
	public class EventXmlTests : IDisposable
	{
		/// <summary>
		/// A sample event with two streams: the first has two files and the second has none. The
		/// extra site and lens attributes are ones the round-trip test checks are kept on rewrite.
		/// </summary>
		const string EventXml =
			"<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
			"<recording-event reid=\"00:11:22:33:44:55-1000\" start-tick=\"1000\" stop-tick=\"1599\" " +
			"start-time=\"2020-05-01T10:00:00Z\" stop-time=\"2020-05-01T10:05:00Z\" dvr=\"V300\" " +
			"tagsComplete=\"true\" part=\"1\" totalParts=\"2\" groupid=\"group-1\" site=\"north\">\n" +
			"  <info><officer id=\"42\">Jane Doe</officer><dept>6f9619ff-8b86-d011-b42d-00cf4fc964ff</dept>" +
			"<vehicle>Unit 7</vehicle><protected>false</protected></info>\n" +
			"  <etl><eti fld=\"EventCategory\">Traffic</eti><eti fld=\"Plate\">ABC123</eti></etl>\n" +
			"  <video><metadata name=\"meta.xml\" />\n" +
			"    <streams>\n" +
			"      <stream num=\"1\" audio-left=\"Officer\" audio-right=\"Car\" lens=\"wide\">" +
			"<file name=\"tick1000-tick1200.ts\" /><file name=\"tick1300-tick1599.ts\" /></stream>\n" +
			"      <stream num=\"2\" audio-left=\"Mic\" audio-right=\"Mic\" />\n" +
			"    </streams>\n" +
			"  </video>\n" +
			"</recording-event>\n";

		/// <summary>
		/// xUnit creates a new class instance for each test, so each test gets its own uniquely
		/// named folder and no two tests share files.
		/// </summary>
		readonly string _folder = Directory.CreateDirectory(
			Path.Combine(Path.GetTempPath(), "syririo-xml-" + Guid.NewGuid().ToString("N"))).FullName;
		readonly SyriRioXmlSerializer _serializer = new SyriRioXmlSerializer(new FileSystem());

		public void Dispose() => Directory.Delete(_folder, true);

		string WriteFile(string name, string text)
		{
			var path = Path.Combine(_folder, name);
			// Recorders pad event files with NUL bytes.
			System.IO.File.WriteAllBytes(path, Encoding.UTF8.GetBytes(text).Concat(new byte[16]).ToArray());
			return path;
		}

		[Fact]
		public void Event_file_with_trailing_nuls_reads_the_values_the_loader_uses()
		{
			var e = _serializer.Deserialize<RecordingEvent>(WriteFile("event.xml", EventXml));

			Assert.Equal("00:11:22:33:44:55-1000", e.Id);
			// The Z suffix gives a UTC DateTime.
			Assert.Equal(new DateTime(2020, 5, 1, 10, 0, 0, DateTimeKind.Utc), e.StartTime);
			Assert.Equal(TimeSpan.FromMinutes(5), e.StopTime - e.StartTime);
			Assert.Equal(DvrType.V300, e.DvrType);
			Assert.True(e.TagsComplete);
			Assert.Equal((1, 2), (e.Part.Value, e.TotalParts.Value));
			Assert.Equal("group-1", e.GroupId);
			Assert.Equal((42, "Jane Doe"), (e.Info.Officer.Id, e.Info.Officer.Name));
			Assert.Equal(Guid.Parse("6f9619ff-8b86-d011-b42d-00cf4fc964ff"), e.Info.DepartmentId);
			Assert.Equal("Unit 7", e.Info.VehicleId);
			Assert.Equal(new[] { ("EventCategory", "Traffic"), ("Plate", "ABC123") },
				e.EventTagList.Items.Select(t => (t.FieldLabel, t.Answer)));
			// The second stream has no files but is still listed.
			Assert.Equal(new[] { (1, "Officer", "Car"), (2, "Mic", "Mic") },
				e.Video.Streams.Select(s => (s.Number, s.AudioLeft, s.AudioRight)));
			// (1200 - 1000 + 1599 - 1300) half-second ticks.
			Assert.Equal(TimeSpan.FromSeconds(249), e.Video.Streams[0].GetDuration());
		}

		[Fact]
		public void Round_trip_keeps_unknown_attributes_and_links_and_drops_links_when_the_last_is_removed()
		{
			var path = WriteFile("event.xml", EventXml);
			var e = _serializer.Deserialize<RecordingEvent>(path);
			// This add differs from the previous one only in case. The readback shows it creates
			// no duplicate and that the first casing is kept.
			e.AddLink("AA:BB:CC:DD:EE:FF-5");
			e.AddLink("aa:bb:cc:dd:ee:ff-5");
			e.AddLink("AA:BB:CC:DD:EE:FF-6");
			_serializer.Serialize((PathString)path, e);

			var text = System.IO.File.ReadAllText(path);
			Assert.Contains("site=\"north\"", text);
			Assert.Contains("lens=\"wide\"", text);
			// The dvr attribute is written in lower case, although the source said V300.
			Assert.Contains("dvr=\"v300\"", text);
			var back = _serializer.Deserialize<RecordingEvent>(path);
			Assert.Equal(new[] { "AA:BB:CC:DD:EE:FF-5", "AA:BB:CC:DD:EE:FF-6" },
				back.EventLinks.Items.Select(l => l.RecordingEventId));
			// The stop time survives the write unchanged.
			Assert.Equal(e.StopTime, back.StopTime);

			// Removal matches case-insensitively, so these two calls remove both links.
			back.RemoveLink("aa:bb:cc:dd:ee:ff-5");
			back.RemoveLink("AA:BB:CC:DD:EE:FF-6");
			var writer = new StringWriter();
			_serializer.Serialize(writer, back);
			// With no links left, the writer leaves out the links element entirely rather than
			// writing an empty one.
			Assert.DoesNotContain("<links", writer.ToString());
		}

		[Fact]
		public void Stop_time_before_2005_10_01_is_rebuilt_from_the_ticks()
		{
			// The stop time is moved to 2005-09-30, before the cutoff named in the test, so the
			// reader derives the stop time from the ticks instead.
			var legacy = EventXml.Replace("2020-05-01T10:05:00Z", "2005-09-30T00:00:00Z");

			// Read from a StringReader, so there is no file and no NUL padding.
			var e = _serializer.Deserialize<RecordingEvent>(new StringReader(legacy));

			// (1599 + 1 - 1000) >> 1 = 300 seconds.
			Assert.Equal(e.StartTime.AddSeconds(300), e.StopTime);
		}

		[Theory]
		[InlineData("<?xml version=\"1.0\"?><audit-log><entry /></audit-log>")]
		[InlineData("not xml at all")]
		[InlineData("")]
		public void A_file_that_is_not_event_xml_throws_the_InvalidOperationException_the_loader_catches(string text)
		{
			// The empty case produces a file holding only the 16 NULs.
			var path = WriteFile("other.xml", text);

			// Valid XML with another root, malformed text and a NUL-only file all throw the same
			// exception type.
			Assert.Throws<InvalidOperationException>(() => _serializer.Deserialize<RecordingEvent>(path));
		}
	}
}
