namespace SyriRio.UI.Playback
{
  /// <summary>
  /// <see cref="Sync.Core.Timeline"/>
  /// </summary>
  public enum TimelineIntervalType
  {
    /// <summary>
    /// Marks timeline spans that either have media or are gaps.
    /// </summary>
    Playable,
    Gap
  }
}
