/*
 * Defines four LED brightness levels and maps any integer onto one of their values.
 */
using Headspring;

namespace SyriRio.Elx.Enumerations
{
	public class LEDBrightness : Enumeration<LEDBrightness, int>
	{
		public static readonly LEDBrightness AlwaysOff = new LEDBrightness(0, "Always off");
		public static readonly LEDBrightness Low = new LEDBrightness(2, "Low");
		public static readonly LEDBrightness Medium = new LEDBrightness(5, "Medium");
		public static readonly LEDBrightness High = new LEDBrightness(10, "High");

		public static LEDBrightness Default => Medium;

		public LEDBrightness(int value, string displayName) : base(value, displayName)
		{
		}

		public static int Normalize(int value)
		{
			// Rounds raw values into bands: ≤0 gives 0, 1–3 gives 2, 4–7 gives 5, and ≥8 gives 10.
			// For example, 6 fails the ≥8 test and becomes Medium (5).
			return value <= 0
				? AlwaysOff.Value
				: value >= 4
					? value >= 8
						? High.Value
						: Medium.Value
				: Low.Value;
		}
	}
}
