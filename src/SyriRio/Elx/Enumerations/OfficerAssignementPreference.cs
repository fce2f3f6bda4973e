/*
 * Defines whether officers may be assigned, with two choices and a default that allows it.
 */
using Headspring;

namespace SyriRio.Elx.Enumerations
{
	public class OfficerAssignementPreference : Enumeration<OfficerAssignementPreference>
	{
		public static readonly OfficerAssignementPreference AllowAssignment = new OfficerAssignementPreference(1, "Allow officer assignment");
		public static readonly OfficerAssignementPreference DoNotAllowAssignment = new OfficerAssignementPreference(2, "Do not allow officer assignment");

		public static OfficerAssignementPreference Default
		{
			// A setting with no stored choice falls back to allowing assignment.
			get { return AllowAssignment; }
		}

		private OfficerAssignementPreference(int value, string displayName) : base(value, displayName)
		{
		}
	}
}
