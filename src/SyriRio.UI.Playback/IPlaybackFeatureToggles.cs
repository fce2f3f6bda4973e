/*
 * Two on/off switches for playback, one for debug information and one for VLC logging.
 */
namespace SyriRio.UI.Playback
{
  using System.Reactive.Subjects;

  public interface IPlaybackFeatureToggles
  {
    bool PlaybackDebugInfoFeatureToggle { get; }

    bool VlcLoggingFeatureToggle { get; }
  }
}
