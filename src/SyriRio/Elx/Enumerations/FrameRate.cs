/*
 * Lists the recording frame rates offered, with Thirty as the default.
 */
using Headspring;

namespace SyriRio.Elx.Enumerations
{
	public class FrameRate : Enumeration<FrameRate, int>
	{
		/// <summary>
		/// Values are codes, not rates: Five is 4 and Thirty is 0. Only the display name states the
		/// actual rate.
		/// </summary>
		public static readonly FrameRate Five = new FrameRate(4, "5 frames/second");
		public static readonly FrameRate Ten = new FrameRate(3, "10 frames/second");
		public static readonly FrameRate Fifteen = new FrameRate(1, "15 frames/second");
		public static readonly FrameRate Thirty = new FrameRate(0, "30 frames/second");

		public FrameRate(int value, string displayName) : base(value, displayName)
		{
			
		}

		public static FrameRate Default => Thirty;
	}
}
