/*
 * Byte offsets into a subtitle payload; VoxMetadata reads its big-endian 16-bit speed values at
 * the speed offsets.
 */
namespace SyriRio.Subtitles
{
    internal class DataIndex
    {
        public const int BRAKES = 8;
        public const int PATROL_SPEED = 42;
        public const int FST_LCK_SPEED = 44;
        public const int TGT_SPEED = 46;
        public const int GPS_SPEED = 48;
    }
}
