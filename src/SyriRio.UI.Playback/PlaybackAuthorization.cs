namespace SyriRio.UI.Playback
{
  /// <summary>
  /// Represents the authorization status of an operation.
  /// </summary>
  public enum PlaybackAuthorization
  {
    /// <summary>
    /// Whether a playback operation is permitted.
    /// </summary>
    Authorized,
    NotAuthorized
  }
}
