/*
 * Tells whether the playback playlist is currently visible.
 */
namespace SyriRio.UI.Playback
{
  using ReactiveUI;

  public interface IPlaybackHeader
  {
    bool IsPlaylistVisible { get; }
  }
}
