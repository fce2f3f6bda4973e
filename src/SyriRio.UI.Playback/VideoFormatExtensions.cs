using SyriRio.Elx;
using SyriRio.UI.Playback.Extensions;

namespace SyriRio.UI.Playback
{
    public static class VideoFormatExtensions
    {
        /// <summary>
        /// Determines if it's important to account for gaps in video playback position
        /// </summary>
        public static bool ShouldIncludeGapsInVideoOffset(this VideoFormat videoFormat)
        {
            // Only transport streams count; every other format ignores gaps when computing
            // playback offset.
            return videoFormat.IsOneOf(VideoFormat.TransportStream);
        }

        /// <summary>
        /// Transport streams also get padding around position gaps, the same single format as for
        /// gap offsets.
        /// </summary>
        public static bool ShouldAddPaddingAroundGaps(this VideoFormat videoFormat)
        {
            return videoFormat.IsOneOf(VideoFormat.TransportStream);
        }
    }
}
