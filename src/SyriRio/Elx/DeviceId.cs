/*
 * Wraps a device identifier on the StringEquivalent base, mapping null or whitespace input to the
 * shared Empty instance through From.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace SyriRio.Elx
{
	public class DeviceId : StringEquivalent<DeviceId>
	{
		public static readonly DeviceId Empty = new DeviceId(string.Empty);

		public DeviceId([SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")] string value) : base(value) { }
		
		public static DeviceId From(string deviceId)
		{
			if (string.IsNullOrWhiteSpace(deviceId))
			{
				return Empty;
			}
			return new DeviceId(deviceId);
		}

		public static DeviceId CreateRandom()
		{
			// Picks one of four fixed sample names, whichever Shuffle places first.
			var deviceIds = new[] { "Car 54", "KITT", "Batmobile", "VHC-0018193" };
			return From(deviceIds.Shuffle().First());
		}
	}
	}
