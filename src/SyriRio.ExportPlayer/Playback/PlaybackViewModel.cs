/*
 * Screen model for export-player playback, built on the shared playback base and holding the
 * header, timeline, playlist, timeline service and modal controller. At construction it restores
 * the last snapshot folder from settings and wires the header's details request to pause playback
 * first. It also follows the state stream, so that each change of the left video's event id
 * selects that event in the recorded event service. Dialogs requested by the base go through the
 * modal controller, and snapshot folder changes are written back to settings.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Rx = System.Reactive.Linq.Observable;

using JetBrains.Annotations;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SyriRio.ExportPlayer.Properties;
using SyriRio.UI.Playback;
using SyriRio.UI.Reactive;
using SyriRio.Elx;

namespace SyriRio.ExportPlayer.Playback
{
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    public class PlaybackViewModel :
        PlaybackViewModelBase
    {
        /// <summary>
        /// Backing fields for the reactive properties below; each setter raises change notification
        /// only when the new value differs.
        /// </summary>
        PlaylistViewModel playlistViewModel;
        TimelineService timelineService;
        IModalController modalController;

        public PlaybackViewModel(
            PlaylistViewModel playlist,
            PlaybackHeaderViewModel header,
            VideoPlayerControlsViewModel controls,
            VideoPlayerViewModel player,
            TimelineViewModel timeline,
            TimelineService timelineService,
            PlaybackTimerService timerService, 
            IModalController modalController,
            ExportPlayerRecordedEventService recordedEventService) : base(controls, player, playlist, timelineService, recordedEventService, timerService)
        {

            PlaylistViewModel = playlist;
            Header = header;
            Timeline = timeline;
            TimelineService = timelineService;
            ModalController = modalController;
            // The ?? only catches a null setting; an empty string is kept as is instead of falling
            // back to the Personal folder.
            LastSnapshotSavedFolder = Settings.Default.LastSnapshotSavedFolder ?? 
                                        System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

            this.WhenAnyObservable(x => x.Header.ShowDetails)
                .ApplyUiSchedulers()
                .Subscribe(async _ =>
                {
                    // Pause is awaited first, so playback has stopped before the details are
                    // awaited.
                    await Controls.Pause.ExecuteAsync();
                    await header.ShowDetails;
                });
            
            
            this.WhenAnyObservable(x => x.StateStream)
                .Select(x => x.SelectedStreams)
                .Select(stream => stream.LeftVideo.StreamId.Reid)
                .DistinctUntilChanged()
                .ApplyBackgroundSchedulers()
                .Do(x => this.Log().Debug($"[LeftVideo] [SelectionChanged] Updating the main event in the recorded event service to {x}"))
                .Subscribe(async x => await recordedEventService.SelectReid(x));
         }

        protected override void ShowDialog(ReactiveModal modal)
        {
            // Subscribing before the modal is shown means the close signal is caught, and it
            // clears the modal by passing null.
            modal.Close.Subscribe(_ =>
            {
                ModalController.ShowModal(null);
            });

            ModalController.ShowModal(modal);
        }

        protected override void UpdateLastSnapshotSaveFolder(string folderPath)
        {
            this.Log().Debug($"Saving last snapshot save folder to settings as {folderPath}");
            // Settings are saved before the property changes, so the chosen folder is restored on
            // the next start.
            Settings.Default.LastSnapshotSavedFolder = folderPath;
            Settings.Default.Save();
            LastSnapshotSavedFolder = folderPath;
        }

        public PlaybackHeaderViewModel Header { get; }
        public TimelineViewModel Timeline { get; }
        
        [Reactive]
        public PlaylistViewModel PlaylistViewModel
        {
            get { return playlistViewModel; }
            set { this.RaiseAndSetIfChanged(ref playlistViewModel, value); }
        }
        
        /// <summary>
        /// Used to modify the selected streams
        /// </summary>
        [Reactive]
        public TimelineService TimelineService
        {
            get { return timelineService; }
            set { this.RaiseAndSetIfChanged(ref timelineService, value); }
        }
        
        /// <summary>
        /// Modal Controller which is used to show "modal" popup windows
        /// </summary>
        [Reactive]
        public IModalController ModalController
        {
            get { return modalController; }
            set { this.RaiseAndSetIfChanged(ref modalController, value); }
        }
    }
}
