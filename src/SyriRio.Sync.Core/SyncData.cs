/*
 * Holds sync measurements over a span. Each point carries its time plus offset, lock-level and
 * confidence integers. The container also keeps stream intervals for the same span.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyriRio.Sync.Core
{
	public class SyncDataPoint
	{
		public SyncDataPoint(DateTime time)
		{
			Time = time;
		}
		public DateTime Time { get; set; }
		public int NtpOffset { get; set; }
		public int GpsLockLevel { get; set; }
		public int ConfidenceScore { get; set; }

	}

	public class SyncData
	{
		/// <summary>
		/// Evaluated on each read, so it is false for an empty list and throws if DataPoints was
		/// set to null.
		/// </summary>
		public bool DataPresent { get { return DataPoints.Any(); } }
		public DateTime Start { get; set; }
		public DateTime Stop { get; set; }
		public IList<SyncDataPoint> DataPoints { get; set; }
		public IList<StreamInterval> Intervals { get; set; }
		public SyncData()
		{
			DataPoints = new List<SyncDataPoint>();
			Intervals = new List<StreamInterval>();
		}

	}
}
