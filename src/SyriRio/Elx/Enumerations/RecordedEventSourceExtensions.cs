/*
 * Turns each RecordedEventSource into a short text label.
 */
namespace SyriRio.Elx.Enumerations
{
	public static class RecordedEventSourceExtensions
	{
		public static string AsString(this RecordedEventSource source)
		{
			switch (source)
			{
				case RecordedEventSource.Dvr4Re:
					return "4RE";
				case RecordedEventSource.Vista:
					return "VISTA";
				case RecordedEventSource.V300:
					return "V300";
				case RecordedEventSource.M500:
					return "M500";
				case RecordedEventSource.V700:
					return "V700";
				case RecordedEventSource.M200:
					return "M200";
				case RecordedEventSource.Mjay:
					// Mjay's label is "VX650", not its member name.
					return "VX650";
				// Any source without a case, including values added to the enum later, returns "no
				// source" rather than throwing.
				default:
					return "no source";
			}
		}
	}
}
