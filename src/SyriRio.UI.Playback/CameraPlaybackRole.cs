namespace SyriRio.UI.Playback
{
  /// <summary>
  /// Enumeration of the possible playback roles that a camera may be assigned.
  /// </summary>
  public enum CameraPlaybackRole
  {
    /// <summary>
    /// The role a camera takes during playback.
    /// </summary>
    LeftVideo,
    RightVideo,
    AudioOnly
  }
}
