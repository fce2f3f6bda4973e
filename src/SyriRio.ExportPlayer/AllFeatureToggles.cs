using SyriRio.UI.Playback;

namespace SyriRio.ExportPlayer
{
    /// <summary>
    /// Filled from appSettings by AppSettingsProvider; a missing key leaves the feature off.
    /// </summary>
    public class AllFeatureToggles : IPlaybackFeatureToggles
    {
        public bool PlaybackDebugInfoFeatureToggle { get; set; }

        public bool VlcLoggingFeatureToggle { get; set; }
    }
}
