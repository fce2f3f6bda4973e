/*
 * Gathers the inputs for a timeline request, as named file paths and named data strings, and
 * defines the result: named stream timelines over a start/stop span. A request is built by calling
 * Add repeatedly. Its lists only grow and are exposed as plain sequences.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyriRio.Sync.Core
{
	public class SyncFile
	{
		public string Name { get; set; }
		public string FilePath { get; set; }

		public SyncFile(string name, string filePath)
		{
			Name = name;
			FilePath = filePath;
		}

	}

	public class SyncFileDatum
	{
		public string Name { get; set; }
		public string FileDatum { get; set; }

		public SyncFileDatum(string name, string fileDatum)
		{
			Name = name;
			FileDatum = fileDatum;
		}

	}

	public class Timeline
	{
		public IEnumerable<StreamTimeline> Streams { get; set; }
		public DateTime Start;
		public DateTime Stop;

		public Timeline()
		{
			// An empty sequence rather than null, so Streams can be enumerated before any are set.
			Streams = Enumerable.Empty<StreamTimeline>();
		}
	}

	public class TimelineRequest
	{
		/// <summary>
		/// Private, so items enter only through Add, which stores duplicates and nulls as given.
		/// </summary>
		private readonly List<SyncFile> _files;
		private readonly List<SyncFileDatum> _fileData;

		public IEnumerable<SyncFile> Files { get { return _files; } }
		public IEnumerable<SyncFileDatum> FileData { get { return _fileData; } }

		public TimelineRequest()
		{
			_files = new List<SyncFile>();
			_fileData = new List<SyncFileDatum>();
		}

		public void Add(SyncFileDatum fileDatum)
		{
			_fileData.Add(fileDatum);
		}

		public void Add(SyncFile file)
		{
			_files.Add(file);
		}
		/// <summary>
		/// Wraps the pair in a SyncFile and passes it to the overload above.
		/// </summary>
		public void Add(string name, string filePath)
		{
			Add(new SyncFile(name, filePath));
		}
	}
}
