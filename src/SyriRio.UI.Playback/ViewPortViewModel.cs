/*
 * Keeps one video player in step with a shared playback timeline. The constructor merges five
 * inputs into one shared stream: the current player, its role, the playback state, the selected
 * timeline and the player's own media state. Each merged value gathers runtime info: media length,
 * player time corrected for report age, and drift from where the sync map says the video should
 * be. That info is applied to the player one update at a time through a fixed chain of Try steps.
 * The same info also feeds the interval message properties and the subtitles overlay, while
 * LoadMedia drives the loading flag.
 */
using System;
using System.Drawing;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SuccincT.Options;
using SyriRio.Elx;
using SyriRio.Sync.Core;
using SyriRio.UI.Playback.Extensions;
using SyriRio.UI.Reactive;

namespace SyriRio.UI.Playback
{
  /// <summary>
  /// Role, VideoPlayer and PlaybackStateStream are the inputs the view sets. Every other output is
  /// derived from them in the constructor, so changing any one of the three re-drives the whole
  /// pipeline.
  /// </summary>
  public class ViewPortViewModel : ReactiveViewModel
  {
    /// <summary>
    /// A BehaviorSubject seeded with false, so subscribers to IsVideoLoading get a value at once.
    /// Only LoadMedia pushes to it.
    /// </summary>
    private readonly ISubject<bool> _isVideoLoading;
    private CameraPlaybackRole _role;
    private IObservableVideoPlayer _videoPlayer;
    private IObservable<PlaybackState> _playbackStateStream;
    private ObservableAsPropertyHelper<string> _nextIntervalInTime;
    private ObservableAsPropertyHelper<bool> _shouldShowNextIntervalMessage;
    private ObservableAsPropertyHelper<PlaybackRuntimeInfo> _playbackRuntimeInfo;

    public ViewPortViewModel(TimelineService timelineService,
                             PlaybackTimerService timerService,
                             SubtitlesOverlayViewModel subtitles,
                             IPlaybackAppSettings settings,
                             IPlaybackFeatureToggles featureToggles)
    {
      Subtitles                  = subtitles;
      // Seeded with a single empty state so WhenAnyObservable on PlaybackStateStream has a source
      // before the view assigns a real stream. Assigning a new stream later switches every
      // consumer over to it.
      PlaybackStateStream        = Observable.Return( PlaybackState.Empty );
      SyncTolerance              = settings.SyncPlaybackToleranceMilliseconds;
      CriticalSyncTolerance      = settings.CriticalSyncPlaybackToleranceMilliseconds;
      VlcLoggingPath             = settings.VlcLoggingPath;
      ShouldEnabledVlcLogging    = featureToggles.VlcLoggingFeatureToggle;
      _isVideoLoading            = new BehaviorSubject<bool>( false );
      // DistinctUntilChanged drops repeated flags, and Publish().RefCount() shares one upstream
      // subscription among all observers.
      IsVideoLoading             = _isVideoLoading.AsObservable().DistinctUntilChanged().ApplyUiSchedulers().Publish().RefCount();
      // StartWith(null) lets the CombineLatest below fire before any player is assigned. The
      // downstream steps return early on a null player. The stream is shared so the end-reached,
      // media-state and combined pipelines reuse one subscription.
      IObservable<IObservableVideoPlayer> whenVideoPlayerChanges = this.WhenAnyValue( x => x.VideoPlayer ).StartWith( default( IObservableVideoPlayer ) ).Publish().RefCount();
      IObservable<CameraPlaybackRole>     whenRoleChanges        = this.WhenAnyValue( x => x.Role ).StartWith( default( CameraPlaybackRole ) );
      IObservable<PlaybackState>          playbackStateStream    = this.WhenAnyObservable( x => x.PlaybackStateStream );
      IObservable<PlaybackTimeline>       whenTimelineChanges    = timelineService.CurrentSelectionTimeline;

      // Switch keeps only the end-reached events of the latest player, and a null player
      // contributes an empty stream. Each end event is paired with the latest playback mode, and
      // only Edit mode ends the timer.
      whenVideoPlayerChanges.Select( x => x?.EndReachedStream ?? Observable.Empty<Unit>() )
                            .Switch()
                            .CombineLatestFromLeft( this.WhenAnyObservable( x => x.PlaybackStateStream ).Select( x => x.PlaybackMode ), ( ended, mode ) => new { ended, mode } )
                            .ApplyBackgroundSchedulers()
                            .Subscribe( x =>
                                        {
                                          if ( x.mode == PlaybackMode.Edit )
                                          {
                                            // there seems to be a bug with VLC where it will kill the timer playback when
                                            // the last few frames are being played by VLC. We need to reinitialize the timer to grab it.
                                            // We only do this if we're in Edit mode because waiting for the timeline to end during Live (or ExtendedRecording)
                                            // is the desired behavior.
                                            timerService.End();
                                            this.Log().Warn( "[VideoEnded] VLC has reported that the video has ended before the timeline has ended. We have restarted the timer paused." );
                                          }
                                        } );

      // A null player reports None, so the state slot of the CombineLatest below still gets a
      // value and the combination can fire.
      IObservable<ObservableVideoPlayerMediaState> whenVlcStateChanges = whenVideoPlayerChanges.Select( x => x?.StateChangedStream ?? Observable.Return( ObservableVideoPlayerMediaState.None ) ).Switch();

      // CombineLatest waits until all five inputs have produced a value, then recomputes on any
      // change. The selector is async, so it yields a Task that SelectMany unwraps.
      // Publish().RefCount() lets the four consumers below share one run of the selector per
      // change.
      var stateChanged = whenVideoPlayerChanges.CombineLatest( whenRoleChanges,
                                                               playbackStateStream,
                                                               whenTimelineChanges,
                                                               whenVlcStateChanges,
                                                               async ( vlcPlayer, role, videoPlayerState, timeline, vlcState ) =>
                                                               {
                                                                 // The role picks which stream selection of the
                                                                 // playback state this viewport shows. A null
                                                                 // timeline, or one lacking that stream, falls back
                                                                 // to an empty TimelineStream for the same id, so
                                                                 // later interval lookups always have an object to
                                                                 // query.
                                                                 CameraStreamId vlcTargetStreamId      = videoPlayerState.GetStreamSelectionForRole( role ).StreamId;
                                                                 var            nullableTimelineStream = timeline?.GetStreamFor( vlcTargetStreamId );
                                                                 var            timelineStreamForViewPort
                                                                   = nullableTimelineStream
                                                                     ?? TimelineStream.Empty( vlcTargetStreamId );

                                                                 var runtimeInfo = await GatherPlaybackRuntimeInfo( Role,
                                                                                                                    vlcPlayer,
                                                                                                                    videoPlayerState,
                                                                                                                    timelineStreamForViewPort,
                                                                                                                    vlcState );

                                                                 return new
                                                                        {
                                                                          VideoPlayer      = vlcPlayer,
                                                                          Role             = role,
                                                                          VideoPlayerState = videoPlayerState,
                                                                          TimelineStream   = timelineStreamForViewPort,
                                                                          RuntimeInfo      = runtimeInfo
                                                                        };
                                                               } )
                                               .SelectMany( async x => await x )
                                               .Publish()
                                               .RefCount();

      // The command can run only while the current player's CanSnapshot stream says so, and
      // StartWith(false) keeps it disabled until that stream yields. It invokes
      // CreateViewportImage, which the view must set first, on the task pool.
      CaptureViewportImage = ReactiveCommand.CreateAsyncObservable( this.WhenAnyObservable( x => x.VideoPlayer.CanSnapshot ).StartWith( false ),
                                                                    _ => CreateViewportImage(),
                                                                    RxApp.TaskpoolScheduler );

      // Concat awaits each update before it starts the next, so updates happen one at a time and in
      // order. Avoid race conditions in VLC here
      stateChanged
        .ApplyBackgroundSchedulers()
        .Synchronize()
        .Select( x => Observable.FromAsync( () => UpdatePlayerState( x.VideoPlayer, x.VideoPlayerState, x.Role, x.TimelineStream, x.RuntimeInfo ) ) )
        .Concat()
        .Subscribe( _ => { }, ex => this.Log().Error( ex, "[{0}] [UpdatePlayerState] Failed to update the player", Role ) );

      // The message text comes from the runtime info. An empty or null result later hides the
      // message.
      stateChanged.Select( x => x.RuntimeInfo.CreateIntervalMessage() )
                  .ApplyUiSchedulers()
                  .ToPropertyEx( this, x => x.NextIntervalInTime );

      // The message shows only while the state has a non-empty date range and is in Play, and the
      // interval message is non-empty. Both sides must emit before the first value appears.
      playbackStateStream
        .Select( x =>
                 {
                   var isPlaybackInterval = !x.DateTimeRange.IsEmpty && x.MediaPlaybackState == MediaPlaybackState.Play;

                   return isPlaybackInterval;
                 } )
        .CombineLatest( this.WhenAnyValue( x => x.NextIntervalInTime ).Select( x => !string.IsNullOrEmpty( x ) ), ( isPlaybackInterval, messageNotEmpty ) => isPlaybackInterval && messageNotEmpty )
        .ApplyUiSchedulers()
        .ToPropertyEx( this, x => x.ShouldShowNextIntervalMessage );

      // Starts from an empty PlaybackRuntimeInfo, so bindings never read null before the first
      // combination arrives.
      stateChanged.Select( x => x.RuntimeInfo ).ToPropertyEx( this, x => x.PlaybackRuntimeInfo, new PlaybackRuntimeInfo() );

      // Keeps the overlay's role in step with this viewport's role for the life of the view model.
      this.WhenAnyValue( x => x.Role )
          .Subscribe( role => this.Subtitles.Role = role );

      // The overlay receives the same shared runtime info stream, so it joins the single published
      // run rather than starting its own.
      Subtitles.PlaybackRuntimeInfoStream = stateChanged.Select( x => x.RuntimeInfo );
    }

    /// <summary>
    /// Awaits each step in a fixed order. A stop request skips everything after it, and media is
    /// loaded before play, pause, seek, audio and rate act on it. Each step reads the player state
    /// afresh rather than sharing one snapshot.
    /// </summary>
    private async Task UpdatePlayerState( IObservableVideoPlayer vlcPlayer, PlaybackState playbackState, CameraPlaybackRole role, TimelineStream streamTimeline, PlaybackRuntimeInfo runtimeInfo )
    {
      if ( vlcPlayer == null || playbackState == null )
        return;

      if ( vlcPlayer.IsDisposing )
        return;

      IStreamSelection requestedMedia    = playbackState.GetStreamSelectionForRole( role );
      var              active            = streamTimeline.GetActiveInterval( runtimeInfo.CurrentTimeInTimeline, TimelineIntervalType.Playable );
      var              maxPlayerDuration = runtimeInfo.Length;
      // Active only when the current timeline time falls in a playable interval and the target
      // offset does not pass the media length. For example, Length 60 s and TargetOffsetIntoVideo
      // 61 s gives inactive even inside a playable interval.
      var              isIntervalActive  = active.HasValue && runtimeInfo.TargetOffsetIntoVideo <= maxPlayerDuration;

      // True means the state asks to stop or the requested media is empty. The remaining steps are
      // then skipped whether or not StopAsync actually ran.
      var stopped = await TryStop( vlcPlayer, playbackState, requestedMedia );

      if ( !stopped )
      {
        TryEnableSubtitles( vlcPlayer, playbackState, requestedMedia );
        await TryLoadMedia( vlcPlayer, requestedMedia );
        await TryPlay( vlcPlayer, playbackState, isIntervalActive );
        await TryPause( vlcPlayer, playbackState, isIntervalActive );
        await TrySetPlaybackTime( vlcPlayer, playbackState, runtimeInfo );
        await TryUpdateAudioSettings( vlcPlayer, playbackState, requestedMedia );
        await TryUpdatePlayRate( vlcPlayer, playbackState, runtimeInfo );
      }
    }

    /// <summary>
    /// Returns the subtitle URI only for a video selection whose subtitle file path ends in .ssa.
    /// Any other selection kind, a missing URI or another extension gives None.
    /// </summary>
    private Option<Uri> GetSubtitleUri( IStreamSelection requestedMedia )
    {
      var maybeVideoStream = GetVideoStreamSelection( requestedMedia );
      if ( !maybeVideoStream.HasValue )
        return Option<Uri>.None();

      PathString subtitlePath = GetSubtitlePathString( maybeVideoStream.Value );
      if ( !IsValidSubtitle( subtitlePath ) )
        return Option<Uri>.None();

      return maybeVideoStream.Value.SubtitlesUri;
    }

    private bool IsValidSubtitle( PathString subtitlePath )
    {
      // An empty path fails before the extension is checked.
      return subtitlePath != PathString.Empty && subtitlePath.HasExtension( ".ssa" );
    }

    private Option<IVideoStreamSelection> GetVideoStreamSelection( IStreamSelection streamSelection )
    {
      // The as cast yields null for selections that are not video selections, and that null maps
      // to None.
      var videoStreamSelection = streamSelection as IVideoStreamSelection;
      if ( videoStreamSelection == null )
        return Option<IVideoStreamSelection>.None();

      return Option<IVideoStreamSelection>.Some( videoStreamSelection );
    }

    private PathString GetSubtitlePathString( IVideoStreamSelection videoStreamSelection )
    {
      // LocalPath turns the file URI into a file system path for the extension check. A missing
      // URI becomes PathString.Empty.
      return !videoStreamSelection.SubtitlesUri.HasValue
               ? PathString.Empty
               : new PathString( videoStreamSelection.SubtitlesUri.Value.LocalPath );
    }

    /// <summary>
    /// Only SSA-type subtitles are handed to the player. For other types the player's subtitle
    /// state is left untouched.
    /// </summary>
    private void TryEnableSubtitles( IObservableVideoPlayer vlcPlayer, PlaybackState playbackState, IStreamSelection requestedMedia )
    {
      var isSsaSubtitle = requestedMedia.GetSubtitleType() == SubtitleType.Ssa;
      if ( isSsaSubtitle )
        vlcPlayer.SetSubtitleState( playbackState.Subtitles );
    }

    private async Task TryLoadMedia( IObservableVideoPlayer vlcPlayer, IStreamSelection requestedMedia )
    {
      // We need to check if the player media has been set to the requested media (i.e. hash comparison of uri)
      var activeMediaUri = await vlcPlayer.MediaChanged.FirstAsync(); // you have to grab MediaChanged stream before load
      // A missing active URI means nothing has been loaded, so the first load always happens.
      // After that, media reloads only when the URIs differ by Uri equality, so repeated state
      // changes for the same media cost no reload.
      var isMediaDifferent = !activeMediaUri.HasValue || activeMediaUri.Value != requestedMedia.StreamUri.Value;

      if ( isMediaDifferent )
      {
        // Reached only after TryStop declined to stop, so the selection is non-empty by its
        // IsEmpty check. StreamUri is expected to hold a value here.
        Uri value               = requestedMedia.StreamUri.Value;
        // The subtitle URI is passed to the load only for SSA subtitles, matching
        // TryEnableSubtitles.
        var subtitleUri = requestedMedia.GetSubtitleType() == SubtitleType.Ssa
                            ? requestedMedia.GetSubtitleUri()
                            : Option<Uri>.None();

        this.Log().Info( !activeMediaUri.HasValue
                           ? $"[{Role}] [Initial Media Load] Loading media {value.LocalPath}..."
                           : $"[{Role}] [MediaIsDifferent] Loading media {value.LocalPath}..."
                       );

        // LoadMedia raises the loading flag for the duration of this await.
        await LoadMedia( vlcPlayer, value, subtitleUri );
      }
    }

    /// <summary>
    /// Stops the player only if it is active (not None, Stopped or Stopping) and the requested
    /// media is empty or the state is Stopped. It returns the stop request itself rather than
    /// whether StopAsync ran.
    /// </summary>
    private async Task<bool> TryStop( IObservableVideoPlayer vlcPlayer, PlaybackState playbackState, IStreamSelection requestedMedia )
    {
      var currentState         = await vlcPlayer.StateChangedStream.FirstAsync();
      var videoPlayerIsActive = currentState.IsNoneOf( ObservableVideoPlayerMediaState.None, ObservableVideoPlayerMediaState.Stopped, ObservableVideoPlayerMediaState.Stopping );
      var videoPlayerStateIsStopped = playbackState.MediaPlaybackState == MediaPlaybackState.Stopped;
      var shouldStop = requestedMedia.IsEmpty() || videoPlayerStateIsStopped;

      if ( shouldStop && videoPlayerIsActive )
      {
        this.Log().Debug( $"[{Role}] [ShouldStop] [StopAsync]" );
        await vlcPlayer.StopAsync();
      }

      return shouldStop;
    }

    /// <summary>
    /// Starts playback only when the state asks for Play, the player is None, Stopped, Paused or
    /// Loaded, and the interval is active. Playing is excluded, so repeated updates do not call
    /// PlayAsync again, and during a gap the player is left where it is.
    /// </summary>
    private async Task TryPlay( IObservableVideoPlayer vlcPlayer, PlaybackState playbackState, bool isIntervalActive )
    {
      MediaPlaybackState videoPlayerState = playbackState.MediaPlaybackState;

      var currentMediaState = await vlcPlayer.StateChangedStream.FirstAsync();

      var shouldPlay = videoPlayerState == MediaPlaybackState.Play
                       && currentMediaState.IsOneOf( ObservableVideoPlayerMediaState.None, ObservableVideoPlayerMediaState.Stopped, ObservableVideoPlayerMediaState.Paused, ObservableVideoPlayerMediaState.Loaded )
                       && isIntervalActive;

      if ( shouldPlay )
      {
        this.Log().Trace( $"[{Role}] [Instance] = [{vlcPlayer.InstanceId}] [ShouldStartPlaying] [PlayAsync] = {shouldPlay}" );
        await vlcPlayer.PlayAsync();
      }
    }

    /// <summary>
    /// Pauses a Playing or Loaded player when the state asks for Paused, or when the time has left
    /// the playable interval or passed the media length. This holds the video during gaps while the
    /// timeline keeps running.
    /// </summary>
    private async Task TryPause( IObservableVideoPlayer vlcPlayer, PlaybackState playbackState, bool isIntervalActive )
    {
      MediaPlaybackState  videoPlayerState          = playbackState.MediaPlaybackState;
      ObservableVideoPlayerMediaState currentMediaState = await vlcPlayer.StateChangedStream.FirstAsync();
      bool                videoPlayerStateIsPaused  = videoPlayerState == MediaPlaybackState.Paused;
      bool                vlcPlayerIsPlaying        = currentMediaState.IsOneOf( ObservableVideoPlayerMediaState.Playing, ObservableVideoPlayerMediaState.Loaded );

      var shouldPause = ( videoPlayerStateIsPaused && vlcPlayerIsPlaying ) || ( !isIntervalActive && vlcPlayerIsPlaying );

      if ( shouldPause )
      {
        this.Log().Trace( $"[{Role}] [Instance] = [{vlcPlayer.InstanceId}] [ShouldPause] [PauseAsync] = {shouldPause}, [videoPlayerStateIsPaused] = {videoPlayerStateIsPaused}, [vlcPlayerIsPlaying] = {vlcPlayerIsPlaying}, [!isIntervalActive] = {!isIntervalActive}" );
        // Rate goes back to 1 before pausing, so a drift correction or speed applied while playing
        // is not left on the paused player.
        vlcPlayer.Rate = 1;
        await vlcPlayer.PauseAsync();
      }
    }

    /// <summary>
    /// Audio changes are applied only while the player is Playing. In other states they wait for a
    /// later update.
    /// </summary>
    private async Task TryUpdateAudioSettings( IObservableVideoPlayer vlcPlayer, PlaybackState playbackState, IStreamSelection requestedMedia )
    {
      var currentState = await vlcPlayer.StateChangedStream.FirstAsync();
      var shouldBeUpdated = currentState.IsOneOf( ObservableVideoPlayerMediaState.Playing );

      if ( !shouldBeUpdated )
        return;

      int                audioSelectionVolume       = playbackState.Volume;
      AudioStreamSelection audioSelection = playbackState.SelectedStreams.Audio;

      // An AudioOnly viewport always applies the requested audio. A video viewport first checks
      // whether the audio selection is its own stream.
      if ( Role != CameraPlaybackRole.AudioOnly )
        SetVideoViewportAudio( vlcPlayer, requestedMedia, audioSelectionVolume, audioSelection );
      else
        SetAudioViewportAudio( vlcPlayer, audioSelectionVolume, audioSelection );
    }

    /// <summary>
    /// A video viewport gives sound only when the selected audio stream is its own stream, and
    /// otherwise mutes itself. Volume and channel are written only when they differ, which avoids
    /// redundant player calls on every update.
    /// </summary>
    private void SetVideoViewportAudio( IObservableVideoPlayer vlcPlayer, IStreamSelection requestedMedia, int requestedVolume, AudioStreamSelection audioSelection )
    {
      if ( audioSelection.StreamId == requestedMedia.StreamId )
      {
        if ( vlcPlayer.Volume != requestedVolume )
        {
          this.Log().Debug( $"[{Role}] Setting volume to {requestedVolume}" );
          vlcPlayer.Volume = requestedVolume;
        }

        if ( !vlcPlayer.AlreadyOnAudioChannel( audioSelection.AudioChannel ) )
        {
          this.Log().Debug( $"[{Role}] Setting audio channel to {audioSelection.AudioChannel}" );
          vlcPlayer.SetAudioChannel( audioSelection.AudioChannel );
        }
      }
      else
      {
        if ( vlcPlayer.Volume != 0 )
        {
          this.Log().Debug( $"[{Role}] Muting volume because audio player should take over." );
          vlcPlayer.Volume = 0;
        }
      }
    }

    /// <summary>
    /// The audio-only viewport always takes the requested volume and channel, writing each only
    /// when it differs.
    /// </summary>
    private void SetAudioViewportAudio( IObservableVideoPlayer vlcPlayer, int requestedVolume, AudioStreamSelection audioSelection )
    {
      if ( vlcPlayer.Volume != requestedVolume )
      {
        this.Log().Debug( $"[{Role}] Setting volume to {requestedVolume}" );
        vlcPlayer.Volume = requestedVolume;
      }

      if ( !vlcPlayer.AlreadyOnAudioChannel( audioSelection.AudioChannel ) )
      {
        this.Log().Debug( $"[{Role}] Setting audio channel to {audioSelection.AudioChannel}" );
        vlcPlayer.SetAudioChannel( audioSelection.AudioChannel );
      }
    }

    /// <summary>
    /// Starts from the requested speed's ratio. At normal speed inside a playable interval, drift
    /// beyond SyncTolerance nudges the rate by 0.2. Drift is target minus player time, so positive
    /// means the player is behind. Example: SyncTolerance 200 ms with a ratio of 1: drift +350 ms
    /// gives 1.2, drift -350 ms gives 0.8, and drift 100 ms gives 1.0.
    /// </summary>
    private async Task TryUpdatePlayRate( IObservableVideoPlayer vlcPlayer, PlaybackState playbackState, PlaybackRuntimeInfo runtimeInfo )
    {
      ObservableVideoPlayerMediaState currentMediaState = (await vlcPlayer.StateChangedStream.FirstAsync());
      
      bool shouldUpdate = currentMediaState.IsOneOf( ObservableVideoPlayerMediaState.Playing );

      if ( !shouldUpdate )
        return;

      float currentRate   = vlcPlayer.Rate;
      float requestedRate = playbackState.Speed.ToSpeedRatio();
      var   isRealtime    = runtimeInfo.StreamTimeline.GetActiveInterval( runtimeInfo.CurrentTimeInTimeline, TimelineIntervalType.Playable ).HasValue;

      if ( isRealtime && playbackState.Speed.IsNormalSpeed )
      {
        double driftInMs   = runtimeInfo.Drift.TotalMilliseconds;
        double toleranceMs = TimeSpan.FromMilliseconds( SyncTolerance ).TotalMilliseconds;
        if ( driftInMs > toleranceMs )
        {
          requestedRate += 0.2f;
        }

        if ( driftInMs < toleranceMs * -1 )
        {
          requestedRate -= 0.2f;
        }
      }

      // Comparing against the player's current rate means a corrected rate stays until drift comes
      // back inside tolerance, at which point the base ratio is written back.
      var rateDidChange = currentRate != requestedRate;

      if ( rateDidChange )
      {
        this.Log().Debug( $"[{Role}] [Instance] = [{vlcPlayer.InstanceId}] [TryUpdatePlayRate] [currentRate] = {currentRate}, [requestedRate] = {requestedRate}" );
        vlcPlayer.Rate = requestedRate;
      }
    }

    /// <summary>
    /// Static, so it depends only on its arguments. On early exit it returns partial info: a null
    /// or disposing player, or a null state, gives only role and timeline. With no active interval
    /// or a gap, Drift, TargetOffsetIntoVideo and PlayRate stay unset. Each FirstAsync takes the
    /// first value the player stream yields on subscription.
    /// </summary>
    private static async Task<PlaybackRuntimeInfo> GatherPlaybackRuntimeInfo( CameraPlaybackRole    role,
                                                                              IObservableVideoPlayer vlcPlayer,
                                                                              PlaybackState          playbackState,
                                                                              TimelineStream         streamTimeline,
                                                                              ObservableVideoPlayerMediaState vlcState )
    {
      ILog               log        = typeof( ViewPortViewModel ).Log();
      var                runtimeInfo = new PlaybackRuntimeInfo { Role = role, StreamTimeline = streamTimeline };
      
      if ( vlcPlayer == null || playbackState == null )
        return runtimeInfo;
      
      if ( vlcPlayer.IsDisposing )
        return runtimeInfo;

      runtimeInfo.AudioChannel = vlcPlayer.AudioOutputChannel;
      runtimeInfo.Volume       = vlcPlayer.Volume;
      runtimeInfo.State        = vlcState;

      runtimeInfo.Length = await vlcPlayer.LengthChangedStream.FirstAsync();

      var vlcAdjustedTime = await CalculateVlcAdjustedTime( vlcPlayer );
      runtimeInfo.VlcOffset = vlcAdjustedTime;

      log.Trace( $"[GatherPlaybackRuntimeInfo] [PlaybackState.Time] = {playbackState.Time.TotalMilliseconds}" );

      // The timeline position is the state's range start plus elapsed Time. For example, 10:00:00
      // plus 00:00:05 gives 10:00:05.
      var currentlyExecutedSequenceTime = playbackState.DateTimeRange.Start.Add( playbackState.Time );
      runtimeInfo.CurrentTimeInTimeline = currentlyExecutedSequenceTime;

      var intervalInformation = streamTimeline.GetActiveInterval( currentlyExecutedSequenceTime );

      if ( intervalInformation.IsEmpty )
        return runtimeInfo;

      if ( intervalInformation.Value.IsGap )
        return runtimeInfo;

      // Worked example: an interval starting at 10:00:00 with VideoOffset 30 s and a current time
      // of 10:00:05 gives a target of 35 s. With an adjusted player time of 34.6 s, drift is +400
      // ms and the player is behind.
      var timeSinceIntervalStarted  = runtimeInfo.CurrentTimeInTimeline - intervalInformation.Value.Range.Start;
      var whereVideoShouldBeBasedOnSyncMap = intervalInformation.Value.VideoOffset + timeSinceIntervalStarted;
      var drift                     = whereVideoShouldBeBasedOnSyncMap - vlcAdjustedTime;
      log.Trace( $"[GatherPlaybackRuntimeInfo][drift] adjustedVlcTime = {vlcAdjustedTime.TotalMilliseconds}  timeSinceIntervalStarted = {timeSinceIntervalStarted.TotalMilliseconds}  drift = {drift.TotalMilliseconds}" );
      runtimeInfo.Drift = drift;

      runtimeInfo.TargetOffsetIntoVideo = whereVideoShouldBeBasedOnSyncMap;

      runtimeInfo.PlayRate = vlcPlayer.Rate;

      return runtimeInfo;
    }

    /// <summary>
    /// VLC can sometimes get the data off by quite a bit.
    /// Compare what VLC says the time is with what the time was when VLC reported the time.
    /// </summary>
    private static async Task<TimeSpan> CalculateVlcAdjustedTime( IObservableVideoPlayer vlcPlayer )
    {
      // Now is taken before the await, and the difference to the report's timestamp estimates how
      // far the player has moved since reporting. For example, 12.000 s stamped 250 ms earlier
      // yields 12.25 s. A reported zero stays zero, so an unstarted player does not appear to
      // advance.
      DateTimeOffset now       = DateTimeOffset.Now;
      var            timestamp = await vlcPlayer.TimeChangedStream.FirstAsync();

      TimeSpan timestampDelta = now - timestamp.Timestamp;
      return timestamp.Value == TimeSpan.Zero ? TimeSpan.Zero
               : timestamp.Value + timestampDelta;
    }

    /// <summary>
    /// Seeks only while Playing inside a non-gap interval, and the default of true treats a missing
    /// interval as a gap. At normal speed the threshold is CriticalSyncTolerance; at other speeds
    /// it is a fixed 2500 ms, so small drift is left to the rate nudges. Example: drift -3000 ms at
    /// a non-normal speed gives 3000 &gt; 2500, so the player seeks to TargetOffsetIntoVideo.
    /// </summary>
    private async Task TrySetPlaybackTime( IObservableVideoPlayer vlcPlayer, PlaybackState playbackState, PlaybackRuntimeInfo runtimeInfo )
    {
      var currentMediaPlayerState   = await vlcPlayer.StateChangedStream.FirstAsync();
      var activeInterval            = runtimeInfo.StreamTimeline.GetActiveInterval( runtimeInfo.CurrentTimeInTimeline );
      var activeIntervalIsGap       = activeInterval.ValueOrDefault( x => x.IsGap, true );
      var shouldUpdateMediaPlayTime = currentMediaPlayerState == ObservableVideoPlayerMediaState.Playing && !activeIntervalIsGap;

      if ( !shouldUpdateMediaPlayTime )
        return;

      var absoluteDriftInMilliseconds = Math.Abs( runtimeInfo.Drift.TotalMilliseconds );
      var overCriticalSyncTolerance   = absoluteDriftInMilliseconds > CriticalSyncTolerance && playbackState.Speed.IsNormalSpeed;
      var changingTimeAtNewSpeed      = absoluteDriftInMilliseconds > 2500 && !playbackState.Speed.IsNormalSpeed;
      var restorePosition             = overCriticalSyncTolerance || changingTimeAtNewSpeed;

      if ( restorePosition )
      {
        this.Log()
            .Debug( $"[{Role}] [TrySetPlaybackTime] [Drift] = {runtimeInfo.Drift.TotalMilliseconds}, over critical sync tolerance: {CriticalSyncTolerance}ms. Setting Position to [Target Offset] = {runtimeInfo.TargetOffsetIntoVideo}." );
        vlcPlayer.SetTime( runtimeInfo.TargetOffsetIntoVideo );
      }
    }

    /// <summary>
    /// Divides the input by 100 and rounds to a whole number, with midpoints going away from zero.
    /// For example, 4550 gives 45.5 and then 46, while 4549 gives 45. With no player assigned the
    /// call does nothing.
    /// </summary>
    public void ChangePosition( double position )
    {
      double roundedPosition = Math.Round( position / 100d, 0, MidpointRounding.AwayFromZero );
      VideoPlayer?.SetPosition( roundedPosition );
    }

    public SubtitlesOverlayViewModel Subtitles { get; }

    public ReactiveCommand<Bitmap> CaptureViewportImage { get; }

    /// <summary>
    /// Threshold in milliseconds for the 0.2 rate nudge in TryUpdatePlayRate.
    /// </summary>
    public long SyncTolerance { get; }

    /// <summary>
    /// Threshold in milliseconds for seeking at normal speed in TrySetPlaybackTime.
    /// </summary>
    public long CriticalSyncTolerance { get; }

    public bool ShouldEnabledVlcLogging { get; }

    public PathString VlcLoggingPath { get; }

    /// <summary>
    /// A new role re-runs the combined pipeline and is copied to the subtitles overlay.
    /// </summary>
    [Reactive]
    public CameraPlaybackRole Role
    {
      get { return _role; }
      set { this.RaiseAndSetIfChanged( ref _role, value ); }
    }

    /// <summary>
    /// Replacing the player switches the end-reached, media-state and snapshot streams to the new
    /// instance.
    /// </summary>
    [Reactive]
    public IObservableVideoPlayer VideoPlayer
    {
      get { return _videoPlayer; }
      set { this.RaiseAndSetIfChanged( ref _videoPlayer, value ); }
    }

    /// <summary>
    /// Assigning a new stream replaces the seeded empty state for all consumers through
    /// WhenAnyObservable.
    /// </summary>
    [Reactive]
    public IObservable<PlaybackState> PlaybackStateStream
    {
      get { return _playbackStateStream; }
      set { this.RaiseAndSetIfChanged( ref _playbackStateStream, value ); }
    }

    /// <summary>
    /// Must be set by the view before CaptureViewportImage executes, since the command calls it
    /// directly.
    /// </summary>
    public Func<IObservable<Bitmap>> CreateViewportImage { get; set; }

    public IObservable<bool> IsVideoLoading { get; }

    /// <summary>
    /// The null-conditional read returns null until a helper exists.
    /// </summary>
    [ObservableAsProperty]
    public string NextIntervalInTime => _nextIntervalInTime?.Value;

    /// <summary>
    /// Reads false until a helper exists.
    /// </summary>
    [ObservableAsProperty]
    public bool ShouldShowNextIntervalMessage => _shouldShowNextIntervalMessage?.Value ?? false;

    /// <summary>
    /// Reads null until a helper exists, before the seeded empty info applies.
    /// </summary>
    [ObservableAsProperty]
    public PlaybackRuntimeInfo PlaybackRuntimeInfo => _playbackRuntimeInfo?.Value;

    /// <summary>
    /// The finally block clears the flag even when LoadMediaAsync throws, so IsVideoLoading cannot
    /// stay true. The exception still propagates to the update subscription, which logs it.
    /// </summary>
    private async Task LoadMedia( IObservableVideoPlayer vlcPlayer, Uri requestedMediaUri, Option<Uri> requestedSubtitleUri )
    {
      try
      {
        _isVideoLoading.OnNext( true );
        await vlcPlayer.LoadMediaAsync( requestedMediaUri, requestedSubtitleUri );
        this.Log().Debug( $"[{Role}] [LoadMedia] Successfully loaded media" );
      }
      finally
      {
        _isVideoLoading.OnNext( false );
      }
    }
  }
}
