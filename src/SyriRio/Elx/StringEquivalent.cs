using System;

namespace SyriRio.Elx
{
	/// <summary>
	/// A typed wrapper around one string. Equality goes through Equals(string), which subclasses may
	/// override (most ignore case); the hash ignores case so it agrees with either comparison.
	/// </summary>
	public abstract class StringEquivalent<T> where T : StringEquivalent<T>
	{
		protected StringEquivalent(string value)
		{
			Value = value;
		}

		public string Value { get; }

		public virtual bool Equals(string other)
		{
			return string.Equals(Value, other, StringComparison.Ordinal);
		}

		public override bool Equals(object obj)
		{
			return obj is T other && Equals(other.Value);
		}

		public override int GetHashCode()
		{
			return Value == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(Value);
		}

		public static bool operator ==(StringEquivalent<T> left, StringEquivalent<T> right)
		{
			return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals((object)right);
		}

		public static bool operator !=(StringEquivalent<T> left, StringEquivalent<T> right)
		{
			return !(left == right);
		}

		public override string ToString()
		{
			return Value;
		}
	}
}
