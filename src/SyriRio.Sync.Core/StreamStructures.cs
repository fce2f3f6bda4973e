/*
 * Describes one stream interval with its time offset, and a named stream timeline that groups such
 * intervals.
 */
using System;
using System.Collections.Generic;

namespace SyriRio.Sync.Core
{
	public class StreamInterval
	{
		public TimeSpan Offset { get; set; }
		public DateTime Start { get; set; }
		public DateTime Stop { get; set; }
	}

	public class StreamTimeline
	{
		public string Name { get; set; }
		public List<StreamInterval> Intervals { get; set; }
		public StreamTimeline()
		{
			// Starts empty rather than null.
			Intervals = new List<StreamInterval>();
		}
	}
}
