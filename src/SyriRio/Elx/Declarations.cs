/*
 * Holds shared constants: namespace strings, two reference dates, and numeric sizes and limits
 * whose units are set by the code that reads them.
 */
using System;

namespace SyriRio.Elx
{
	public class Declarations
	{
		public const string FrameworkNamespace = @"http://www.vendor-video.example/2008/02/framework";
		public const string IdentityContractNamespace = @"http://www.vendor-video.example/2009/03/identity";
		public const string XmlSerializationNamespace = @"urn:schemas-syririo-com:xml-storage";
		public static readonly DateTime MinDate = new DateTime(2005, 10, 1);
		public static readonly DateTime BaseTime = new DateTime(1970, 1, 1);
		public const int BufferSize = 65535;
		public const int NotificationFactor = 8;
		public const int WaitTimeout = 60000;
	}
	}
