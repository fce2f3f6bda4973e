/*
 * Lists the selectable lifetimes of an event tag answer prompt, from 15 seconds to five minutes,
 * as a serializable Headspring enumeration.
 */
using System;
using Headspring;

namespace SyriRio.Elx.Enumerations
{
	/// <summary>
	/// Marked serializable so instances can pass through binary serialization along with the
	/// objects that hold them.
	/// </summary>
	[Serializable]
	public class EventTagAnswerPromptExpirationTime : Enumeration<EventTagAnswerPromptExpirationTime>
	{
		/// <summary>
		/// Each Value is the duration in seconds, matching its display name, so callers can use
		/// Value directly as a second count.
		/// </summary>
		public static readonly EventTagAnswerPromptExpirationTime FifteenSeconds = new EventTagAnswerPromptExpirationTime(15, "15 seconds");
		public static readonly EventTagAnswerPromptExpirationTime ThirtySeconds = new EventTagAnswerPromptExpirationTime(30, "30 seconds");
		public static readonly EventTagAnswerPromptExpirationTime FortyFiveSeconds = new EventTagAnswerPromptExpirationTime(45, "45 seconds");
		public static readonly EventTagAnswerPromptExpirationTime SixtySeconds = new EventTagAnswerPromptExpirationTime(60, "60 seconds");
		public static readonly EventTagAnswerPromptExpirationTime NinetySeconds = new EventTagAnswerPromptExpirationTime(90, "90 seconds");
		public static readonly EventTagAnswerPromptExpirationTime TwoMinutes = new EventTagAnswerPromptExpirationTime(120, "2 minutes");
		/// <summary>
		/// 150 seconds is 2 × 60 + 30, which the display name shows as "2 minutes, 30 seconds".
		/// </summary>
		public static readonly EventTagAnswerPromptExpirationTime TwoMinutesThirty = new EventTagAnswerPromptExpirationTime(150, "2 minutes, 30 seconds");
		public static readonly EventTagAnswerPromptExpirationTime ThreeMinutes = new EventTagAnswerPromptExpirationTime(180, "3 minutes");
		public static readonly EventTagAnswerPromptExpirationTime ThreeMinutesThirty = new EventTagAnswerPromptExpirationTime(210, "3 minutes, 30 seconds");
		public static readonly EventTagAnswerPromptExpirationTime FourMinutes = new EventTagAnswerPromptExpirationTime(240, "4 minutes");
		public static readonly EventTagAnswerPromptExpirationTime FourMinutesThirty = new EventTagAnswerPromptExpirationTime(270, "4 minutes, 30 seconds");
		public static readonly EventTagAnswerPromptExpirationTime FiveMinutes = new EventTagAnswerPromptExpirationTime(300, "5 minutes");

		/// <summary>
		/// The constructor is private, so only the twelve listed durations exist.
		/// </summary>
		private EventTagAnswerPromptExpirationTime(int value, string displayName)
			: base(value, displayName)
		{
		}
	}
}
