/*
 * Identifies a recorded event by a string made of six colon-separated hex pairs, a hyphen and a
 * number. Create and the implicit conversion map null or empty input to the shared Empty value.
 * Equality ignores case.
 */
using System;
using System.Globalization;
using System.Linq;

namespace SyriRio.Elx
{
	public class Reid : StringEquivalent<Reid>
	{
		public static readonly Reid Empty = new Reid("00:00:00:00:00:00-00000");
		private static readonly Random Random = new Random();

		public bool IsEmpty => this == Empty;

		protected Reid(string reidString) : base(reidString)
		{}

		public static Reid Create(string reidString)
		{
			return string.IsNullOrEmpty(reidString) ? Empty : new Reid(reidString);
		}
		
		public static implicit operator Reid(string value) => Create(value);
		public static implicit operator string(Reid reid) => reid?.Value;

		public override bool Equals(string other) => other != null && Value.Equals(other, StringComparison.OrdinalIgnoreCase);

		public string WithHyphens()
		{
			// "AB:CD:EF:01:02:03-42" becomes "AB-CD-EF-01-02-03-42"; null, empty and Empty give
			// Empty's value with hyphens.
			return string.IsNullOrEmpty(this) || this == Empty ? Empty.Value.Replace(":", "-") : ToString().Replace(":", "-");
		}

		public string GetStartTick()
		{
			// Takes the text after the last hyphen, so "…-00042" gives "00042", and a value with
			// no hyphen gives "".
			var hyphenIndex = Value.LastIndexOf('-');

			return hyphenIndex != -1
				? Value.Substring(hyphenIndex + 1)
				: string.Empty;
		}

		public static Reid CreateRandom()
		{
			var macAddressNumbers = new byte[6];

			Random.NextBytes(macAddressNumbers);

			var macString = string.Join(
				string.Empty,
				macAddressNumbers
					.Select(x => $"{x.ToString("X2", CultureInfo.InvariantCulture)}:")
					.ToArray())
				.TrimEnd(':');

			// The number is 0 to 99999 and is not zero-padded, so 42 becomes "-42".
			var random = Random.Next(100000);

			return string.Format(CultureInfo.InvariantCulture, "{0}-{1}", macString, random);
		}
	}
}
