/*
 * Defines a two-valued Headspring enumeration backed by bool; it defaults to No, and ToBool is
 * true only for Yes.
 */
using Headspring;

namespace SyriRio.Elx
{
	[System.Serializable]
	public class HasSyncData : Enumeration<HasSyncData, bool>
	{
		public static readonly HasSyncData No = new HasSyncData(false, "No");
		public static readonly HasSyncData Yes = new HasSyncData(true, "Yes");

		private HasSyncData(bool value, string displayName) : base(value, displayName)
		{
		}

		public static HasSyncData Default => No;

		public bool ToBool()
		{
			return Equals(Yes);
		}
	}
}
