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
}
