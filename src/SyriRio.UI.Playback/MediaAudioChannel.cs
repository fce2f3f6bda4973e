namespace SyriRio.UI.Playback
{
  /// <summary>
  /// Enumeration of the possible audio playback channels.
  /// </summary>
  public enum MediaAudioChannel
  {
    /// <summary>
    /// The channel that media audio is played on.
    /// </summary>
    Stereo,
    Left,
    Right
  }
}
