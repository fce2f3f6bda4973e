/*
 * A playlist of camera view models, with an observable playback state, the cameras that can be
 * synced, and a flag that turns the playlist on or off.
 */
namespace SyriRio.UI.Playback
{
  using System;
  using System.Collections.Generic;
  using System.Reactive.Linq;
  using ReactiveUI;
  using ReactiveUI.Fody.Helpers;

  public interface IPlaylist
  {
    IObservable<PlaybackState> PlaybackState { get; set; }

    ReactiveList<CameraViewModel> Cameras { get; }

    IObservable<IEnumerable<CameraViewModel>> SyncableCameras { get; }

    [Reactive]
    bool IsEnabled { get; set; }
  }
}
