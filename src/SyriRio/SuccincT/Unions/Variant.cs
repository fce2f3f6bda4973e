namespace SuccincT.Unions
{
	/// <summary> To be passed to the Unionised constructor to give the type of value this instance shall instantiate </summary>
	public enum Variant
	{
		/// <summary> The first value passed to the Unionised constructor will have ContainedType = T1  </summary>
		Case1,

		/// <summary> The second value passed to the Unionised constructor will have ContainedType = T2  </summary>
		Case2,

		/// <summary> The third value passed to the Unionised constructor will have ContainedType = T3  </summary>
		Case3,

		/// <summary> The fourth value passed to the Unionised constructor will have ContainedType = T4  </summary>
		Case4
	}
}
