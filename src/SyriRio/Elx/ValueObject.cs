namespace SyriRio.Elx
{
	/// <summary>
	/// Base of the value types: two instances of T are equal when EqualsCore says so, and == and !=
	/// follow Equals, with null equal only to null.
	/// </summary>
	public abstract class ValueObject<T> where T : ValueObject<T>
	{
		protected abstract bool EqualsCore(T other);

		protected abstract int GetHashCodeCore();

		public override bool Equals(object obj)
		{
			var other = obj as T;
			return !ReferenceEquals(other, null) && GetType() == other.GetType() && EqualsCore(other);
		}

		public override int GetHashCode()
		{
			return GetHashCodeCore();
		}

		public static bool operator ==(ValueObject<T> left, ValueObject<T> right)
		{
			return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
		}

		public static bool operator !=(ValueObject<T> left, ValueObject<T> right)
		{
			return !(left == right);
		}
	}
}
