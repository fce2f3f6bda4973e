/*
 * Turns the main recorded event stream into two read-only flags that enable the audit log and
 * details buttons, and keeps a playlist visibility flag that a command flips. A second command
 * opens the details modal through the modal controller. Each stream and command subscription
 * passes through ApplyUiSchedulers before it updates state or shows a modal.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SuccincT.Options;
using SyriRio.UI.Playback;
using SyriRio.UI.Reactive;
using SyriRio.ExportPlayer.Models;


namespace SyriRio.ExportPlayer.Playback
{
    [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
    public class PlaybackHeaderViewModel : ReactiveObject, IPlaybackHeader
    {
        /// <summary>
        /// Backing store for IsPlaylistVisible; the constructor sets it to true, so the playlist
        /// starts shown.
        /// </summary>
        bool isPlaylistVisible;

        public PlaybackHeaderViewModel(
            IPlaybackRecordedEventService recordedEventService,
            IModalController modalController,
            HeaderEventInfoViewModel eventInfo,
            EventDetailsModalViewModel detailsViewModel)
        {
            EventInfo = eventInfo;
            DetailsViewModel = detailsViewModel;
            IsPlaylistVisible = true;

            // A null event makes the null-conditional chain yield null, and null == true is false,
            // so the flag is true only when the event has either audit log path set.
            recordedEventService.MainEvent
                .Select(@event => @event?.AuditLogPath?.HasValue == true || @event?.LegacyAuditLogPath?.HasValue == true)
                .ApplyUiSchedulers()
                .ToPropertyEx(this, x => x.IsAuditLogEnabled);

            // Details stay enabled for as long as the latest MainEvent value is non-null.
            recordedEventService.MainEvent
                .Select(@event => @event != null)
                .ApplyUiSchedulers()
                .ToPropertyEx(this, x => x.IsDetailsEnabled);
            TogglePlaylistVisibility = ReactiveCommand.Create();
            TogglePlaylistVisibility
                .ApplyUiSchedulers()
                .Subscribe(_ =>
                {
                    // Inverts the current value on each execution, so repeated runs alternate;
                    // from true this gives false and logs "Hiding".
                    bool newVisibility = !IsPlaylistVisible;
                    var visibilityFlag = newVisibility ? "Showing" : "Hiding";
                    this.Log().Debug($"[TogglePlaylistVisibility] {visibilityFlag} the playlist");
                    IsPlaylistVisible = newVisibility;
                });

            ShowDetails = ReactiveCommand.Create();
            ShowDetails
                .ApplyUiSchedulers()
                .Subscribe(_ =>
                {
                    this.Log().Debug("[ShowDetails] Showing the event details modal");
                    // Reads the settable DetailsViewModel when the command runs, so assigning a
                    // new one later changes which modal opens.
                    modalController.ShowModal(DetailsViewModel);
                });

            ShowAuditLog = ReactiveCommand.Create();
        }

        public HeaderEventInfoViewModel EventInfo { get; }
        public EventDetailsModalViewModel DetailsViewModel { get; set; }
        public ReactiveCommand<object> TogglePlaylistVisibility { get; }
        public ReactiveCommand<object> ShowDetails { get; }
        public ReactiveCommand<object> ShowAuditLog { get; }

        [Reactive]
        public bool IsPlaylistVisible
        {
            get { return isPlaylistVisible; }
            // Raises a change notification only when the value differs, so setting the same value
            // again does not re-trigger bound views.
            set { this.RaiseAndSetIfChanged(ref isPlaylistVisible, value); }
        }

        [ObservableAsProperty] public bool IsAuditLogEnabled { get; }
        [ObservableAsProperty] public bool IsDetailsEnabled { get; }
    }
}
