/*
 * Builds the playlist from a recorded event service through a chain of reactive properties. Each
 * `AllEvents` emission becomes a list of `RecordedEventCamerasViewModel` groups. Those groups are
 * flattened into one `Cameras` list, and `SyncableCameras` filters that list to cameras with sync
 * data. A background subscription assigns the current `PlaybackState` stream to every camera
 * whenever either the camera list or the stream changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SyriRio.Elx;
using SyriRio.UI.Playback;
using SyriRio.UI.Reactive;

namespace SyriRio.ExportPlayer.Playback
{
    public class PlaylistViewModel : ReactiveViewModel, IPlaylist
    {
        bool isEnabled;
        IObservable<PlaybackState> playbackState;

        [ObservableAsProperty]
        public IEnumerable<RecordedEventCamerasViewModel> CameraGroups { get; }

        [ObservableAsProperty]
        public ReactiveList<CameraViewModel> Cameras { get; }

        public IObservable<IEnumerable<CameraViewModel>> SyncableCameras { get; }

        [Reactive]
        public bool IsEnabled
        {
            get { return isEnabled; }
            set { this.RaiseAndSetIfChanged(ref isEnabled, value); }
        }

        [Reactive]
        public IObservable<PlaybackState> PlaybackState
        {
            get { return playbackState; }
            set { this.RaiseAndSetIfChanged(ref playbackState, value); }
        }

        public PlaylistViewModel(
            IPlaybackRecordedEventService recordedEventService)
        {
            // Every emission rebuilds all group view models from scratch. Until the first
            // emission, `CameraGroups` holds an empty list.
            recordedEventService.AllEvents
                .Select(events => events.Select(@event => new RecordedEventCamerasViewModel(@event)))
                .ToReactiveListWithTracking()
                .ApplyUiSchedulers()
                .ToPropertyEx(this, vm => vm.CameraGroups, new ReactiveList<RecordedEventCamerasViewModel>());

            // The camera list comes only from `CameraGroups`, so it changes only when the groups
            // are rebuilt.
            this.WhenAnyValue(vm => vm.CameraGroups)
                .Select(cameraGroup => cameraGroup.SelectMany(x => x.Cameras))
                .DistinctUntilChanged()
                .Do(x => this.Log().Debug($"Aggregated camera view models into a list of {x.Count()}."))
                .ToReactiveListWithTracking()
                .ApplyUiSchedulers()
                .ToPropertyEx(this, x => x.Cameras, new ReactiveList<CameraViewModel>());

            // The `Where` is deferred, so cameras are filtered each time a subscriber enumerates
            // the result, not when `Cameras` emits.
            SyncableCameras = this.WhenAnyValue(x => x.Cameras)
                .Select(cams => cams.Where(x => x.HasSyncData));

            // Both `WhenAnyValue` sources emit their current values at once, so this fires first
            // with the initial empty list and a null `PlaybackState`. Later it fires on each
            // change to either source. For example, with 3 cameras, setting the state makes 3
            // assignments; if a new event list then yields 5 cameras, all 5 get the same current
            // stream.
            this.WhenAnyValue(x => x.Cameras)
                .CombineLatest(
                    this.WhenAnyValue(x => x.PlaybackState),
                    (cameras, state) => new {cameras, state})
                .ApplyBackgroundSchedulers()
                .Subscribe(x =>
                {
                    foreach (var item in x.cameras)
                    {
                        // Until `PlaybackState` is set, the value assigned here is null.
                        item.PlaybackStateStream = x.state;
                    }
                });
        }
    }
}
