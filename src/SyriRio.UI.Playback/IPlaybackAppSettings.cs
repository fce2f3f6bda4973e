namespace SyriRio.UI.Playback
{
  using SyriRio.Elx;
  using SyriRio.UI.Reactive;

  /// <summary>
  /// Read-only settings that playback reads.
  /// </summary>
  public interface IPlaybackAppSettings
  {
    /// <summary>
    /// Gets the default playback volume.
    /// </summary>
    int DefaultPlaybackVolume { get; }

    /// <summary>
    /// Gets the playback synchronization tolerance in milliseconds.
    /// </summary>
    long SyncPlaybackToleranceMilliseconds { get; }

    /// <summary>
    /// Gets the critical playback synchronization tolerance in milliseconds.
    /// </summary>
    long CriticalSyncPlaybackToleranceMilliseconds { get; }

    /// <summary>
    /// Gets the VLC logging path.
    /// </summary>
    PathString VlcLoggingPath { get; }
  }
}
