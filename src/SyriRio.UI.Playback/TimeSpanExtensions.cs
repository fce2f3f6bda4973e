/*
 * Formats a TimeSpan for display: 90 seconds gives "01:30", while one hour or more adds hours, as
 * in "1:02:03"; the precise variant appends milliseconds.
 */
using System;

namespace SyriRio.UI.Playback
{
    public static class TimeSpanExtensions
    {
        public static string FormatForDisplay(this TimeSpan ts)
        {
            return string.Format(ts.TotalHours >= 1 ? "{0:h\\:mm\\:ss}" : "{0:mm\\:ss}", ts);
        }

        public static string FormatPreciselyForDisplay(this TimeSpan ts)
        {
            return string.Format(ts.TotalHours >= 1 ? "{0:h\\:mm\\:ss\\.fff}" : "{0:mm\\:ss\\.fff}", ts);
        }
    }
}
