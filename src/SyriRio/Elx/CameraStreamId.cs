/*
 * Identifies a camera stream as the pair of a Reid and a StreamNumber, compared on both parts.
 * Neither part may be null, and an empty Reid paired with stream number 0 is returned as the
 * shared Empty instance.
 */
using System;

namespace SyriRio.Elx
{
	public class CameraStreamId : ValueObject<CameraStreamId>
	{
		public static readonly CameraStreamId Empty = new CameraStreamId(Reid.Empty, StreamNumber.From(0));
		public Reid Reid { get; }

		public StreamNumber StreamNumber { get; }

		CameraStreamId(Reid reid, StreamNumber streamNumber)
		{
			if (reid == null)
			{
				throw new ArgumentNullException(nameof(reid));
			}
			if (streamNumber == null)
			{
				throw new ArgumentNullException(nameof(streamNumber));
			}

			Reid = reid;
			StreamNumber = streamNumber;
		}

		public static CameraStreamId From(Reid reid, StreamNumber streamNumber)
		{
			if (reid.IsEmpty && streamNumber == 0)
			{
				return Empty;
			}
			return new CameraStreamId(reid, streamNumber);
		}

		public static CameraStreamId CreateRandom()
		{
			return From(Reid.CreateRandom(), StreamNumber.CreateRandom());
		}

		#region Equality Implementation
		protected override bool EqualsCore(CameraStreamId other)
		{
			return Reid == other.Reid && StreamNumber == other.StreamNumber;
		}
		protected override int GetHashCodeCore()
		{
			// XORs both part hashes with a fixed constant, so pairs that EqualsCore treats as
			// equal get equal hashes.
			return Reid.GetHashCode() ^ StreamNumber.GetHashCode() ^ 954;
		}
		#endregion Equality Implementation

		public override string ToString() { return $"{Reid} - Camera {StreamNumber}"; }

		public bool IsEmpty => this == Empty;
	}
}
