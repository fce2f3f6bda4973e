namespace SyriRio.SyncPlayback
{
    // MTD packet section, Bytes 21–24 
    /// <summary>
    /// Quality of Service
    /// Reported in Byte 22 of the TS packet
    /// </summary>
    public static class QualityOfService
    {
        /// <summary>
        /// 0 to 3: NTP is synchronized to X as described below.
        /// 0: NTP is synchronized to an aggregated wall clock source which follows Microsoft's
        /// domain-based priority scheme.
        /// 1: NTP is synchronized to an internal (Microsoft) GPS time source.
        /// 2: NTP is synchronized to a Windows GPS time source per the GPS API.
        /// 3: Emergency Microsoft data center time source.
        /// 4 to 7: NTP is unsynchronized, using X as the last synchronization value as
        /// detailed below.
        /// 4: The last time source was a configured NTP time source.
        /// 5: The last time source was the onboard HTTP server.
        /// 6: The last time source was the HTTP cloud service or other time update.
        /// 7: NTP has no valid time source.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int GetNtpOffset(int value)
        {
            // The three bits above bit 5 hold the NTP source, so a byte 0xE7 gives 7. Callers pass a
            // whole int, so the bits above the byte are masked off.
            return (value >> 5) & 0x07;
        }

        /// <summary>
        /// 0: No Fix
        /// 1: PPS Only
        /// 2: Full GPS Reception
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int GetGpsLockLevel(int value)
        {
            // Two bits at positions 3 and 4 give the GPS lock level, so 0xE7 gives (0xE7 >> 3) & 3
            // = 0.
            return (value >> 3) & 0x03;
        }

        /// <summary>
        /// 0: NTP has no valid time synchronization source
        /// 1: Bad dispersion or last time sync source is poor
        /// 2: Bad dispersion or large change in last time source
        /// 3: Bad dispersion or last time source is medium
        /// 4: Good dispersion and large change in last time source
        /// 5: Good dispersion and last time source is medium, or bad dispersion and last time source quality is good
        /// 6: Good dispersion and last time source is good
        /// 7: Synchronized with external, high-quality time source such as GPS, or
        /// Non NTP Source
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int GetConfidenceScore(int value)
        {
            // The low three bits give the confidence score, so 0xE7 gives 7.
            return value & 0x07;
        }
    }
}
