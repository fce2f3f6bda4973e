/*
 * Names the kinds of link between recorded events, from None to automatic linking.
 */
using Headspring;

namespace SyriRio.Elx.Enumerations
{
	public class RecordedEventLinkType : Enumeration<RecordedEventLinkType>
	{
		/// <summary>
		/// Value 0 marks events with no link.
		/// </summary>
		public static readonly RecordedEventLinkType None = new RecordedEventLinkType(0, "None");

		public static readonly RecordedEventLinkType ManualLink = new RecordedEventLinkType(1, "Manual");

		public static readonly RecordedEventLinkType GroupLink = new RecordedEventLinkType(2, "Grouped");

		public static readonly RecordedEventLinkType SplitEventLink = new RecordedEventLinkType(3, "Split event");

		public static readonly RecordedEventLinkType AutoLink = new RecordedEventLinkType(4, "Auto");

		/// <summary>
		/// The constructor is private, so these five fields are the only link types.
		/// </summary>
		private RecordedEventLinkType(int value, string displayName) : base(value, displayName)
		{
		}
	}
}
