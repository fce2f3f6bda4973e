/*
 * Lists the backend server choices for Vista devices: none or a 4RE server, with none as the
 * default.
 */
using Headspring;

namespace SyriRio.Elx.Enumerations
{
	public class VistaBackendServer : Enumeration<VistaBackendServer>
	{
		public static readonly VistaBackendServer Off = new VistaBackendServer(1, "None");
		public static readonly VistaBackendServer Ferrari = new VistaBackendServer(2, "4RE");

		public static VistaBackendServer Default
		{
			get { return Off; }
		}

		private VistaBackendServer(int value, string displayName) : base(value, displayName)
		{
		}
	}
}
