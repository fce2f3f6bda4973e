using System;
using System.IO;
using SyriRio.Elx;
using SyriRio.UI.Playback;

namespace SyriRio.ExportPlayer
{
    /// <summary>
    /// Filled from appSettings by AppSettingsProvider, which sets each property from the key of the
    /// same name. Scrub puts values that would break playback back to the defaults.
    /// </summary>
    public class ExportPlayerAppSettings : IPlaybackAppSettings
    {
        const int DefaultVolume = 50;
        const long DefaultSyncTolerance = 250;
        const long DefaultCriticalSyncTolerance = 1000;

        public int DefaultPlaybackVolume { get; set; } = DefaultVolume;
        public long SyncPlaybackToleranceMilliseconds { get; set; } = DefaultSyncTolerance;
        public long CriticalSyncPlaybackToleranceMilliseconds { get; set; } = DefaultCriticalSyncTolerance;

        /// <summary>
        /// A string, because PathString has no type converter for AppSettingsProvider to use.
        /// </summary>
        public string VlcLoggingPath { get; set; }

        PathString IPlaybackAppSettings.VlcLoggingPath => new PathString(VlcLoggingPath);

        public void Scrub()
        {
            // The volume runs from 0 to 100.
            if (DefaultPlaybackVolume < 0 || DefaultPlaybackVolume > 100)
            {
                DefaultPlaybackVolume = DefaultVolume;
            }

            if (SyncPlaybackToleranceMilliseconds <= 0)
            {
                SyncPlaybackToleranceMilliseconds = DefaultSyncTolerance;
            }

            // The seek correction must not fire before the rate correction has had a chance.
            if (CriticalSyncPlaybackToleranceMilliseconds < SyncPlaybackToleranceMilliseconds)
            {
                CriticalSyncPlaybackToleranceMilliseconds = Math.Max(DefaultCriticalSyncTolerance, SyncPlaybackToleranceMilliseconds);
            }

            if (string.IsNullOrWhiteSpace(VlcLoggingPath))
            {
                VlcLoggingPath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "SyriRio", "ExportPlayer", "Logs", "vlc.log");
            }
        }
    }
}
