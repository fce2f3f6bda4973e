namespace SyriRio.UI.Playback
{
  /// <summary>
  /// Enumeration of all possible states that may
  /// be applied to media under playback.
  /// </summary>
  public enum MediaPlaybackState
  {
    /// <summary>
    /// A coarse playback state for media.
    /// </summary>
    Paused,
    Play,
    Stopped
  }
}
