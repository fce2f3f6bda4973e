/*
 * Bit flags of the 32-bit visibility word in each subtitle payload, with a test for them, plus two
 * lock-state codes that VoxMetadata uses only in its trace message. VoxMetadata tests one flag per
 * field to decide which FrameContent properties it fills.
 */
namespace SyriRio.Subtitles
{
    internal class DisplayInfo
    {
        /// <summary>
        /// True only when every bit of flag is set in visibility, e.g. visibility 0x0003 with
        /// SHOW_GPS 0x0002 gives true; a flag of 0 always gives true.
        /// </summary>
        public static bool IsDisplayBitSet(uint visibility, uint flag)
        {
            return flag == (visibility & flag);
        }

        public const uint SHOW_TIME = 0x0001;
        public const uint SHOW_GPS = 0x0002;
        public const uint SHOW_GPS_SPEED = 0x0004;
        public const uint SHOW_TGT_SPEED = 0x0008;
        public const uint SHOW_FST_LCK_SPEED = 0x0010;
        public const uint SHOW_PATROL_SPEED = 0x0020;
        public const uint SHOW_OFFICER = 0x0040;
        public const uint SHOW_VEHICLE = 0x0080;
        public const uint SHOW_UNIT = 0x0100;
        public const uint SHOW_DEPARTMENT = 0x0100;
        public const uint SHOW_BRAKES = 0x0200;
        public const uint SHOW_SIREN = 0x0400;
        public const uint SHOW_LIGHTS = 0x0800;
        public const uint SHOW_MICS = 0x1000;
        public const uint SHOW_CRASH = 0x2000;
        public const uint SHOW_AUX = 0x4000;
        public const uint SHOW_BOOKM = 0x8000;

        public const int LOCKED = 111;
        public const int FASTEST = 118;
    }
}
