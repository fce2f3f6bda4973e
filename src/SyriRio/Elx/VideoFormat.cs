using System;
using System.IO;
using System.Linq;
using Headspring;

namespace SyriRio.Elx
{
	[Serializable]
	public class VideoFormat : Enumeration<VideoFormat>
	{
		public static readonly VideoFormat Unknown = new VideoFormat(0, "Unknown");
		public static readonly VideoFormat TransportStream = new VideoFormat(1, "MPEG transport stream");

		private VideoFormat(int value, string displayName) : base(value, displayName)
		{
		}

		/// <summary>
		/// A path ending in one of GlobalConstants.VideoFileNameExtensions, in any letter case, is a
		/// transport stream; any other path, "" included, is Unknown.
		/// </summary>
		public static VideoFormat MatchByExtension(string path)
		{
			var extension = Path.GetExtension(path ?? string.Empty).ToLowerInvariant();
			return GlobalConstants.VideoFileNameExtensions.Contains(extension) ? TransportStream : Unknown;
		}
	}
}
