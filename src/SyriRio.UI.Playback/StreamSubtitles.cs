/*
 * Tells whether a stream's subtitles are hidden or shown.
 */
namespace SyriRio.UI.Playback
{
  public enum StreamSubtitles
  {
    Hidden,
    Shown
  }
}
