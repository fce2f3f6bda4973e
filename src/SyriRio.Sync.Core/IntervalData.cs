/*
 * Holds a start/stop span with its stream intervals; the named variant adds a name to the same
 * data.
 */
using System;
using System.Collections.Generic;

namespace SyriRio.Sync.Core
{
	public class NamedSyncData : IntervalData
	{
		public string Name { get; set; }
	}

	public class IntervalData
	{
		public DateTime Start { get; set; }
		public DateTime Stop { get; set; }
		public IList<StreamInterval> Intervals { get; set; }
		public IntervalData()
		{
			// Starts empty rather than null, so callers can append intervals at once.
			Intervals = new List<StreamInterval>();
		}
	}
}
