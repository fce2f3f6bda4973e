/*
 * Lists the sizes at which a recorded event is split automatically, including an option to never
 * split, with 4 GB as the default.
 */
using Headspring;

namespace SyriRio.Elx.Enumerations
{
	public class MaximumRecordEventSize : Enumeration<MaximumRecordEventSize, int>
	{
		/// <summary>
		/// A Value of 0 stands for no automatic split rather than for a zero-size limit.
		/// </summary>
		public static readonly MaximumRecordEventSize None = new MaximumRecordEventSize(0, "Do not automatically split events");
		public static readonly MaximumRecordEventSize One = new MaximumRecordEventSize(1, "1 GB");
		public static readonly MaximumRecordEventSize Two = new MaximumRecordEventSize(2, "2 GB");
		public static readonly MaximumRecordEventSize Three = new MaximumRecordEventSize(3, "3 GB");
		public static readonly MaximumRecordEventSize Four = new MaximumRecordEventSize(4, "4 GB");
		/// <summary>
		/// Values equal the gigabyte count in the display name. Only the listed sizes exist, so 5
		/// to 7 and 9 to 13 have no member.
		/// </summary>
		public static readonly MaximumRecordEventSize Eight = new MaximumRecordEventSize(8, "8 GB");
		public static readonly MaximumRecordEventSize Fourteen = new MaximumRecordEventSize(14, "14 GB");

		public static MaximumRecordEventSize Default => Four;

		public MaximumRecordEventSize(int value, string displayName) : base(value, displayName)
		{
			
		}
	}
}
