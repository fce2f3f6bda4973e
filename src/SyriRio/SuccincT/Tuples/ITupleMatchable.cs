using System;

namespace SuccincT.Tuples
{
	/// <summary> For anonymous classes having two properties </summary>
	public interface ITupleMatchable<T1, T2>
	{
		/// <summary> Gets the property pair to be matched </summary>
		Tuple<T1, T2> PropertiesToMatch { get; }
	}

	/// <summary> For anonymous classes having three properties </summary>
	public interface ITupleMatchable<T1, T2, T3>
	{
		/// <summary> Gets the property triple to be matched </summary>
		Tuple<T1, T2, T3> PropertiesToMatch { get; }
	}

	/// <summary> For anonymous classes having four properties </summary>
	public interface ITupleMatchable<T1, T2, T3, T4>
	{
		/// <summary> Gets the property quadruple to be matched </summary>
		Tuple<T1, T2, T3, T4> PropertiesToMatch { get; }
	}
}
