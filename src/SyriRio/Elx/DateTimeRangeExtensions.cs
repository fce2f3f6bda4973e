/*
 * Extension methods that treat a sequence of DateTimeRange values as a timeline in the order
 * given: its overall span, the spaces between neighbours, and a repacking with even spacing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyriRio.Elx
{
	public static class DateTimeRangeExtensions
	{
		public static DateTimeRange GetOuterBounds(this IEnumerable<DateTimeRange> ranges)
		{
			if (!ranges.Any())
			{
				return DateTimeRange.Empty;
			}
			return DateTimeRange.From(ranges.Min(x => x.Start), ranges.Max(x=> x.Stop));
		}

		/// <summary>
		/// Each adjacent pair yields the range from the earlier item's Stop to the later item's
		/// Start, so n ranges give n−1 gaps; a pair that overlaps or is out of order yields Empty.
		/// </summary>
		public static IEnumerable<DateTimeRange> GetGaps(this IEnumerable<DateTimeRange> intervals)
		{
			if (!intervals.Any())
			{
				return Enumerable.Empty<DateTimeRange>();
			}
			List<DateTimeRange> gaps = new List<DateTimeRange>();
			DateTimeRange previousInterval = null;
			foreach (DateTimeRange current in intervals)
			{
				if (previousInterval != null)
				{
					DateTime start = previousInterval.Stop;
					DateTime stop = current.Start;
					var range = DateTimeRange.From(start, stop);
					gaps.Add(range);
				}
				previousInterval = current;
			}
			return gaps;
		}

		/// <summary>
		/// Keeps the first range, then places each later range gapSize after the previous Stop with
		/// its own duration: 9:00–10:00 and 13:00–13:30 with five minutes become 9:00–10:00 and
		/// 10:05–10:35.
		/// </summary>
		public static IEnumerable<DateTimeRange> CollapseGaps(this IEnumerable<DateTimeRange> intervals, TimeSpan gapSize)
		{

			if (intervals.Count() <= 1)
			{
				return intervals;
			}

			var collapsed = new List<DateTimeRange>() { intervals.First() };

			DateTimeRange previous = intervals.First();
			foreach (var range in intervals.Skip(1))
			{
				DateTime start = previous.Stop + gapSize;
				DateTime stop = start + range.Duration;
				var next = DateTimeRange.From(start, stop);
				collapsed.Add(next);
				previous = next;
			}
			
			return collapsed;
		}
	}
	}
