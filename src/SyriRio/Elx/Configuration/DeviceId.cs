/*
 * Wraps a device identifier string in its own type, with implicit string conversions and
 * case-insensitive comparison with strings.
 */
using System;

namespace SyriRio.Elx.Configuration
{
	public class DeviceId : StringEquivalent<DeviceId>
	{
		public static readonly DeviceId Empty = new DeviceId(string.Empty);

		public DeviceId(string value) : base(value)
		{
		}

		public static implicit operator DeviceId(string value)
		{
			return value == null ? Empty : new DeviceId(value);
		}

		public static implicit operator string(DeviceId deviceId)
		{
			// A null DeviceId converts to Empty.Value rather than to null.
			return deviceId == null ? Empty.Value : deviceId.Value;
		}

		public override bool Equals(string other)
		{
			return other != null && Value.Equals(other, StringComparison.OrdinalIgnoreCase);
		}
	}
}
