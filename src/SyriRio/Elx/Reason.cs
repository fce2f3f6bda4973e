using MediatR;

namespace SyriRio.Elx
{
	public static class Reason
	{
		public static Reason<TReasonData> From<TReasonData>(string value, TReasonData data)
		{
			return new Reason<TReasonData>(value, data);
		}

		/// <summary>
		/// Creates a reason that carries only a message, with Unit as its data.
		/// </summary>
		public static Reason<Unit> From(string value)
		{
			return new Reason<Unit>(value, Unit.Default);
		}
	}

	/// <summary>
	/// A message (Value) with data of type T; Empty has an empty message and default data.
	/// </summary>
	public class Reason<T> : IReason
	{
		public static readonly Reason<T> Empty = new Reason<T>(string.Empty, default(T));

		public Reason(string value, T data)
		{
			Value = value;
			Data = data;
		}

		public string Value { get; }

		public T Data { get; }

		public override string ToString() => Value;
	}
}
