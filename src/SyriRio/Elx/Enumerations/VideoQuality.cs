/*
 * Lists six resolution and quality levels, three HD and three SD, as a serializable enumeration
 * that defaults to the highest.
 */
using System;
using Headspring;

namespace SyriRio.Elx.Enumerations
{
	[Serializable]
	public class VideoQuality : Enumeration<VideoQuality>
	{
		/// <summary>
		/// Values fall from 7 for HdHigh to 2 for SdLow, so a higher Value means higher quality. No
		/// member uses 0 or 1.
		/// </summary>
		public static readonly VideoQuality HdHigh = new VideoQuality(7, "HD high resolution");
		public static readonly VideoQuality HdMedium = new VideoQuality(6, "HD medium resolution");
		public static readonly VideoQuality HdLow = new VideoQuality(5, "HD low resolution");
		public static readonly VideoQuality SdHigh = new VideoQuality(4, "SD high resolution");
		public static readonly VideoQuality SdMedium = new VideoQuality(3, "SD medium resolution");
		public static readonly VideoQuality SdLow = new VideoQuality(2, "SD low resolution");

		public static VideoQuality Default
		{
			get { return HdHigh; }
		}

		/// <summary>
		/// The constructor is private, so these six are the only levels.
		/// </summary>
		private VideoQuality(int value, string displayName) : base(value, displayName)
		{
		}
	}
}
