/*
 * Builds one shared PlaybackState stream for a playback screen and hands it to the playlist, the
 * controls, the player and each viewport. Separate observables track camera selection, playback
 * mode, media state, time, subtitles, volume, speed, timeline range and debug info, and the
 * constructor combines them. The left video, right video and audio selections are each merged from
 * several trigger streams, then combined and filtered into SelectedStreams. Media state, gated by
 * whether the viewports have loaded, starts and pauses the timer service, and the timer's tick
 * becomes the current time. Subclasses supply how a dialog is shown and where the last snapshot
 * folder is stored, and deactivation executes Reset so the media state returns to Stopped.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.Events;
using ReactiveUI.Fody.Helpers;
using SyriRio.Elx;
using SyriRio.UI.Playback.Extensions;
using SyriRio.UI.Reactive;

namespace SyriRio.UI.Playback
{
	/// <summary>
	/// Subclasses implement ShowDialog and UpdateLastSnapshotSaveFolder, and all wiring happens
	/// once, in the constructor.
	/// </summary>
	public abstract class PlaybackViewModelBase : ReactiveViewModel
	{
		/// <summary>
		/// Copied into the snapshot dialog each time a snapshot is taken, so the dialog opens at
		/// the folder last used.
		/// </summary>
		private string _lastSnapshotSavedFolder;
		private ObservableAsPropertyHelper<bool> _eventLoaded;
		private IObservable<PlaybackState> _stateStream;

		/// <summary>
		/// Every execution pushes Stopped into the media state stream, and the view model executes
		/// it when it is deactivated.
		/// </summary>
		public ReactiveCommand<object> Reset { get; }
		public VideoPlayerControlsViewModel Controls { get; }
		public VideoPlayerViewModel Player { get; }
		public IPlaylist Playlist { get; }

		[Reactive] public string LastSnapshotSavedFolder
		{
			get => _lastSnapshotSavedFolder;
			set => this.RaiseAndSetIfChanged(ref _lastSnapshotSavedFolder, value);
		}

		/// <summary>
		/// Reads false while _eventLoaded is null, so bindings get a value before the property
		/// helper exists.
		/// </summary>
		[ObservableAsProperty] public bool EventLoaded => _eventLoaded?.Value ?? false;

		/// <summary>
		/// Set once in the constructor and then given to every consumer, so they all share one
		/// replayed subscription.
		/// </summary>
		[Reactive] public IObservable<PlaybackState> StateStream
		{
			get => _stateStream;
			set => this.RaiseAndSetIfChanged(ref _stateStream, value);
		}

		/// <summary>
		/// Called with the snapshot dialog after a capture completes.
		/// </summary>
		protected abstract void ShowDialog(ReactiveModal modal);
		/// <summary>
		/// Receives each new non-null folder chosen in the snapshot dialog.
		/// </summary>
		protected abstract void UpdateLastSnapshotSaveFolder(string folderPath);

		protected PlaybackViewModelBase(
			VideoPlayerControlsViewModel controls,
			VideoPlayerViewModel player,
			IPlaylist playlist,
			TimelineService timelineService,
			IPlaybackRecordedEventService recordedEventService,
			PlaybackTimerService timerService)
		{
			Controls = controls;
			Player = player;
			Playlist = playlist;

			// Must be assigned before CreateCurrentPlaybackState runs, because that method
			// subscribes to Reset.
			Reset = ReactiveCommand.Create();

			WireUpSnapshotCommand();

			// Sends folder changes made in the snapshot dialog to the subclass, skipping nulls and
			// repeats of the same folder.
			Controls.SnapshotViewModel
			        .WhenAnyValue(vm => vm.LastSnapshotSavedFolder)
			        .WhereNotNull()
			        .DistinctUntilChanged()
			        .Subscribe(UpdateLastSnapshotSaveFolder);

			var eventStream = recordedEventService.MainEvent;

			// Each new main event replaces the previous online stream through Switch, and a null
			// event counts as online. Close is invoked only on a false value, that is, when the
			// current event goes offline.
			eventStream
				.Select(x => x?.IsOnline ?? Observable.Return(true))
				.Switch()
				.Where(online => !online)
				.ApplyUiSchedulers()
				.InvokeCommand(Close);

			// CombineLatest produces nothing until both viewports and the event stream have
			// emitted once. After that, EventLoaded is true only when neither viewport is loading
			// and a non-null event is present.
			this
				.WhenAnyObservable(x => x.Player.LeftViewport.IsVideoLoading)
				.CombineLatest(
					this.WhenAnyObservable(x => x.Player.RightViewport.IsVideoLoading),
					eventStream.Select(@event => @event != null),
					(leftIsLoading, rightIsLoading, eventLoaded) => !leftIsLoading && !rightIsLoading && eventLoaded
				)
				.Do(x => this.Log().Debug($"[EventLoaded] = {x}"))
				.ApplyUiSchedulers()
				.ToPropertyEx(this, x => x.EventLoaded);

			// The playlist can be used only while the event and both viewports are ready.
			this.WhenAnyValue(x => x.EventLoaded)
			    .Subscribe(x => Playlist.IsEnabled = x);

			// Builds a new change-tracking list each time Playlist.Cameras is replaced, and the
			// selection streams switch to it.
			var cameraStream =
				this.WhenAnyValue(vm => vm.Playlist.Cameras)
				    .Select(x => x.ToReactiveListWithChangeTracking());

			// The order matters: selection needs the mode, playback state needs the selection, and
			// time needs both the mode and the playback state.
			var currentPlaybackMode = CreateCurrentPlaybackMode();
			var currentVolume = CreateCurrentVolume();
			var currentSelection = CreateCurrentSelection(cameraStream, currentPlaybackMode);
			var currentPlaybackState = CreateCurrentPlaybackState(eventStream, currentSelection, timerService.Ended);
			var currentPlaybackSpeed = CreateCurrentPlaybackSpeed();
			var currentSubtitles = CreateCurrentSubtitles();
			var currentDebugInfo = CreateCurrentDebugInfo();
			var currentRange = timelineService.CurrentSelectionDateTimeRange;
			var currentTime = CreateCurrentTime(currentPlaybackMode, currentPlaybackState, timerService);

			// CombineLatest emits only after all nine inputs have produced a value, so StartWith
			// gives consumers Empty first. Replay(1).RefCount() shares one upstream subscription
			// and replays the latest state to anyone who subscribes later.
			StateStream =
				currentSelection
					.CombineLatest(
						currentPlaybackMode,
						currentPlaybackState,
						currentTime,
						currentSubtitles,
						currentVolume,
						currentPlaybackSpeed,
						currentRange,
						currentDebugInfo,
						(selection, mode, state, time, subtitles, volume, speed, range, debugInfo) => new PlaybackState(
							selection, mode, state, time, subtitles, volume, speed, range, debugInfo
						))
					.StartWith(PlaybackState.Empty)
					.Do(x => this.Log().Trace(x == PlaybackState.Empty
						? "[Producing] [PlaybackState] = [Empty]"
						: $"[Producing] [PlaybackState] = {x}"))
					.Replay(1)
					.RefCount();

			// The same stream instance goes to every consumer, so they all see identical state
			// values.
			Playlist.PlaybackState = StateStream;
			Controls.PlaybackStateStream = StateStream;
			Player.PlaybackStateStream = StateStream;
			Player.LeftViewport.PlaybackStateStream = StateStream;
			Player.LeftViewport.Subtitles.PlaybackStateStream = StateStream;
			Player.RightViewport.PlaybackStateStream = StateStream;
			Player.RightViewport.Subtitles.PlaybackStateStream = StateStream;
			Player.AudioViewport.PlaybackStateStream = StateStream;
			// Subscribed directly, so the timer speed follows the controls even when nothing is
			// observing StateStream.
			currentPlaybackSpeed.Subscribe(timerService.SetPlaybackSpeed);

			WireUpTimelineNotifications(currentPlaybackMode, currentSelection, timelineService);

			// The disposable runs on deactivation. Its async lambda is not awaited by the caller,
			// so Reset completes on its own.
			this.WhenActivated(d =>
				d(Disposable.Create(async () =>
				{
					this.Log().Debug("[Deactivate] ");
					await Reset.ExecuteAsync(true);
				})));
		}

		private void WireUpSnapshotCommand()
		{
			// Each Snapshot execution captures the left viewport only. SelectMany allows captures
			// to overlap, and each finished bitmap opens the dialog.
			Controls
				.Snapshot
				.SelectMany(async _ => await Player.LeftViewport.CaptureViewportImage.ExecuteAsync())
				.ApplyUiSchedulers()
				.Subscribe(snapshotBitmap =>
				{
					// Set before the dialog opens, so the dialog starts in the remembered folder.
					Controls.SnapshotViewModel.LastSnapshotSavedFolder = LastSnapshotSavedFolder;
					Controls.SnapshotViewModel.SnapshotBitmap = snapshotBitmap;
					ShowDialog(Controls.SnapshotViewModel);
				});
		}

		private void WireUpTimelineNotifications(
			IObservable<PlaybackMode> modeStream,
			IObservable<SelectedStreams> selectionsStream,
			TimelineService timelineService)
		{
			// DistinctUntilChanged means the timeline service is told only about real changes.
			modeStream
				.DistinctUntilChanged()
				.Subscribe(timelineService.NotifyOfPlaybackMode);

			selectionsStream
				.DistinctUntilChanged()
				.Subscribe(timelineService.NotifyOfSelection);
		}

		/// <summary>
		/// Builds the left, right and audio selections, then combines them with the mode into one
		/// shared SelectedStreams stream.
		/// </summary>
		private IObservable<SelectedStreams> CreateCurrentSelection(
			IObservable<ReactiveList<CameraViewModel>> cameraStream,
			IObservable<PlaybackMode> currentPlaybackMode)
		{
			var leftVideoSelection = SetLeftVideoSelection(cameraStream, currentPlaybackMode);
			var rightVideoSelection = SetRightVideoSelection(cameraStream, currentPlaybackMode);
			var audioSelection = SetAudioSelection(cameraStream, currentPlaybackMode, leftVideoSelection);

			// Emits a selection or Empty for each combination of the four inputs. In TwoUp, a
			// combination with the same camera on both sides produces nothing, so the previous
			// value stays.
			return Observable
			       .Create<SelectedStreams>(obs => leftVideoSelection.CombineLatest(rightVideoSelection, audioSelection, currentPlaybackMode,
					       (left, right, audio, mode) => new
					       {
						       left, right, audio, mode
					       })
				       .Subscribe(x =>
				       {
					       // For example, a left stream is chosen but the audio is Empty: this
					       // branch is skipped and Empty is emitted. If both video sides are
					       // empty, Empty is emitted as well.
					       if ((!x.left.IsEmpty() || !x.right.IsEmpty()) && !x.audio.IsEmpty())
					       {
						       // In TwoUp a combination is passed on only while the left and right
						       // streams differ; the same camera on both sides is dropped rather
						       // than emitted.
						       var leftAndRightNotEqual = x.mode == PlaybackMode.TwoUp && x.left.StreamId != x.right.StreamId;
						       var notTwoUp = x.mode != PlaybackMode.TwoUp;

						       if (leftAndRightNotEqual || notTwoUp)
						       {
							       obs.OnNext(new SelectedStreams(x.left, x.right, x.audio));
						       }
					       }
					       else
					       {
						       // The DistinctUntilChanged below removes repeated Empty values.
						       obs.OnNext(SelectedStreams.Empty);
					       }
				       }, obs.OnError, obs.OnCompleted))
			       .StartWith(SelectedStreams.Empty)
			       .DistinctUntilChanged()
				   .Do(x => this.Log().Info($"[Producing] [SelectedStreams] = [{x}]"))
			       .Publish()
			       .RefCount();
		}

		/// <summary>
		/// Merges five triggers, so the audio selection is whichever trigger fired last. The merge
		/// sets no priority between them.
		/// </summary>
		private IObservable<AudioStreamSelection> SetAudioSelection(
			IObservable<ReactiveList<CameraViewModel>> cameraStream,
			IObservable<PlaybackMode> currentPlaybackMode,
			IObservable<LeftVideoSelection> leftSelection)
		{
			// Only in Single mode, audio follows the left video. It finds the camera with the same
			// StreamId and uses that camera's default channel. It gives Empty when the left
			// selection is empty or that camera is not in the current list.
			var whenSelectionChangesInSingleMode =
				currentPlaybackMode
					.CombineLatest(leftSelection, cameraStream, (mode, left, cameras) => new
					{
						mode,
						left,
						cameras
					})
					.Where(x => x.mode == PlaybackMode.Single)
					.Select(x =>
					{
						if (x.left.IsEmpty())
						{
							return AudioStreamSelection.Empty;
						}

						var cam = x.cameras.FirstOrDefault(camera => camera.Stream.StreamId == x.left.StreamId);

						if (cam == null)
						{
							return AudioStreamSelection.Empty;
						}

						return AudioStreamSelection.From(cam.GetDefaultChannel(), cam.Stream);
					})
				   .Do(x => this.Log().Trace($"[Producing] [AudioStreamSelection]-[whenSelectionChangesInSingleMode] = {x.StreamId}"));

			// In every mode, a new camera list resets the audio to the first camera's default
			// channel, or to Empty when the list is empty.
			var whenCameraSetChanges =
				cameraStream
					.Select(set =>
						set
							.Any()
							? AudioStreamSelection.From(set.First().GetDefaultChannel(), set.First().Stream)
							: AudioStreamSelection.Empty)
                    .Do(x => this.Log().Trace($"[Producing] [AudioStreamSelection]-[Default] = {x.StreamId}"));

			// Each camera's AudioSelected event selects stereo audio from that camera. Switch
			// drops the subscriptions to the previous list's cameras when the list changes.
			var whenStereoSelectionChanges =
				cameraStream
					.Select(set =>
						set
							.Select(camera => camera.AudioSelected
								.Select(_ => AudioStreamSelection.From(MediaAudioChannel.Stereo, camera.Stream)))
							.Merge())
					.Switch()
				    .Do(x => this.Log().Trace($"[Producing] [AudioStreamSelection]-[Stereo] = {x.StreamId}"));

			// Same pattern as the stereo case, using the left channel.
			var whenLeftSelectionChanges =
				cameraStream
					.Select(set =>
						set
							.Select(camera =>
								camera
									.LeftAudioSelected
									.Select(_ => AudioStreamSelection.From(MediaAudioChannel.Left, camera.Stream)))
							.Merge())
					.Switch()
				    .Do(x => this.Log().Trace($"[Producing] [AudioStreamSelection]-[Left] = {x.StreamId}"));

			// Same pattern again, using the right channel.
			var whenRightSelectionChanges =
				cameraStream
					.Select(set =>
						set
							.Select(camera => camera.RightAudioSelected.Select(_ =>
								AudioStreamSelection.From(MediaAudioChannel.Right, camera.Stream)))
							.Merge())
					.Switch()
				    .Do(x => this.Log().Trace($"[Producing] [AudioStreamSelection]-[Right] = {x.StreamId}"));

			// StartWith gives CombineLatest in CreateCurrentSelection a first value, so the
			// selection can start before any audio trigger fires.
			return Observable
				.Merge(
					whenSelectionChangesInSingleMode,
					whenCameraSetChanges,
					whenStereoSelectionChanges,
					whenLeftSelectionChanges,
					whenRightSelectionChanges)
				.StartWith(AudioStreamSelection.Empty)
			    .DistinctUntilChanged()
			    .Do(x => this.Log().Trace(x == AudioStreamSelection.Empty
				    ? "[Producing] [AudioStreamSelection] = [Empty]"
				    : $"[Producing] [AudioStreamSelection] = [{x}]"));
		}

		/// <summary>
		/// Merges three triggers for the right view, and the value stays Empty outside TwoUp.
		/// </summary>
		private IObservable<RightVideoSelection> SetRightVideoSelection(
			IObservable<ReactiveList<CameraViewModel>> cameraStream,
			IObservable<PlaybackMode> currentPlaybackMode)
		{
			// Entering TwoUp with cameras present takes the first syncable camera without a video
			// selection as the right view. When every syncable camera already has video selected,
			// the right view is left as it is.
			var whenEnterTwoUpModeSelectFirstSyncableStream =
				cameraStream
					.CombineLatest(
						currentPlaybackMode,
						Playlist.SyncableCameras,
						(streams, mode, syncable) => new
						{
							streams,
							mode,
							syncable
						})
					.Where(x => x.mode == PlaybackMode.TwoUp
					            && x.syncable.Any()
					            && x.streams.Any())
					.Select(x => x.syncable.FirstOrDefault(stream => !stream.IsVideoSelected))
					.Where(x => x != null)
					.Select(x => RightVideoSelection.From(x.Stream))
					.Do(x => this.Log().Trace($"[Producing] [RightVideoSelection]-[EnteringTwoUp] = {x}"));

			// Switching to OneUp or Single clears the right view.
			var whenUserEntersOneUpOrSingleModeEmitEmpty =
				currentPlaybackMode
					.Where(x => x.IsOneOf(PlaybackMode.OneUp, PlaybackMode.Single))
					.Select(_ => RightVideoSelection.Empty)
					.Do(x => this.Log().Trace($"[Producing] [RightVideoSelection]-[OneUpSingle] = {x}"));

			// In TwoUp, a camera's RightVideoSelection event makes that camera the right view.
			// Each new camera list or mode value rebuilds the subscriptions through Switch.
			var whenUserSelectsRightSyncableStreamEmmitRightVideoSelection =
				cameraStream
					.CombineLatest(currentPlaybackMode, (streams, mode) => new
					{
						streams,
						mode
					})
					.Where(x => x.mode == PlaybackMode.TwoUp)
					.Select(x => x.streams
						.Select(stream =>
							stream.RightVideoSelection
								.Select(_ => RightVideoSelection.From(stream.Stream)))
						.Merge())
					.Switch()
					.Do(x => this.Log().Trace($"[Producing] [RightVideoSelection]-[TwoUp] = {x}"));

			// StartWith supplies the first value that CombineLatest in CreateCurrentSelection
			// needs.
			return Observable
					.Merge(
						whenUserEntersOneUpOrSingleModeEmitEmpty,
						whenUserSelectsRightSyncableStreamEmmitRightVideoSelection,
						whenEnterTwoUpModeSelectFirstSyncableStream)
					.StartWith(RightVideoSelection.Empty)
					.DistinctUntilChanged()
				    .Do(x => this.Log().Trace($"[Producing] [RightVideoSelection] = [{x}]"))
				;
		}

		/// <summary>
		/// Merges three triggers for the left view, and the most recent trigger wins.
		/// </summary>
		private IObservable<LeftVideoSelection> SetLeftVideoSelection(
			IObservable<ReactiveList<CameraViewModel>> cameraStream,
			IObservable<PlaybackMode> currentPlaybackMode)
		{
			// A new camera list defaults the left view to the first camera, or to Empty when the
			// list is empty.
			var whenCameraSetChanges =
				cameraStream
					.Select(set => set.Any()
						? LeftVideoSelection.From(set.First().Stream)
						: LeftVideoSelection.Empty)
					.DistinctUntilChanged()
				    .Do(x => this.Log().Trace($"[Producing] [LeftVideoSelection]-[Default] = {x}"));

			// In Single or OneUp, a camera's VideoSelection event selects it. The event also has
			// to pass a check of that camera's own PlaybackMode when it fires.
			var whenStreamsVideoSelectionChangesInOneUpOrSingle =
				cameraStream
					.CombineLatest(currentPlaybackMode, (streams, mode) => new
					{
						streams,
						mode
					})
					.Where(x => x.mode.IsOneOf(PlaybackMode.Single, PlaybackMode.OneUp))
					.Select(x => x.streams
						.Select(stream => stream.VideoSelection
							.Where(_ => stream.PlaybackMode.IsOneOf(PlaybackMode.Single, PlaybackMode.OneUp))
							.Select(_ => LeftVideoSelection.From(stream.Stream)))
						.Merge())
					.Switch()
				    .Do(x => this.Log().Trace($"[Producing] [LeftVideoSelection]-[OneUpSingle] = {x}"));

			// In TwoUp, the left view follows each camera's LeftVideoSelection event instead.
			var whenStreamsVideoSelectionChangesInTwoUp =
				cameraStream
					.CombineLatest(currentPlaybackMode, (streams, mode) => new
					{
						streams,
						mode
					})
					.Where(x => x.mode.IsOneOf(PlaybackMode.TwoUp))
					.Select(x => x.streams
						.Select(stream => stream.LeftVideoSelection.Select(_ => LeftVideoSelection.From(stream.Stream)))
						.Merge())
					.Switch()
				    .Do(x => this.Log().Trace($"[Producing] [LeftVideoSelection]-[TwoUp] = {x}"));

			// StartWith supplies the first value that CombineLatest in CreateCurrentSelection
			// needs.
			return Observable
					.Merge(
						whenStreamsVideoSelectionChangesInOneUpOrSingle,
						whenStreamsVideoSelectionChangesInTwoUp,
						whenCameraSetChanges)
					.StartWith(LeftVideoSelection.Empty)
					.DistinctUntilChanged()
				    .Do(x => this.Log().Trace($"[Producing] [LeftVideoSelection] = [{x}]"))
				;
		}

		/// <summary>
		/// Subscribes the timer control right away and returns the timer's tick as the time stream.
		/// </summary>
		private IObservable<TimeSpan> CreateCurrentTime(
			IObservable<PlaybackMode> currentPlaybackMode,
			IObservable<MediaPlaybackState> mediaPlaybackStateStream,
			PlaybackTimerService timerService)
		{
			// A null left player maps to None, which counts as not loaded. Only Loaded, Paused or
			// Playing count as loaded.
			var leftMediaLoaded =
				this.WhenAnyValue(x => x.Player.LeftViewport.VideoPlayer)
				    .Select(x => x?.StateChangedStream ?? Observable.Return(ObservableVideoPlayerMediaState.None))
				    .Switch()
				    .Select(x =>
					    x.IsOneOf(ObservableVideoPlayerMediaState.Loaded, ObservableVideoPlayerMediaState.Paused, ObservableVideoPlayerMediaState.Playing))
					.DistinctUntilChanged();

			// When there is no right player, TwoUp substitutes Loading, which blocks the timer.
			// Other modes substitute Loaded, so single views are not held up. For the right
			// player, Stopped also counts as loaded.
			var rightMediaLoaded =
				this.WhenAnyValue(x => x.Player.RightViewport.VideoPlayer)
				    .CombineLatest(
					    currentPlaybackMode
						    .Select(x => x == PlaybackMode.TwoUp
							    ? ObservableVideoPlayerMediaState.Loading
							    : ObservableVideoPlayerMediaState.Loaded),
					    (player, playerState) => new
					    {
						    player, playerState
					    })
				    .Select(x => x.player?.StateChangedStream ?? Observable.Return(x.playerState))
				    .Switch()
				    .Select(x => x
					    .IsOneOf(
						    ObservableVideoPlayerMediaState.Stopped,
						    ObservableVideoPlayerMediaState.Loaded,
						    ObservableVideoPlayerMediaState.Paused,
						    ObservableVideoPlayerMediaState.Playing))
				    .DistinctUntilChanged();

			// allLoaded is true only when both sides report loaded.
			var videosLoaded =
				leftMediaLoaded
					.CombineLatest(rightMediaLoaded, (left, right) => new
					{
						left,
						right,
						allLoaded = left && right
					})
					.DistinctUntilChanged()
					.Do(x => this.Log().Debug($"[CreateCurrentTime]-[VideoLoaded] = {x.allLoaded} [Left] == {x.left} [Right] == {x.right}"))
					.Select(x => x.allLoaded)
					 ;

			// While the videos have not loaded, the requested state is replaced by Paused. For
			// example, Play with the right side still loading leads to timerService.Pause, and
			// Play is applied once loading finishes.
			mediaPlaybackStateStream
				.CombineLatest(videosLoaded, (state, loaded) => new
				{
					state,
					loaded
				})
				.Select(x => x.loaded ? x.state : MediaPlaybackState.Paused)
				.Subscribe(state => SetIntervalTimerState(state, timerService));

			// The timer keeps running from the subscription above, whether or not anyone observes
			// this returned stream.
			return timerService.TimerTick;
		}

		/// <summary>
		/// Merges user commands, event loading, end of playback and Reset into one shared media
		/// state, starting at Stopped.
		/// </summary>
		private IObservable<MediaPlaybackState> CreateCurrentPlaybackState(
			IObservable<RecordedEvent> recordedEventStream,
			IObservable<SelectedStreams> currentStreamSelection,
			IObservable<Unit> playbackEnded)
		{
			var whenResetIsExecuted =
				Reset.Select(_ => MediaPlaybackState.Stopped)
					 .Do(x => this.Log().Debug($"[Producing] [MediaPlaybackState]-[Reset] = {x}"));

			// Emits Play whenever a non-null event with a non-empty Reid and a non-empty selection
			// appear together. The DistinctUntilChanged after the merge collapses repeated Play
			// values.
			var whenVideoLoaded =
				recordedEventStream
					.CombineLatest(currentStreamSelection, (recordedEvent, selection) => new
					{
						recordedEvent,
						selection
					})
					.Where(x => x.recordedEvent != null)
					.Where(x => x.recordedEvent.Reid != Reid.Empty && x.selection != SelectedStreams.Empty)
					.Select(_ => MediaPlaybackState.Play)
					.Do(x => this.Log().Debug($"[Producing] [MediaPlaybackState]-[RecordedEvent && Selection] = {x}"));

			var whenPlayIsPressed =
				this.WhenAnyObservable(x => x.Controls.Play).Select(x => MediaPlaybackState.Play)
				    .Do(x => this.Log().Info($"[Producing] [MediaPlaybackState]-[VideoPlayerControls-Play] = {x}"));

			var whenPauseIsPressed =
				this.WhenAnyObservable(x => x.Controls.Pause).Select(x => MediaPlaybackState.Paused)
				    .Do(x => this.Log().Info($"[Producing] [MediaPlaybackState]-[VideoPlayerControls-Pause] = {x}"));

			// Changing the speed also resumes playback.
			var whenPlaybackSpeedChanges =
				this.WhenAnyObservable(x => x.Controls.ChangeSpeed).Select(x => MediaPlaybackState.Play)
				    .Do(x => this.Log().Info($"[Producing] [MediaPlaybackState]-[VideoPlayerControls-ChangeSpeed] = {x}"));

			// Taking a snapshot pauses playback.
			var whenTakeSnapshot =
				this.WhenAnyObservable(x => x.Controls.Snapshot).Select(x => MediaPlaybackState.Paused)
				    .Do(x => this.Log().Info($"[Producing] [MediaPlaybackState]-[VideoPlayerControls-Screen Capture] = {x}"));

			// When the timer reports the end, playback pauses rather than stops.
			var whenPlayBackEnds = playbackEnded.Select(_ => MediaPlaybackState.Paused)
			                                    .Do(x => this.Log().Info($"[Producing] [MediaPlaybackState]-[PlaybackEnded] = {x}"));

			// Replay(1).RefCount() lets StateStream and CreateCurrentTime share one subscription,
			// and late subscribers receive the latest state.
			return Observable
					.Merge(whenPlayBackEnds, whenVideoLoaded,
						whenResetIsExecuted,
						whenPlayIsPressed,
						whenPauseIsPressed,
						whenPlaybackSpeedChanges,
						whenTakeSnapshot)
					.StartWith(MediaPlaybackState.Stopped)
					.DistinctUntilChanged()
					.Do(x => this.Log().Debug($"[Producing] [CreateCurrentPlaybackState] = {x}"))
					.Replay(1)
					.RefCount();
		}

		/// <summary>
		/// Throttle passes a volume value only after 100 ms without a further change. StartWith
		/// sits after Throttle, so the default of 100 is not delayed. DistinctUntilChanged then
		/// drops a later 100 that follows the default.
		/// </summary>
		private IObservable<int> CreateCurrentVolume()
		{
			return this.WhenAnyValue(x => x.Controls.Volume)
					.Select(x => (int) x)
					.Throttle(TimeSpan.FromMilliseconds(100))
					.StartWith(100)
					.DistinctUntilChanged()
					.Do(x => this.Log().Info(x == 100
						? $"[Producing] [Volume] = [Default]"
						: $"[Producing] [Volume] = [{x}]"))
					.Replay(1)
					.RefCount()
				;
		}

		/// <summary>
		/// StartWith supplies the type's default value first, before the controls report
		/// AreSubtitlesOn.
		/// </summary>
		private IObservable<StreamSubtitles> CreateCurrentSubtitles()
		{
			return this.WhenAnyValue(x => x.Controls.AreSubtitlesOn)
			           .Select(on => on ? StreamSubtitles.Shown : StreamSubtitles.Hidden)
			           .StartWith(default(StreamSubtitles))
			           .DistinctUntilChanged()
			           .Do(x => this.Log().Info($"[Producing] [StreamSubtitles] = [{x}]"))
			           .Replay(1)
			           .RefCount()
				;
		}

		/// <summary>
		/// StartWith supplies the type's default mode, so later CombineLatest calls have a value at
		/// once.
		/// </summary>
		private IObservable<PlaybackMode> CreateCurrentPlaybackMode()
		{
			return this.WhenAnyValue(x => x.Controls.PlaybackMode)
					.StartWith(new PlaybackMode())
					.DistinctUntilChanged()
					.Do(x => this.Log().Info($"[Producing] [PlaybackMode] = [{x}]"))
					.Replay(1)
					.RefCount()
				;
		}

		/// <summary>
		/// Starts at PlaybackSpeed.Default, and the same stream also drives
		/// timerService.SetPlaybackSpeed.
		/// </summary>
		private IObservable<PlaybackSpeed> CreateCurrentPlaybackSpeed()
		{
			return this.WhenAnyValue(x => x.Controls.PlaybackSpeed)
				.StartWith(PlaybackSpeed.Default)
			    .DistinctUntilChanged()
			    .Do(x => this.Log().Info($"[Producing] [PlaybackSpeed] = [{x}]"))
			    .Replay(1)
			    .RefCount();
		}

		/// <summary>
		/// Follows the same pattern as subtitles, but driven by ShowDebugInfo.
		/// </summary>
		private IObservable<ViewPortDebugInfo> CreateCurrentDebugInfo()
		{
			return this.WhenAnyValue(x => x.Controls.ShowDebugInfo)
			           .Select(on => on ? ViewPortDebugInfo.Shown : ViewPortDebugInfo.Hidden)
			           .StartWith(default(ViewPortDebugInfo))
			           .DistinctUntilChanged()
			           .Do(x => this.Log().Trace($"[Producing] [ViewPortDebugInfo] = [{x}]"))
			           .Replay(1)
			           .RefCount()
				;
		}

		/// <summary>
		/// Paused and Stopped pause the timer and Play starts it. Any other state leaves the timer
		/// as it is.
		/// </summary>
		private void SetIntervalTimerState(MediaPlaybackState mediaPlaybackState, PlaybackTimerService timerService)
		{
			if (mediaPlaybackState.IsOneOf(MediaPlaybackState.Paused, MediaPlaybackState.Stopped))
			{
				timerService.Pause();
			}

			if (mediaPlaybackState.IsOneOf(MediaPlaybackState.Play))
			{
				timerService.Start();
			}
		}
	}
}
