/*
 * Records which part, out of a total, an event is within a group identified by a Reid.
 */
namespace SyriRio.Elx
{
	public class SplitInformation
	{
		public Reid GroupId { get; }
		public int PartNumber { get; }
		public int TotalParts { get; }

		public SplitInformation(
			Reid groupId,
			int partNumber,
			int totalParts)
		{
			GroupId = groupId;
			PartNumber = partNumber;
			TotalParts = totalParts;
		}
	}
}
