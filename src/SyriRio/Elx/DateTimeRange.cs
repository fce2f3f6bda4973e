/*
 * Represents a closed span of time from Start to Stop with a precomputed Duration, compared by
 * both ends. The From factories return the shared Empty range, with both ends at
 * DateTime.MinValue, on reversed or negative input instead of throwing, while the private
 * constructor still rejects Start after Stop.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace SyriRio.Elx
{
	public class DateTimeRange : ValueObject<DateTimeRange>
	{
		public static readonly DateTimeRange Empty = new DateTimeRange(DateTime.MinValue, DateTime.MinValue);
		public DateTime Start { get; }

		public DateTime Stop { get; }

		public TimeSpan Duration { get; }

		private DateTimeRange(DateTime start, DateTime stop)
		{
			if (start > stop)
				throw new ArgumentOutOfRangeException(
					string.Format("Start must be before End (found {0} > {1}).", start, stop));
			Start = start;
			Stop = stop;
			Duration = Stop - Start;
		}
		
		public static DateTimeRange From(DateTime start, DateTime end)
		{
			if ((start == DateTime.MinValue && end == DateTime.MinValue) || start > end)
			{
				return Empty;
			}
			return new DateTimeRange(start, end);
		}
	
		public static DateTimeRange From(DateTime start, TimeSpan duration)
		{
			// && binds tighter than ||, so this gives Empty for MinValue with zero duration or for
			// any negative duration; a start plus duration beyond DateTime.MaxValue throws from
			// Add.
			if (start == DateTime.MinValue && duration == TimeSpan.Zero || duration < TimeSpan.Zero)
			{
				return Empty;
			}
			DateTime stop = start.Add(duration);
			return new DateTimeRange(start, stop);
		}

		public bool Intersects(DateTime dateTime)
		{
			return Start <= dateTime && dateTime <= Stop;
		}

		/// <summary>
		/// Unlike Intersects, ends are exclusive here: 10:00–11:00 and 11:00–12:00 do not overlap,
		/// although both intersect 11:00.
		/// </summary>
		public bool Overlaps(DateTimeRange other)
		{
			return Start < other.Stop && other.Start < Stop;

		}
		
		public bool IsEmpty
		{
			get { return (this == Empty); }
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0"),
			SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
		protected override bool EqualsCore(DateTimeRange other)
		{
			return Start == other.Start && Stop == other.Stop;
		}

		protected override int GetHashCodeCore()
		{
			return Start.GetHashCode() ^ Stop.GetHashCode() ^ 719;
		}

		public override string ToString()
		{
			return string.Format("{0} to {1} : {2}", Start, Stop, Duration);
		}
	}
}
