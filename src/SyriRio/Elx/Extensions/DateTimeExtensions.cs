using System;

namespace SyriRio.Elx.Extensions
{
	/// <summary>
	/// Each converts to local time first, then formats in the current culture.
	/// </summary>
	public static class DateTimeExtensions
	{
		public static string ToLocalTimeString(this DateTime dateTime) => dateTime.ToLocalTime().ToString("T");

		public static string ToLocalDateString(this DateTime dateTime) => dateTime.ToLocalTime().ToString("d");

		public static string ToLocalDateTimeString(this DateTime dateTime) => dateTime.ToLocalTime().ToString("G");
	}
}
