/*
 * Drives a video player's control bar by turning timer, timeline, recorded-event and playlist
 * streams into bindable properties and commands. The constructor wires its pipelines once: timer
 * ticks and the selected time range feed the time labels and a progress fraction, the current
 * PlaybackStateStream gates Play and Pause and can reset the speed, and camera metadata decides
 * whether subtitles and sync can be toggled. The sync, one-up and two-up flags adjust one another
 * through subscriptions and together yield PlaybackMode, which hides the full-screen and snapshot
 * controls in two-up. Assigning a new PlaybackStateStream re-points every pipeline that reads
 * playback state.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SyriRio.Elx;
using SyriRio.UI.Playback.Extensions;
using SyriRio.UI.Reactive;

namespace SyriRio.UI.Playback
{
    public class VideoPlayerControlsViewModel : ReactiveViewModel
    {
        private readonly PlaybackMode playbackMode;
        private readonly double progressMaxValue;
        private readonly string currentTimeDisplayValue;
        private readonly string totalTimeDisplayValue;
        private readonly bool showPlay;
        private readonly bool showFullScreen;
        private readonly bool showSnapshot;
        private readonly bool showSyncToggle;
        private readonly bool showSyncModes;
        /// <summary>
        /// Backing field for PlaybackStateStream; pipelines read it through WhenAnyObservable, so
        /// assigning a new stream switches them to it.
        /// </summary>
        private IObservable<PlaybackState> playbackStateStream;
        private PlaybackSpeed playbackSpeed;
        private bool areSubtitlesOn;
        private bool isOneUpToggled;
        private bool isTwoUpToggled;
        private bool isSyncToggled;
        private double volume;
        private bool fullScreenToggled;
        private bool showDebugInfo;

        public VideoPlayerControlsViewModel(
            IPlaylist playlist,
            SnapshotViewModel snapshotViewModel,
            IPlaybackRecordedEventService recordedEventService,
            PlaybackTimerService timerService,
            TimelineService timelineService,
            IPlaybackAppSettings settings,
            IPlaybackFeatureToggles featureToggles)
        {
            SnapshotViewModel = snapshotViewModel;
            PlaybackSpeed = PlaybackSpeed.Normal;
            // The initial stream emits one empty state, so the play/pause, speed-reset and
            // subtitle pipelines get a first value before a real stream is assigned.
            PlaybackStateStream = Observable.Return(PlaybackState.Empty);
            ShowDebugInfo = false;
            // Read once here, so a later change to the feature toggle does not show or hide the
            // debug button.
            ShowDebugInfoButton = featureToggles.PlaybackDebugInfoFeatureToggle;
            Volume = settings.DefaultPlaybackVolume;
            timerService.TimerTick
                .Select(x => x.FormatForDisplay())
                .ApplyUiSchedulers()
                .ToPropertyEx(this, x => x.CurrentTimeDisplay);

            timelineService.CurrentSelectionDateTimeRange
                .Select(x => x.Duration)
                .Select(x => x.FormatForDisplay())
                .ApplyUiSchedulers()
                .ToPropertyEx(this, x => x.TotalTimeDisplay);

            // Both inputs are in milliseconds, so CreatePosition gets a unitless ratio.
            var timerTicks = timerService.TimerTick.Select(x => x.TotalMilliseconds);
            var timelineTotalTimes = timelineService.CurrentSelectionDateTimeRange.Select(x => x.Duration.TotalMilliseconds);
            // CombineLatest emits nothing until both the timer and the timeline have produced a
            // value, so StartWith(0) gives the progress bar a starting position.
            timerTicks.CombineLatest(timelineTotalTimes, CreatePosition)
                .StartWith(0)
                .ApplyUiSchedulers()
                .ToPropertyEx(this, x => x.ProgressPosition, 0);

            // Play is enabled only while the media is paused or stopped, and the same stream also
            // drives ShowPlay.
            var canShowPlay = this.WhenAnyObservable(x => x.PlaybackStateStream)
                .Select(x => x.MediaPlaybackState.IsOneOf(MediaPlaybackState.Paused, MediaPlaybackState.Stopped))
                .ApplyUiSchedulers();
            Play = ReactiveCommand.Create(canShowPlay);

            // Pause is enabled only while the media is playing.
            var canShowPause = this.WhenAnyObservable(x => x.PlaybackStateStream)
                .Select(x => x.MediaPlaybackState.IsOneOf(MediaPlaybackState.Play))
                .ApplyUiSchedulers();
            Pause = ReactiveCommand.Create(canShowPause);

            canShowPlay
                .ApplyUiSchedulers()
                .ToPropertyEx(this, x => x.ShowPlay);

            Restart = ReactiveCommand.Create();
            // Restart is handed straight to the timer service; no state in this view model
            // changes.
            Restart.Subscribe(x =>
            {
                timerService.Restart();
            });

            Snapshot = ReactiveCommand.Create();

            ChangeSpeed = ReactiveCommand.Create();
            ChangeSpeed
                .ApplyUiSchedulers()
                .Subscribe(_ =>
                {
                    // GetNext cycles through the speeds on each press; the new value reaches the
                    // timer through the WhenAnyValue subscription below.
                    this.PlaybackSpeed = this.PlaybackSpeed.GetNext();
                });
           
            // WhenAnyValue emits the current value on subscription, so the timer receives the
            // initial Normal speed during construction.
            this.WhenAnyValue(x => x.PlaybackSpeed).Subscribe(timerService.SetPlaybackSpeed);

            // For #55575 we are disabling 2x playback speed in certain conditions.
            Observable
                    .Merge(
                        this
                            .WhenAnyObservable(x => x.PlaybackStateStream)
                            .Select(x => x.PlaybackMode)
                            .DistinctUntilChanged()
                            .Where(x => x == PlaybackMode.Single)
                            .ToUnit(),
                        this
                            .WhenAnyObservable(x => x.PlaybackStateStream)
                            .Select(x => x.MediaPlaybackState)
                            .DistinctUntilChanged()
                            .Where(x => x.IsOneOf(default(MediaPlaybackState)))
                            .ToUnit(),
                        this
                            .WhenAnyObservable(x => x.PlaybackStateStream)
                            .Select(x => x.SelectedStreams)
                            .DistinctUntilChanged()
                            .ToUnit()
                    )
                    .Where(_ => this.PlaybackSpeed != PlaybackSpeed.Default)
                    .Do(
                        x => this.Log().Debug("Returning playback speed to default"))
                    .ApplyUiSchedulers()
                    .Subscribe(_ => { this.PlaybackSpeed = PlaybackSpeed.Default;});


            // Matches each recorded event's cameras against the currently selected stream ids.
            // Example: selected ids {A, B} and event cameras A (with subtitles) and C give [A], so
            // the result is true. An empty match is dropped, which leaves the current subtitle
            // state as it was.
            var canToggleSubtitles = recordedEventService.AllEvents
                .Select(events => events.SelectMany(x => x.Cameras))
                .CombineLatest(
                    this.WhenAnyObservable(x => x.PlaybackStateStream)
                    .Select(x => x.SelectedStreams).DistinctUntilChanged(),
                    (cameraStreams, selectedStreams) =>
                    {
                        var selectedStreamIds = selectedStreams.GetSelectedStreams().Select(stream => stream.StreamId).ToList();

                        return cameraStreams.Where(cam => selectedStreamIds.Contains(cam.StreamId)).ToList();
                    })
                .Where(cameraStreams => cameraStreams.Any())
                .Select(cameraStreams => cameraStreams.Any(cameraStream => cameraStream.HasSubtitles))
                .DistinctUntilChanged()
                .Do(x => this.Log().Debug($"[CanToggleSubtitles] = {x}"))
                .ApplyUiSchedulers();
            ToggleSubtitles = ReactiveCommand.Create(canToggleSubtitles);
            // Subtitles follow availability: whenever the ability to toggle them changes, they are
            // forced on when available and off when not.
            canToggleSubtitles.Subscribe(allowToggle =>
            {
                if (!allowToggle)
                {
                    this.Log().Debug("Turning subtitles off because canToggleSubtitles is false.");
                    AreSubtitlesOn = false;
                }
                else
                {
                    this.Log().Debug("Turning subtitles on by default because canToggleSubtitles is true.");
                    AreSubtitlesOn = true;
                }
            });

            // Sync is allowed only when the playlist has at least two syncable cameras and every
            // selected camera reports HasSyncData.Yes. Example: three syncable cameras with two
            // selected cameras, both Yes, gives true; an empty selection gives false through the
            // Any check.
            var canToggleSync = playlist.SyncableCameras.CombineLatest(
                    recordedEventService.AllEvents
                        .Select(events => events.SelectMany(x => x.Cameras))
                        .CombineLatest(
                            this.WhenAnyObservable(x => x.PlaybackStateStream)
                                .Select(x => x.SelectedStreams).DistinctUntilChanged(),
                                (cameraStreams, selectedStreams) =>
                                {
                                    var selectedStreamIds = selectedStreams.GetSelectedStreams().Select(stream => stream.StreamId).ToList();

                                    return cameraStreams.Where(cam => selectedStreamIds.Contains(cam.StreamId)).ToList();
                                }),
                                (syncableCameras, selectedCameras) =>
                                    new {syncableCameras, selectedCameras})
                .Select(x =>
                {
                    var hasEnoughSyncCameras = x.syncableCameras.Count() >= 2;
                    var selectedCameraStreamHasSync = x.selectedCameras.Any() &&
                                                      x.selectedCameras.All(
                                                          cam => cam.HasSyncData == HasSyncData.Yes);
                    this.Log().Debug($"[CanToggleSync] [HasEnoughSyncStreams] = {hasEnoughSyncCameras}  [SelectedCameraStreamHasSync] = {selectedCameraStreamHasSync}");
                    return hasEnoughSyncCameras && selectedCameraStreamHasSync;
                })
                .ObserveOn(RxApp.MainThreadScheduler)
                .SubscribeOn(RxApp.TaskpoolScheduler);

            // A null main event resets every view toggle, which through the subscriptions below
            // also returns PlaybackMode to Single.
            recordedEventService.MainEvent
                .Where(@event => @event == null)
                .ApplyUiSchedulers()
                .Subscribe(x =>
                {
                    ShowDebugInfo = false;
                    IsSyncToggled = false;
                    IsOneUpToggled = false;
                    IsTwoUpToggled = false;
                    FullScreenToggled = false;
                });

            ToggleSync = ReactiveCommand.Create(canToggleSync);
            ToggleSync
                .Subscribe(_ =>
                {
                    IsSyncToggled = !IsSyncToggled;
                });

            // Turning sync off clears both layout flags, so no one-up or two-up choice survives
            // into a later sync session.
            this.WhenAnyValue(x => x.IsSyncToggled)
                .Where(syncEnabled => !syncEnabled)
                .ApplyUiSchedulers()
                .Subscribe(x => { IsTwoUpToggled = IsOneUpToggled = false; });

            // Turning sync on selects one-up by default.
            this.WhenAnyValue(x => x.IsSyncToggled)
                .Where(syncEnabled => syncEnabled)
                .ApplyUiSchedulers()
                .Subscribe(x => IsOneUpToggled = true);

            // While sync is on, one-up and two-up exclude each other: choosing either one clears
            // the other.
            this.WhenAnyValue(x => x.IsOneUpToggled, x => x.IsSyncToggled, (one, sync) => new { OneUpToggled = one, SyncEnabled = sync })
                .Where(x => x.OneUpToggled && x.SyncEnabled)
                .ApplyUiSchedulers()
                .Subscribe(x => IsTwoUpToggled = false);

            this.WhenAnyValue(x => x.IsTwoUpToggled, x => x.IsSyncToggled, (two, sync) => new { TwoUpToggled = two, SyncEnabled = sync })
                .Where(x => x.TwoUpToggled && x.SyncEnabled)
                .ApplyUiSchedulers()
                .Subscribe(x => IsOneUpToggled = false);

            // The sync toggle is hidden in full screen, and the mode selector is shown only when
            // not in full screen and sync is on.
            this.WhenAnyValue(x => x.FullScreenToggled, x => !x)
                .ToPropertyEx(this, x => x.ShowSyncToggle);

            this.WhenAnyValue(x => x.FullScreenToggled, x => x.IsSyncToggled, (fullscreen, sync) => !fullscreen && sync)
                .ToPropertyEx(this, x => x.ShowSyncModeSelector);

            // Mode from the flags: sync off gives Single; sync on with one-up set gives OneUp;
            // sync on with only two-up gives TwoUp; sync on with neither gives OneUp. Example:
            // one=false, two=true, sync=true takes the second branch to TwoUp.
            this.WhenAnyValue(x => x.IsOneUpToggled, x => x.IsTwoUpToggled, x => x.IsSyncToggled, (one, two, sync) => new { OneUpEnabled = one, TwoUpEnabled = two, SyncEnabled = sync })
                .Select(x => (x.SyncEnabled || x.OneUpEnabled || x.TwoUpEnabled) ?
                    !x.OneUpEnabled || !x.SyncEnabled ?
                        !x.TwoUpEnabled || !x.SyncEnabled ? !x.SyncEnabled || x.OneUpEnabled || x.TwoUpEnabled ? PlaybackMode.Single : PlaybackMode.OneUp
                            : PlaybackMode.TwoUp
                        : PlaybackMode.OneUp
                    : PlaybackMode.Single)
                .DistinctUntilChanged()
                .ApplyUiSchedulers()
                .ToPropertyEx(this, x => x.PlaybackMode, PlaybackMode.Single);
            // Full screen and snapshot are hidden only in TwoUp mode.
            this.WhenAnyValue(x => x.PlaybackMode)
                .Select(x => x != PlaybackMode.TwoUp)
                .ApplyUiSchedulers()
                .ToPropertyEx(this, x => x.ShowFullScreen);
            this.WhenAnyValue(x => x.PlaybackMode)
               .Select(x => x != PlaybackMode.TwoUp)
               .ApplyUiSchedulers()
               .ToPropertyEx(this, x => x.ShowSnapshot);

            DidSeekToPosition = ReactiveCommand.Create();
            // OfType<double> drops any command parameter that is not a double, so only numeric
            // positions reach the timer service.
            DidSeekToPosition.OfType<double>().Do(x => this.Log().Info($"[DidSeekToPosition] The user has chosen to seek to position {x}."))
                .Subscribe(timerService.SetPosition);
        }

        /// <summary>
        /// Returns the fraction of the selected range that has elapsed. Example: 15000 ms of 60000
        /// ms gives 0.25. A zero on either side returns 0, which keeps a zero total from yielding
        /// NaN or infinity.
        /// </summary>
        public double CreatePosition(double currentTime, double totalTime)
        {
            if (currentTime == 0 || totalTime == 0)
            {
                return 0;
            }

            return currentTime / totalTime;
        }

        /// <summary>
        /// Filled from the combined sync and layout flags in the constructor; it starts as Single.
        /// </summary>
        [ObservableAsProperty]
        public PlaybackMode PlaybackMode { get; }

        [ReactiveAttribute]
        public IObservable<PlaybackState> PlaybackStateStream
        {
            get => playbackStateStream;
            // RaiseAndSetIfChanged notifies only when the value differs, so assigning the same
            // stream does not re-subscribe the dependent pipelines.
            set => this.RaiseAndSetIfChanged(ref playbackStateStream, value);
        }

        [ObservableAsProperty]
        public double ProgressPosition { get; }

        [ObservableAsProperty]
        public string CurrentTimeDisplay { get; }

        [ObservableAsProperty]
        public string TotalTimeDisplay { get; }

        [ObservableAsProperty]
        public bool ShowPlay { get; }

        [ReactiveAttribute]
        public PlaybackSpeed PlaybackSpeed
        {
            get => playbackSpeed;
            set => this.RaiseAndSetIfChanged(ref playbackSpeed, value);
        }

        /// <summary>
        /// Set by the subtitle availability subscription whenever that availability changes.
        /// </summary>
        [ReactiveAttribute]
        public bool AreSubtitlesOn
        {
            get => areSubtitlesOn;
            set => this.RaiseAndSetIfChanged(ref areSubtitlesOn, value);
        }

        [ReactiveAttribute]
        public bool IsOneUpToggled
        {
            get => isOneUpToggled;
            set => this.RaiseAndSetIfChanged(ref isOneUpToggled, value);
        }

        [ReactiveAttribute]
        public bool IsTwoUpToggled
        {
            get => isTwoUpToggled;
            set => this.RaiseAndSetIfChanged(ref isTwoUpToggled, value);
        }

        /// <summary>
        /// Flipped by ToggleSync and cleared when the main event becomes null; its changes set or
        /// clear the one-up and two-up flags.
        /// </summary>
        [ReactiveAttribute]
        public bool IsSyncToggled
        {
            get => isSyncToggled;
            set => this.RaiseAndSetIfChanged(ref isSyncToggled, value);
        }

        [ObservableAsProperty]
        public bool ShowFullScreen { get; }

        [ObservableAsProperty]
        public bool ShowSnapshot { get; }

        [ObservableAsProperty]
        public bool ShowSyncToggle { get; }

        [ObservableAsProperty]
        public bool ShowSyncModeSelector { get; }

        [ReactiveAttribute]
        public double Volume
        {
            get => volume;
            set => this.RaiseAndSetIfChanged(ref volume, value);
        }

        [ReactiveAttribute]
        public bool FullScreenToggled
        {
            get => fullScreenToggled;
            set => this.RaiseAndSetIfChanged(ref fullScreenToggled, value);
        }

        public SnapshotViewModel SnapshotViewModel { get; }

        /// <summary>
        /// Hidden again whenever the main event becomes null.
        /// </summary>
        [ReactiveAttribute]
        public bool ShowDebugInfo
        {
            get => showDebugInfo;
            set => this.RaiseAndSetIfChanged(ref showDebugInfo, value);
        }

        public bool ShowDebugInfoButton { get; }

        public ReactiveCommand<object> Play { get; }

        public ReactiveCommand<object> Pause { get; }

        public ReactiveCommand<object> Restart { get; }

        public ReactiveCommand<object> Snapshot { get; }

        public ReactiveCommand<object> ChangeSpeed { get; }

        public ReactiveCommand<object> ToggleSync { get; }

        public ReactiveCommand<object> ToggleSubtitles { get; }

        public ReactiveCommand<object> DidSeekToPosition { get; }
    }
}
