/*
 * Byte offsets into the metadata buffer; each speed offset starts a big-endian 16-bit value that
 * GetSpeed reads.
 */
namespace SyriRio.Elx.Subtitles
{
	using System;

	internal class DataIndex
	{
		public const Int32 BRAKES = 0x08;
		public const Int32 PATROL_SPEED = 0x2A;		// Mid
		public const Int32 FST_LCK_SPEED = 0x2C;		// Fast Lock
		public const Int32 TGT_SPEED = 0x2E;		// Target
		public const Int32 GPS_SPEED = 0x30;
	}
}
