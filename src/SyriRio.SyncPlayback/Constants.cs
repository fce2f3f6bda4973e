using System;

namespace SyriRio.SyncPlayback
{
    internal static class Constants
    {
        /// <summary>
        /// The packet size sometimes needs to be up to 1316, so this should be plenty
        /// </summary>
        public const int BUFFER_SIZE = 8192;

        /// <summary>
        /// This is the standard MPEG transport stream packet length, and every packet starts with
        /// sync byte 0x47.
        /// </summary>
        public const byte PACKET_SIZE = 188;
        public const byte TS_SYNC_BYTE = 0x47;

        /// <summary>
        /// Video ID 257
        /// </summary>
        public const ushort VID_PID = 0x101;
        /// <summary>
        /// Meta Data ID 260
        /// </summary>
        public const ushort MTD_PID = 0x104;
        /// <summary>
        /// Indicates presense of secondary PES header fields
        /// </summary>
        public const byte TS_SECURITY_PRESENT = 0x81;
        /// <summary>
        /// Indicates the offset bytes for the start of the QoS score.
        /// </summary>
        public const int QOS_SCORE_OFFSET = 21;
        /// <summary>
        /// Indicates the offset for the seconds element formatted in epoch
        /// </summary>
        public const int EPOCH_SECONDS_OFFSET = 27;
        /// <summary>
        /// Indicates the offset for the microseconds element
        /// </summary>
        public const int MICRO_SECONDS_OFFSET = 31;
        /// <summary>
        /// Indicates the offset for the presence of secondary headers
        /// </summary>
        public const int SECURITY_FIELD_PRESENT_OFFSET = 11;

        /// <summary>
        /// The Unix epoch is used as the base for packet seconds. It also acts as the "no previous
        /// point" marker in the accumulator.
        /// </summary>
        public static readonly DateTime BaseTime = new DateTime(1970, 1, 1);
    }
}
