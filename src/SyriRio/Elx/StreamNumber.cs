using System;

namespace SyriRio.Elx
{
	/// <summary>
	/// The number of a camera stream within an event ("Camera 2"). It converts to int, so it
	/// compares with plain numbers and can be passed where an int is expected.
	/// </summary>
	public class StreamNumber : ValueObject<StreamNumber>, IComparable<StreamNumber>
	{
		private static readonly Random Random = new Random();

		private readonly int _streamNumber;

		protected StreamNumber(int streamNumber)
		{
			_streamNumber = streamNumber;
		}

		public static StreamNumber From(int streamNumber)
		{
			return new StreamNumber(streamNumber);
		}

		/// <summary>
		/// Gives numbers 1 to 9, never 0.
		/// </summary>
		public static StreamNumber CreateRandom()
		{
			return From(Random.Next(1, 10));
		}

		protected override bool EqualsCore(StreamNumber other)
		{
			return _streamNumber == other._streamNumber;
		}

		protected override int GetHashCodeCore()
		{
			return _streamNumber;
		}

		public static implicit operator int(StreamNumber streamNumber)
		{
			return streamNumber._streamNumber;
		}

		public int CompareTo(StreamNumber other)
		{
			return _streamNumber.CompareTo(other._streamNumber);
		}

		public override string ToString()
		{
			return _streamNumber.ToString();
		}
	}
}
