namespace SyriRio.UI.Playback
{
    using System;
    using System.Linq;
    using Microsoft.WindowsAPICodePack.Shell;
    using Microsoft.WindowsAPICodePack.Shell.PropertySystem;

    /// <summary>
    /// Wraps a ShellObject from the Windows API code pack to provide an IShellObject.
    /// </summary>
    public class ShellObjectWrapper : IShellObject
    {
        /// <summary>
        /// Get the width of the video file
        /// </summary>
        /// <param name="fileName">The video file</param>
        /// <returns>The width</returns>
        public int GetWidth(string fileName)
        {
            using var shellObject = ShellObject.FromParsingName(fileName);
            var widthProperty = shellObject.Properties.GetProperty<uint?>("System.Video.FrameWidth");
            // The shell reports no width for some files, so 704 is returned in that case, matching
            // the 704x480 default pair with GetHeight.
            return widthProperty?.Value != null ? (int)widthProperty.Value.Value : 704;
        }

        /// <summary>
        /// Get the heighta of the video file
        /// </summary>
        /// <param name="fileName">The video file</param>
        /// <returns>The height</returns>
        public int GetHeight(string fileName)
        {
            using var shellObject = ShellObject.FromParsingName(fileName);
            var heightProperty = shellObject.Properties.GetProperty<uint?>("System.Video.FrameHeight");
            // Falls back to 480 when the shell has no frame height, so callers never see zero.
            return heightProperty?.Value != null ? (int)heightProperty.Value.Value : 480;
        }

        /// <summary>
        /// Get the duration of the video file
        /// </summary>
        /// <param name="fileName">The video file</param>
        /// <returns>The duration as a TimeSpan</returns>
        public TimeSpan GetDuration(string fileName)
        {
            // Media duration is stored in 100-nanosecond units, the same unit as TimeSpan ticks,
            // so no scaling is needed; 10,000,000 gives 1 second.
            PropertyKey ticks = SystemProperties.System.Media.Duration;
            using var shellObject = ShellObject.FromParsingName(fileName);
            var durationProperty = shellObject.Properties.GetProperty<ulong?>(ticks);
            // A missing duration yields TimeSpan.Zero rather than throwing, so callers must treat
            // zero as unknown length.
            return durationProperty?.Value == null ? TimeSpan.Zero : new TimeSpan((long)durationProperty.Value.Value);
        }
    }
}
