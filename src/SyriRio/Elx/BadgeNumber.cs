/*
 * Wraps a badge number string as a value object compared by its ordinal string content. From maps
 * blank input, and "N/A" in any letter case, to the shared Empty instance, and ToDisplay maps an
 * empty badge back to "N/A", so the empty badge reads the same in both directions.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace SyriRio.Elx
{
	public class BadgeNumber : ValueObject<BadgeNumber>, IComparable<BadgeNumber>
	{
		readonly string _badgeNumber;
		public static readonly BadgeNumber Empty = new BadgeNumber(string.Empty);

		BadgeNumber(string badgeNumber)
		{
			_badgeNumber = badgeNumber;
		}

		public static BadgeNumber From(string badgeNumber)
		{
			if (string.IsNullOrWhiteSpace(badgeNumber) || string.Equals(badgeNumber, "N/A", StringComparison.InvariantCultureIgnoreCase))
			{
				return Empty;
			}
			return new BadgeNumber(badgeNumber);
		}

		public bool IsEmpty()
		{
			return Empty._badgeNumber == _badgeNumber;
		}

		public string ToDisplay()
		{
			return IsEmpty() ? "N/A" : _badgeNumber;
		}

		public override string ToString()
		{
			return _badgeNumber;
		}

		#region Equality Implementation

		protected override bool EqualsCore(BadgeNumber other)
		{
			return _badgeNumber == other._badgeNumber;
		}
		protected override int GetHashCodeCore()
		{
			return _badgeNumber.GetHashCode();
		}

		#endregion Equality Implementation

		/// <summary>
		/// A null argument sorts before any badge; otherwise the order is ordinal, so "A10" comes
		/// before "A9".
		/// </summary>
		public int CompareTo(BadgeNumber other)
		{
			if (ReferenceEquals(other, null))
			{
				return 1;
			}
			if (ReferenceEquals(this, other))
			{
				return 0;
			}
			return String.Compare(_badgeNumber, other._badgeNumber, StringComparison.Ordinal);
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		public static implicit operator string(BadgeNumber badgeNumber)
		{
			return badgeNumber._badgeNumber;
		}

		public static BadgeNumber CreateRandom()
		{
			// Takes the first eight hex digits of a new GUID in upper case, giving text such as
			// "3F2A9C01".
			return From(Guid.NewGuid().ToString().Substring(0, 8).ToUpperInvariant());
		}
	}
	}
