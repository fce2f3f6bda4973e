namespace SyriRio.UI.Playback
{
  /// <summary>
  /// Enumeration of all states that may be applied
  /// to media under playback.
  /// </summary>
  public enum ObservableVideoPlayerMediaState
  {
    /// <summary>
    /// Transitional states such as Stopping and Loading appear between their settled states.
    /// </summary>
    None,
    Stopping,
    Stopped,
    Playing,
    Pausing,
    Paused,
    Loading,
    Loaded
  }
}
