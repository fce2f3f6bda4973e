/*
 * Lists how much footage before an event is kept. Values run from 0 to 5, and each length appears
 * only in its display name.
 */
using Headspring;

namespace SyriRio.Elx.Enumerations
{
	public class PreEventTimeSpan : Enumeration<PreEventTimeSpan, int>
	{
		public static readonly PreEventTimeSpan None = new PreEventTimeSpan(0, "None");
		public static readonly PreEventTimeSpan FifteenSeconds = new PreEventTimeSpan(1, "15 Seconds");
		public static readonly PreEventTimeSpan ThirtySeconds = new PreEventTimeSpan(2, "30 Seconds");
		public static readonly PreEventTimeSpan FortyFiveSeconds = new PreEventTimeSpan(3, "45 Seconds");
		public static readonly PreEventTimeSpan SixtySeconds = new PreEventTimeSpan(4, "1 minute");
		public static readonly PreEventTimeSpan OneHundredTwentySeconds = new PreEventTimeSpan(5, "2 minute");

		public static PreEventTimeSpan Default => None;

		/// <summary>
		/// The byte parameter widens implicitly to the int the base class expects, so values are
		/// limited to 0–255.
		/// </summary>
		public PreEventTimeSpan(byte value, string displayName) : base(value, displayName)
		{			
		}
	}
}
