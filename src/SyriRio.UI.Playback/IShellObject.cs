/*
 * Reads a media file's width, height and duration, each looked up by file name.
 */
namespace SyriRio.UI.Playback
{
  using System;

  public interface IShellObject
  {
    int GetWidth(string fileName);

    int GetHeight(string fileName);

    TimeSpan GetDuration(string fileName);
  }
}
