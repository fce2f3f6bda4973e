/*
 * Exercises the domain value types through their public operators and factories: string-backed
 * identifiers, value objects, an async cache, enumeration classes, the date-range gap helpers and
 * the Response success/failure type. Each test builds its values inline. Most ranges come from
 * Range, which offsets minutes from the fixed instant T0, so expected ranges can be written as
 * small integers. The static T0 is the only state the tests share.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MediatR;
using SyriRio.Elx;
using SyriRio.Elx.Enumerations;
using Xunit;

namespace SyriRio.Tests.Core
{
	public class ValueTypesTests
	{
		/// <summary>
		/// Fixed base instant with an Unspecified kind. Every range below is measured from it, so
		/// only the minute offsets differ between ranges.
		/// </summary>
		static readonly DateTime T0 = new DateTime(2020, 12, 31, 10, 0, 0);

		/// <summary>
		/// Builds a range from two minute offsets; for example, Range(0, 5) spans T0 to T0 + 5 min.
		/// The bounds go to From in the order given, so a reversed pair gives an empty range, as
		/// the IsEmpty check below shows.
		/// </summary>
		static DateTimeRange Range(int fromMinutes, int toMinutes) =>
			DateTimeRange.From(T0.AddMinutes(fromMinutes), T0.AddMinutes(toMinutes));

		[Fact]
		public void String_equivalents_compare_by_value_and_Reid_and_PathString_ignore_case()
		{
			Reid reid = "AA:BB:CC:DD:EE:FF-123";
			Reid lower = "aa:bb:cc:dd:ee:ff-123";
			Assert.True(reid == lower);
			// Equal values must hash equally, so case-insensitive equality needs a
			// case-insensitive hash as well.
			Assert.Equal(reid.GetHashCode(), lower.GetHashCode());
			Assert.True(reid != (Reid)"AA:BB:CC:DD:EE:FF-124");
			// A null string gives the empty Reid rather than throwing.
			Assert.True(Reid.Create(null).IsEmpty);

			PathString path = "/Export/Camera1/Video.TS";
			Assert.True(path == (PathString)"/export/camera1/video.ts");
			// Comparing with null through == gives false, so the operator accepts a null
			// right-hand side.
			Assert.False(path == null);
			// A character invalid in a name is replaced; the root and the folder separators stay.
			var folder = Path.Combine(Path.GetTempPath(), "case 1");
			// The folder name contains a space, which is valid and must survive; only the NUL
			// inside the file name is replaced.
			Assert.Equal(Path.Combine(folder, "a_b.ts"), (string)new PathString(Path.Combine(folder, "a\0b.ts")).StripInvalidCharacters("_"));

			// DeviceId keeps the base comparison, which is ordinal.
			Assert.True(DeviceId.From("KITT") == DeviceId.From("KITT"));
			Assert.False(DeviceId.From("KITT") == DeviceId.From("kitt"));
		}

		[Fact]
		public void Value_objects_are_equal_by_value_and_null_safe()
		{
			Assert.True(Range(0, 5) == Range(0, 5));
			Assert.True(Range(0, 5) != Range(0, 6));
			// A null right-hand side gives false rather than a NullReferenceException.
			Assert.False(Range(0, 5) == null);
			Assert.True(DateTimeRange.From(T0, T0.AddMinutes(-1)).IsEmpty);

			var id = CameraStreamId.From("AA:BB:CC:DD:EE:FF-123", StreamNumber.From(2));
			// Equality of the composite id follows its Reid's case-insensitive comparison together
			// with the stream number.
			Assert.Equal(id, CameraStreamId.From("aa:bb:cc:dd:ee:ff-123", StreamNumber.From(2)));
			Assert.NotEqual(id, CameraStreamId.From("AA:BB:CC:DD:EE:FF-123", StreamNumber.From(3)));
			// Same rather than Equal: for an empty Reid with stream 0, From returns the shared
			// Empty instance, so a reference comparison with Empty also holds.
			Assert.Same(CameraStreamId.Empty, CameraStreamId.From(Reid.Empty, StreamNumber.From(0)));
			// The text form joins the Reid as given with "Camera" and the stream number.
			Assert.Equal("AA:BB:CC:DD:EE:FF-123 - Camera 2", id.ToString());
		}

		[Fact]
		public void The_cache_shares_a_lookup_and_runs_a_failed_one_again()
		{
			var cache = new AsyncMemoryCache();
			// A fresh key on every run means no earlier entry can answer the first lookup.
			var key = Guid.NewGuid().ToString();

			// The first factory faults. The next line expects the cache not to keep this faulted
			// task, so the second call runs its own factory and gets 2.
			Assert.True(cache.GetOrAdd(key, () => Task.FromException<int>(new IOException("locked"))).IsFaulted);
			Assert.Equal(2, cache.GetOrAdd(key, () => Task.FromResult(2)).Result);
			// The key now holds a completed task, so this factory is not used and the cached 2
			// comes back.
			Assert.Equal(2, cache.GetOrAdd(key, () => Task.FromResult(3)).Result);
		}

		[Fact]
		public void StreamNumber_converts_to_int_and_orders_by_number()
		{
			StreamNumber two = StreamNumber.From(2);
			// Implicit conversion to int.
			int number = two;
			Assert.Equal(2, number);
			Assert.True(two == 2);
			// From also accepts a StreamNumber and gives an equal value.
			Assert.Equal(two, StreamNumber.From(two));
			Assert.Equal("2", two.ToString());
			// Ordering is numeric: 2 comes before 10, where string order would put "10" first.
			Assert.True(two.CompareTo(StreamNumber.From(10)) < 0);
		}

		[Theory]
		[InlineData(16, "M200")]
		[InlineData(17, "VX650")]
		[InlineData(4, "V300")]
		public void DvrDeviceType_FromValue_gives_the_declared_member(int value, string displayName)
		{
			var type = DvrDeviceType.FromValue(value);
			// Same instance as the one GetAll lists, so FromValue returns the declared member
			// itself; Single also proves that the value appears only once.
			Assert.Same(DvrDeviceType.GetAll().Single(x => x.Value == value), type);
			Assert.Equal(displayName, type.ToString());
		}

		[Fact]
		public void Enumerations_list_their_members_and_reject_unknown_values()
		{
			// The value 99 matches no member, so FromValue throws ArgumentException instead of
			// returning null.
			Assert.Throws<ArgumentException>(() => DvrDeviceType.FromValue(99));
			Assert.Equal(7, DvrDeviceType.GetAll().Length);
			// AllVisible holds exactly these two members, in this order.
			Assert.Equal(new[] { EventTagAnswerValidation.AlphaNumeric, EventTagAnswerValidation.Numeric }, EventTagAnswerValidation.AllVisible);
			Assert.True(HasSyncData.FromValue(true).ToBool());
			Assert.False(HasSyncData.FromValue(false).ToBool());
		}

		[Theory]
		[InlineData("/C:/Export/Camera1/1000-1200.TS", "TransportStream")]
		[InlineData("/C:/Export/Camera1/1000-1200.wgv", "TransportStream")]
		[InlineData("/C:/Export/Camera1/1000-1200.mp4", "Unknown")]
		[InlineData("", "Unknown")]
		public void VideoFormat_is_matched_by_extension(string path, string expected)
		{
			// Matching uses only the extension. The upper-case .TS row and .wgv both give
			// TransportStream, while .mp4 and an empty path give Unknown.
			var format = VideoFormat.MatchByExtension(path);
			Assert.Same(expected == "Unknown" ? VideoFormat.Unknown : VideoFormat.TransportStream, format);
		}

		[Fact]
		public void Gaps_lie_between_neighbours_touching_gives_zero_and_overlap_gives_Empty()
		{
			// Each range is paired with the next one. 0-10 then 15-20 leaves 10-15. 15-20 then
			// 20-30 touch, which gives a zero-length 20-20. 20-30 then 25-40 overlap, which gives
			// Empty. So four ranges give three gaps.
			var gaps = new[] { Range(0, 10), Range(15, 20), Range(20, 30), Range(25, 40) }.GetGaps().ToArray();

			Assert.Equal(new[] { Range(10, 15), Range(20, 20), DateTimeRange.Empty }, gaps);
			Assert.Equal(TimeSpan.Zero, gaps[1].Duration);
			// No ranges give no gaps, and the empty input does not throw.
			Assert.Empty(new DateTimeRange[0].GetGaps());
		}

		[Fact]
		public void CollapseGaps_lays_ranges_back_to_back_keeping_durations()
		{
			// Each range keeps its length and starts one minute, the gap argument, after the
			// previous one ends. The first range, 0-30, stays where it is; 240-250 moves to 31-41,
			// and 300-305 moves to 42-47.
			var collapsed = new[] { Range(0, 30), Range(240, 250), Range(300, 305) }.CollapseGaps(TimeSpan.FromMinutes(1));

			Assert.Equal(new[] { Range(0, 30), Range(31, 41), Range(42, 47) }, collapsed);
		}

		[Fact]
		public void Success_flows_through_Select_and_failure_carries_its_reasons()
		{
			// On success, Select runs the continuation, so 21 becomes 42.
			var doubled = Response.FromSuccess(21).Select(x => Response.FromSuccess(x * 2));
			Assert.True(doubled.Succeeded);
			Assert.Equal(42, doubled.ValueOrDefault(-1));
			Assert.Empty(doubled.ReasonsOrEmpty());

			var called = false;
			// On failure, Select skips the lambda, so called stays false. It passes the failure on
			// with its new string value type, and OnFailure still sees the original reason.
			var failed = Response.FromFailure<int>(Reason.From("no video"))
				.Select(x => { called = true; return Response.FromSuccess(x.ToString()); })
				.OnFailure(reasons => Assert.Equal("no video", reasons.Single().Value));
			Assert.False(called);
			Assert.True(failed.Failed);
			Assert.Equal("none", failed.ValueOrDefault("none"));
			// A reason built from text alone carries Unit.Default as its data.
			Assert.Equal(Unit.Default, failed.ReasonsOrEmpty().Single().Data);
		}

		[Fact]
		public void OnFailure_with_a_result_turns_a_success_into_a_failure_with_the_empty_reason()
		{
			// On a success, the handler's value is not used; the result is a failure whose only
			// reason is Reason<Unit>.Empty.
			var fromSuccess = Response.FromSuccess(1).OnFailure(reasons => Response.FromSuccess("recovered"));
			// On a failure, the handler turns the reason text into the success value.
			var fromFailure = Response.FromFailure("broken").OnFailure(reasons => Response.FromSuccess(reasons.Single().Value));

			Assert.Same(Reason<Unit>.Empty, fromSuccess.ReasonsOrEmpty().Single());
			Assert.Equal("broken", fromFailure.ValueOrDefault(null));
		}
	}
}
