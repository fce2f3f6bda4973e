namespace SyriRio.Subtitles
{
    internal class HeaderInfo
    {
        /// <summary>
        /// MPEG system stream_id values. Only the ones listed in IsRelevantStreamId change how a
        /// PES header is skipped; the rest are kept as named constants for the logged header dump.
        /// </summary>
        public const byte PGRM_STREAM_MAP = 0xbc; // "Program Stream Map (PSM)"
        public const byte PRIVATE_STREAM_1 = 0xbd; // "Private Stream 1"
        public const byte PADDING_STREAM = 0xbe; // "Padding Stream"
        public const byte PRIVATE_STREAM_2 = 0xbf; // "Private Stream 2"

        /// <summary>
        /// Audio and video stream ids form ranges (0xc0-0xdf, 0xe0-0xef), so these are base values
        /// rather than single ids.
        /// </summary>
        public const byte ISO_AUDIO_STRM_MSK = 0xc0; //  "MPEG-1/2/3IAudio Stream(s)"
        public const byte ISO_VIDEO_STRM_MSK = 0xe0; //  "MPEG-1/2 Video Stream(s)"

        public const byte ECM_STREAM = 0xf0; // "ECM Stream"
        public const byte EMM_STREAM = 0xf1; // "EMM Stream"
        public const byte DSMCC_STREAM = 0xf2; // "DSMCC Stream"
        public const byte ISO_13522_STREAM = 0xf3; // "ISO/IEC 13522 Stream"
        public const byte H222_TYPE_A_STREAM = 0xf4; // "Rec. ITU-T H.222.1 Stream"
        public const byte H222_TYPE_B_STREAM = 0xf5; // "Rec. ITU-T H.222.1 Type B Stream"
        public const byte H222_TYPE_C_STREAM = 0xf6; // "Rec. ITU-T H.222.1 Type C Stream"
        public const byte H222_TYPE_D_STREAM = 0xf7; // "Rec. ITU-T H.222.1 Type D Stream"
        public const byte H222_TYPE_E_STREAM = 0xf8; // "Rec. ITU-T H.222.1 Type E Stream"
        public const byte ANCILLARY_STREAM = 0xf9; // "Ancillary Stream"
        public const byte ISO_PKTZED_STREAM = 0xfa; // "ISO/IEC 14966-1 Stream"
        public const byte ISO_FLEX_MUX_STREAM = 0xfb; // "ISO/IEC 14966-1 FlexMux Stream"
        public const byte PGRM_STREAM_DIR = 0xff; // "Program Stream Directory (PSD)"
    }
}
