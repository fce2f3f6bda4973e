namespace SuccincT.PartialApplications
{

	/// <summary> A method that takes two parameters, no return value, with a default for its second parameter </summary>
	public delegate void ActionWithOptionalParam<in T1, in T2>(T1 a, T2 b = default(T2));

	/// <summary> A method that takes three parameters, no return value, with a default for its third parameter </summary>
	public delegate void ActionWithOptionalParam<in T1, in T2, in T3>(T1 a, T2 b, T3 c = default(T3));

	/// <summary> A method that takes four parameters, no return value, with a default for its fourth parameter </summary>
	public delegate void ActionWithOptionalParam<in T1, in T2, in T3, in T4>(T1 a, T2 b, T3 c, T4 d = default(T4));

	/// <summary> A method that takes five parameters, no return value, with a default for its fifth parameter </summary>
	public delegate void ActionWithOptionalParam<in T1, in T2, in T3, in T4, in T5>(T1 a, T2 b, T3 c, T4 d, T5 e = default(T5));
}
