using System;

namespace SyriRio.Elx
{
	/// <summary>
	/// The number of a camera stream within an event ("Camera 2"). It converts to int, so it
	/// compares with plain numbers and can be passed where an int is expected.
	/// </summary>
	public class StreamNumber : IComparable<StreamNumber>, IEquatable<StreamNumber>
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

		public bool Equals(StreamNumber other)
		{
			return !ReferenceEquals(other, null) && _streamNumber == other._streamNumber;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as StreamNumber);
		}

		public override int GetHashCode()
		{
			return _streamNumber;
		}

		public static bool operator ==(StreamNumber left, StreamNumber right)
		{
			return Equals(left, right);
		}

		public static bool operator !=(StreamNumber left, StreamNumber right)
		{
			return !Equals(left, right);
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
