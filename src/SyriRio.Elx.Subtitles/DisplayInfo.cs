/*
 * Bit flags for the 32-bit visibility word that decides which metadata fields get filled, plus
 * lock-state codes that appear only in trace logging.
 */
namespace SyriRio.Elx.Subtitles
{
	using System;

	internal class DisplayInfo
	{
		public const uint SHOW_TIME = 0x01;
		public const uint SHOW_GPS = 0x02;
		public const uint SHOW_GPS_SPEED = 0x04;
		public const uint SHOW_TGT_SPEED = 0x08;
		public const uint SHOW_FST_LCK_SPEED = 0x10;
		public const uint SHOW_PATROL_SPEED = 0x20;
		public const uint SHOW_OFFICER = 0x40;
		public const uint SHOW_VEHICLE = 0x80;
		public const uint SHOW_UNIT = 0x100;
		public const uint SHOW_DEPARTMENT = 0x100;
		public const uint SHOW_BRAKES = 0x0200;
		public const uint SHOW_SIREN = 0x0400;
        public const uint SHOW_LIGHTS = 0x0800;
        public const uint SHOW_MICS = 0x1000;
        public const uint SHOW_CRASH = 0x2000;
		public const uint SHOW_AUX = 0x4000;
		public const uint SHOW_BOOKM = 0x8000;

		public const Int32 LOCKED = 'o';	// 0x6f in hex
		public const Int32 FASTEST = 'v';       // 0x76 in hex

		/// <summary>
		/// True only when every bit of flag is set: visibility 0x0203 with SHOW_BRAKES 0x0200 masks
		/// to 0x0200 and passes; a flag of 0 always passes.
		/// </summary>
		public static bool IsDisplayBitSet(uint visibility, uint flag)
		{
			return flag == (visibility & flag);
		}
	}
}
