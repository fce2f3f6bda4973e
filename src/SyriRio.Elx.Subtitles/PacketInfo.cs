/*
 * Transport-stream packet size, sync byte, and the subtitle and video PIDs that VttGenerator
 * filters on.
 */
namespace SyriRio.Elx.Subtitles
{
	internal class PacketInfo
	{
		public const byte TS_PKT_SIZE = 188;
		public const byte TS_SYNC_BYTE = 0x47;
		public const ushort SUB_PID = 0x104;
		public const ushort VID_PID = 0x101;
	}
}
