namespace SyriRio.Subtitles
{
    internal class PacketInfo
    {
        /// <summary>
        /// 188 bytes, the fixed transport stream packet size.
        /// </summary>
        public const byte TS_PKT_SIZE = 188;
        public const byte TS_SYNC_BYTE = 0x47;

        // PIDS
        public const ushort SUB_PID = 0x104;
        public const ushort VID_PID = 0x101;
    }
}
