/*
 * Subtitle formats chosen from a subtitle file's extension, with None for no subtitles or an
 * unknown format.
 */
namespace SyriRio.UI.Playback.Extensions
{
  public enum SubtitleType
  {
    None,
    Vtt,
    Ssa
  }
}
