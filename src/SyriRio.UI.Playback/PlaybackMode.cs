namespace SyriRio.UI.Playback
{
  /// <summary>
  /// <see cref="Sync.Core.Timeline"/>
  /// </summary>
  public enum PlaybackMode
  {
    /// <summary>
    /// How many streams are laid out during playback.
    /// </summary>
    Single,
    OneUp,
    TwoUp,
    Edit
  }
}
