/*
 * Tells whether debug information is hidden or shown in a viewport.
 */
namespace SyriRio.UI.Playback
{
  public enum ViewPortDebugInfo
  {
    Hidden,
    Shown
  }
}
