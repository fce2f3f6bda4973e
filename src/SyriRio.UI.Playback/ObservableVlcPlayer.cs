/*
 * Wraps a VLC-based WPF player and exposes its playback as Rx observables. It keeps its own
 * playback state in a BehaviorSubject next to the state VLC reports. The constructor turns VLC
 * events (state, time, length, position, end reached) into shared or replayed streams, and maps
 * VLC state changes back into the player's own state, except that Playing and Paused are ignored
 * while loading. Each command (load, play, pause, stop) returns an observable that, on
 * subscription, reads the current states, pushes transitional states such as Stopping or Loading,
 * calls the base player and then signals. Long-lived subscriptions sit in one CompositeDisposable,
 * which Dispose releases before disposing the base player.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Meta.Vlc;
using Meta.Vlc.Interop.Media;
using Meta.Vlc.Interop.MediaPlayer;
using ReactiveUI;
using SuccincT.Options;
using SyriRio.Elx;
using SyriRio.UI.Playback.Extensions;
using SyriRio.UI.Reactive;
using MediaState = Meta.Vlc.Interop.Media.MediaState;

namespace SyriRio.UI.Playback
{
    public class ObservableVlcPlayer : Meta.Vlc.Wpf.VlcPlayer, IObservableVideoPlayer, IDisposable
    {
        /// <summary>
        /// SelectSubtitle compares SetSubtitle's return value with this to tell whether the track
        /// change was accepted.
        /// </summary>
        const int _subtitleSuccess = 0;
        /// <summary>
        /// Track id meaning subtitles off; it is passed to SetSubtitle to hide them and filtered
        /// out when choosing a track to show.
        /// </summary>
        const int _subtitleDisabled = -1;                
        /// <summary>
        /// Counter shared by all instances; each constructor takes the next value, so the first
        /// player gets 1. The id appears only in log messages.
        /// </summary>
        static int _lastInstanceId;
        /// <summary>
        /// The player's own state. As a BehaviorSubject it hands its current value to each new
        /// subscriber, so FirstAsync in the commands returns at once.
        /// </summary>
        readonly ISubject<ObservableVideoPlayerMediaState> _stateChanged;        
        /// <summary>
        /// Carries positions set through SetPosition, so a seek appears on PositionChangedStream
        /// without waiting for VLC to report it.
        /// </summary>
        readonly ISubject<float> _positionChanged;
        readonly CompositeDisposable _subscriptions;
        /// <summary>
        /// Raw VLC state, replayed so that PlayAsync, PauseAsync and LoadMediaAsync read the latest
        /// value rather than waiting for the next change.
        /// </summary>
        readonly IObservable<MediaState> _vlcStateChangedStream;

        public IObservable<bool> CanSnapshot { get; }
        public IObservable<Unit> EndReachedStream { get; }
        public IObservable<TimeSpan> LengthChangedStream { get; }
        public IObservable<Timestamped<TimeSpan>> TimeChangedStream { get; }
        public IObservable<double> PositionChangedStream { get; }
        public IObservable<ObservableVideoPlayerMediaState> StateChangedStream { get; }
        public int InstanceId { get; }
        public bool IsDisposing { get; private set; }
        /// <summary>
        /// Set only by LoadSubtitleFile, and only when VLC accepts the file.
        /// </summary>
        public Uri SubtitlePath { get; set; }
        /// <summary>
        /// Starts at None; LoadMediaAsync publishes Some(uri), StopAsync publishes None, and
        /// PlayAsync restores the value after restarting ended media.
        /// </summary>
        public ISubject<Option<Uri>> MediaChanged { get; }

        public ObservableVlcPlayer() : this(null) { }
        public ObservableVlcPlayer(Dispatcher customDisplayThreadDispatcher) : base(customDisplayThreadDispatcher)
        {
            InstanceId = _lastInstanceId + 1;
            _lastInstanceId = InstanceId;
            IsDisposing = false;
            _subscriptions = new CompositeDisposable();
            _positionChanged = new Subject<float>();
            _stateChanged = new BehaviorSubject<ObservableVideoPlayerMediaState>(ObservableVideoPlayerMediaState.None);
            StateChangedStream = _stateChanged.AsObservable();
            MediaChanged = new BehaviorSubject<Option<Uri>>(Option<Uri>.None());            
            // Publish and RefCount share one handler on EndReached among all subscribers and
            // attach it only while at least one subscriber exists.
            EndReachedStream = Observable.FromEventPattern<ObjectEventArgs<MediaState>>(h => VlcMediaPlayer.EndReached += h, h => VlcMediaPlayer.EndReached -= h)
                .Select(_ => Unit.Default)
                .Publish()
                .RefCount();

            TimeChangedStream = CreateTimeChangedStream(_stateChanged);
            // The empty subscription keeps the RefCount connected for the player's lifetime, so
            // the replayed time stays current for later subscribers; it is released in Dispose.
            TimeChangedStream.Subscribe().DisposeWith(_subscriptions);

            // Each LengthChanged reads Length from the player. Replay(1) comes after StartWith, so
            // a new subscriber sees the latest length, or Zero before any event.
            // DistinctUntilChanged comes after RefCount and filters repeats for each subscriber
            // separately.
            LengthChangedStream = Observable.FromEventPattern(h => LengthChanged += h, h => LengthChanged -= h) 
                .Select(x => Length)
                .Do(x => this.Log().Debug("[LengthChangedStream] [Length] = " + x.FormatPreciselyForDisplay()))
                .StartWith(TimeSpan.Zero)
                .Replay(1)
                .RefCount()
                .DistinctUntilChanged();

            // Same keep-alive subscription as for the time stream, so the replayed length is not
            // lost between subscribers.
            LengthChangedStream.Subscribe().DisposeWith(_subscriptions);

            // Reads Position from the event sender and reports 0 once disposing has begun. Values
            // from SetPosition are merged in, converted to double and delivered on the main thread
            // scheduler.
            PositionChangedStream = Observable.FromEventPattern(h => PositionChanged += h, h => PositionChanged -= h)
                .Select(x => x.Sender)
                .OfType<Meta.Vlc.Wpf.VlcPlayer>()
                .Select(x => IsDisposing ? 0 : x.Position)
                .Merge(_positionChanged)
                .Select(position => (double)position)
                .SubscribeOn(RxApp.TaskpoolScheduler)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Publish()
                .RefCount();

            // StartWith gives the replay buffer a first value, so a read of the current VLC state
            // made before VLC raises any event gets NothingSpecial instead of waiting.
            _vlcStateChangedStream = Observable.FromEventPattern<ObjectEventArgs<MediaState>>(h => StateChanged += h, h => StateChanged -= h)
                .Select(x => x.EventArgs.Value)
                .StartWith(MediaState.NothingSpecial)
                .Do(x => this.Log().Debug($"[Instance] = [{InstanceId}] [VlcStateChanged] = {x}"))                
                .Replay(1)
                .RefCount();

            // Pairs each VLC state with the player's own state so that the mapping below can check
            // both.
            var allStates = _vlcStateChangedStream.CombineLatestFromLeft(StateChangedStream, (vlc, ours) => new { vlcState = vlc, ourState = ours });

            // Maps Ended to Paused, Stopped to Stopped and NothingSpecial to None. Paused and
            // Playing are mapped only when the player is not Loading, so the Play call inside
            // LoadMediaAsync cannot overwrite Loading before Loaded is sent. Other VLC states
            // produce nothing, and DistinctUntilChanged keeps a repeated result from being pushed
            // again.
            allStates.Where(x => x.vlcState == MediaState.Ended).Select(x => ObservableVideoPlayerMediaState.Paused)
            .Merge(allStates.Where(x => x.vlcState == MediaState.Paused && x.ourState != ObservableVideoPlayerMediaState.Loading)
                           .Select(x => ObservableVideoPlayerMediaState.Paused))
            .Merge(allStates.Where(x => x.vlcState == MediaState.Playing && x.ourState != ObservableVideoPlayerMediaState.Loading)
                            .Select(x => ObservableVideoPlayerMediaState.Playing))
            .Merge(allStates.Where(x => x.vlcState == MediaState.Stopped).Select(x => ObservableVideoPlayerMediaState.Stopped))
            .Merge(allStates.Where(x => x.vlcState == MediaState.NothingSpecial).Select(x => ObservableVideoPlayerMediaState.None))
            .DistinctUntilChanged()
            .Do(x => this.Log().Trace(
                                string.Format("[Instance] = [{0}] VLC changed its state so we've updated ours to {1}", InstanceId, x)))
            .Subscribe(x => _stateChanged.OnNext(x))
            .DisposeWith(_subscriptions);

            // True while VLC reports Playing or Paused. The stream is not shared, so each
            // subscriber reads the replayed VLC state separately.
            CanSnapshot = _vlcStateChangedStream.Select(state => state.IsOneOf(MediaState.Playing, MediaState.Paused));
            
            StateChangedStream.Subscribe(x => this.Log().Debug($"[Instance] = [{InstanceId}] [StateChangedStream] = {x}"))
                              .DisposeWith(_subscriptions);

            // The base player takes no action at end of media; Ended is mapped to Paused above,
            // and PlayAsync restarts ended media by stopping it first.
            this.EndBehavior = Meta.Vlc.Wpf.EndBehavior.Nothing;
        }        

        /// <summary>
        /// Each subscription emits Zero, then the player's time on each TimeChanged while the state
        /// is not Stopping, Loading or Pausing and the player is not disposing. If no value arrives
        /// within one second, Timeout raises an error and Retry resubscribes, which starts again
        /// with Zero. DistinctUntilChanged runs after Retry, so that Zero passes on only if the
        /// last value was not already zero.
        /// </summary>
        IObservable<Timestamped<TimeSpan>> CreateTimeChangedStream(IObservable<ObservableVideoPlayerMediaState> stateChanged)
        {            
            return Observable.Create<TimeSpan>(obs =>
            {                
                obs.OnNext(TimeSpan.Zero);

                return Observable.FromEventPattern(h => TimeChanged += h, h => TimeChanged -= h)
                                 .CombineLatest(stateChanged, (args, state) => new { args, state })
                                 .Subscribe(x =>
                                 {
                                     // Time reported during Stopping, Loading or Pausing is
                                     // dropped, so values from those transitions are not
                                     // published.
                                     if (x.state.IsNoneOf(ObservableVideoPlayerMediaState.Stopping, ObservableVideoPlayerMediaState.Loading, ObservableVideoPlayerMediaState.Pausing) && !IsDisposing)
                                     {
                                         var player = x.args.Sender as Meta.Vlc.Wpf.VlcPlayer;
                                         // A sender that is not a VlcPlayer yields Zero.
                                         obs.OnNext(player?.Time ?? TimeSpan.Zero);
                                     }
                                 });
            })
            .Timeout(TimeSpan.FromSeconds(1))
            .Retry()
            .DistinctUntilChanged()
            .Timestamp()
            .Replay(1)
            .RefCount()
            .Do(x => this.Log().Trace($"[TimeChangedStream] [CurrentTime] = {x.Value}  [LastUpdated] = {x.Timestamp}"));
        }

        /// <summary>
        /// IsDisposing is set first so the position stream reports 0 and the time stream stops
        /// reading the player. The Rx subscriptions are released before the base player is
        /// disposed.
        /// </summary>
        public void Dispose()
        {
            IsDisposing = true;
            this.Log().Debug($"[Instance] = [{InstanceId}] Disposing...");
            _subscriptions.Dispose();
            Dispose(true);
        }

        /// <summary>
        /// Only assigns the base Time; TimeChangedStream changes when VLC next raises TimeChanged,
        /// not directly from this call.
        /// </summary>
        public void SetTime(TimeSpan time)
        {
            this.Log().Debug($"[Instance] = [{InstanceId}] [SetTime], setting time to {time}.");
            base.Time = time;
        }

        /// <summary>
        /// If the player is not in None, it stops through Stopping and Stopped, then pushes
        /// Loading, loads and plays the media, and waits for VLC to report Playing before pushing
        /// Loaded and completing. It times out after 120 seconds for UNC paths and 4000 ms
        /// otherwise, for example a local file path. On timeout it logs a warning, and Retry runs
        /// the whole sequence again from the current state.
        /// </summary>
        public IObservable<Unit> LoadMediaAsync(Uri videoUri, Option<Uri> subtitleUri)
        {
            return Observable.Create<Unit>(async obs =>
            {
                var timer = new Stopwatch();
                timer.Start();                
                
                var state = await _stateChanged.FirstAsync();
                
                if (state != ObservableVideoPlayerMediaState.None)
                {
                    _stateChanged.OnNext(ObservableVideoPlayerMediaState.Stopping);
                    this.Log().Trace($"[Instance] = [{InstanceId}] [LoadMediaAsync], Calling Stop...");
                    Stop();
                    this.Log().Trace($"[Instance] = [{InstanceId}] [LoadMediaAsync], Stopped any playing media.");                   
                    _stateChanged.OnNext(ObservableVideoPlayerMediaState.Stopped);                   
                }
                
                _stateChanged.OnNext(ObservableVideoPlayerMediaState.Loading);                
                // This subscription is made before LoadMedia and Play so that the Playing report
                // they cause is not missed.
                var subscription = _vlcStateChangedStream.Where(x => x.IsOneOf(MediaState.Playing))
                                                         .Take(1)
                                                         .Subscribe(x =>
                    {
                        this.Log().Trace($"[Instance] = [{InstanceId}] [LoadMediaAsync], Media has started playing. Pausing");                        
                        _stateChanged.OnNext(ObservableVideoPlayerMediaState.Loaded);
                        this.Log().Trace($"[Instance] = [{InstanceId}] [LoadMediaAsync], Media is now paused and we have sent the Loaded state.");
                        obs.OnNext(Unit.Default);
                        obs.OnCompleted();
                    });
                // Play is called once here only to get VLC playing; because the state is Loading,
                // the mapping keeps the player's state at Loading until Loaded is sent.
                LoadMedia(videoUri.ToString());

                Play();

                // An error while loading subtitles fails this observable, and the Retry below then
                // starts the load again.
                await LoadSubtitleAsync(videoUri, subtitleUri);              
                this.Log().Debug($"[Instance] = [{InstanceId}] [LoadMediaAsync], LoadMedia() called");                
                MediaChanged.OnNext(Option<Uri>.Some(videoUri));
                timer.Stop();
                this.Log().Info($"[LoadMediaAsyncInMs] = {timer.ElapsedMilliseconds}");
                
                // Returned as the disposal action, so unsubscribing or a timeout also drops the
                // wait for Playing.
                return subscription;
            })            
            .Timeout(videoUri.IsUnc ? TimeSpan.FromSeconds(120) : TimeSpan.FromMilliseconds(4000))
            .Do(_ => { }, ex => this.Log().Warn($"[Instance] = [{InstanceId}] [LoadMediaAsync], Failed to load the media, so retrying..."))
            .Retry();
        }        

        /// <summary>
        /// If VLC already reports Playing, the method does not call Play. It only promotes Loaded
        /// to Playing, which is how a finished load becomes Playing, because the mapping hid VLC's
        /// Playing during Loading. Otherwise it calls Play, after first restarting ended media, and
        /// pushes Playing itself.
        /// </summary>
        public IObservable<Unit> PlayAsync()
        {
            return Observable.Create<Unit>(async obs =>
            {            
                var vlcActiveMediaState = await _vlcStateChangedStream.FirstOrDefaultAsync();                
                
                this.Log().Trace($"[Instance] = [{InstanceId}] [PlayAsync], [vlcActiveMediaState] = {vlcActiveMediaState}");         

                if (vlcActiveMediaState == MediaState.Playing)
                {                
                    var playerState = await _stateChanged.FirstOrDefaultAsync();
                    if (playerState == ObservableVideoPlayerMediaState.Loaded)
                    {
                        _stateChanged.OnNext(ObservableVideoPlayerMediaState.Playing);
                    }

                    this.Log().Trace($"[Instance] = [{InstanceId}] [PlayAsync], media currently playing, returning.");
                    obs.OnNext(Unit.Default);
                    obs.OnCompleted();
                    return Disposable.Empty;
                }

                try
                {                               
                    // Calling Play on ended media would not restart it, so it is stopped first and
                    // Play starts from the beginning. StopAsync clears the media, which Play then
                    // restarts, so it is published again.
                    if (vlcActiveMediaState == MediaState.Ended)
                    {
                        this.Log().Debug($"[Instance] = [{InstanceId}] [PlayAsync], media ended, stopping before calling play.");
                        // Read before StopAsync, which replaces it with None.
                        var media = await MediaChanged.FirstAsync();
                        _stateChanged.OnNext(ObservableVideoPlayerMediaState.Stopping);
                        await StopAsync();
                        _stateChanged.OnNext(ObservableVideoPlayerMediaState.Stopped);  
                        MediaChanged.OnNext(media);
                    }

                    this.Log().Debug($"[Instance] = [{InstanceId}] [PlayAsync], calling play.");                    
                    Play();
                    // Playing is pushed as soon as Play returns, without waiting for VLC to
                    // confirm.
                    _stateChanged.OnNext(ObservableVideoPlayerMediaState.Playing);                    
                                      
                    this.Log().Trace($"[Instance] = [{InstanceId}] [PlayAsync], play called.");
                    obs.OnNext(Unit.Default);
                    obs.OnCompleted();
                }
                catch (Exception ex)
                {
                    this.Log().Error(ex, $"[Instance] = [{InstanceId}] [PlayAsync], error playing media");
                    obs.OnError(ex);
                    obs.OnCompleted();
                }
                
                return Disposable.Empty;
            });                    
        }             

        /// <summary>
        /// Does nothing unless VLC reports Playing. Otherwise it pushes Pausing, which holds back
        /// time updates, and toggles playback; VLC's later Paused report then maps the player's
        /// state to Paused.
        /// </summary>
        public IObservable<Unit> PauseAsync()
        {
            return Observable.Create<Unit>(async obs =>
            {
                var vlcActiveMediaState = await _vlcStateChangedStream.FirstOrDefaultAsync();

                this.Log().Trace($"[Instance] = [{InstanceId}] [PauseAsync], [vlcActiveMediaState] = {vlcActiveMediaState}");

                if (vlcActiveMediaState != MediaState.Playing)
                {
                    this.Log().Trace($"[Instance] = [{InstanceId}] [PauseAsync], media not playing, returning.");
                    obs.OnNext(Unit.Default);
                    obs.OnCompleted();
                    return Disposable.Empty;
                }

                try
                {                    
                    _stateChanged.OnNext(ObservableVideoPlayerMediaState.Pausing);                                        
                    this.Log().Debug($"[Instance] = [{InstanceId}] [PauseAsync], calling pause or resume.");                      
                    PauseOrResume();                               
                    this.Log().Trace($"[Instance] = [{InstanceId}] [PauseAsync], pause or resume called.");
                    obs.OnNext(Unit.Default);
                    obs.OnCompleted();
                }
                catch (Exception ex)
                {
                    this.Log().Error(ex, $"[Instance] = [{InstanceId}] [PlayAsync], error pausing media");
                    obs.OnError(ex);
                    obs.OnCompleted();
                }                

                return Disposable.Empty;
            });
        }     

        /// <summary>
        /// Runs synchronously on subscription: it pushes Stopping, clears MediaChanged to None
        /// before calling Stop, then pushes Stopped.
        /// </summary>
        public IObservable<Unit> StopAsync()
        {
            return Observable.Create<Unit>(obs =>
            {
                try
                {
                    _stateChanged.OnNext(ObservableVideoPlayerMediaState.Stopping);
                    MediaChanged.OnNext(Option<Uri>.None());
                    Stop();                   
                    _stateChanged.OnNext(ObservableVideoPlayerMediaState.Stopped);       
                    this.Log().Trace($"[Instance] = [{InstanceId}] [StopAsync], Stopped");
                    obs.OnNext(Unit.Default);
                    obs.OnCompleted();
                }
                catch(Exception ex)
                {
                    this.Log().Error(ex, $"[Instance] = [{InstanceId}] [StopAsync], Error stopping media");
                    obs.OnError(ex);
                    obs.OnCompleted();
                }
                return Disposable.Empty;
            });                                        
        }

        /// <summary>
        /// Hidden turns subtitles off only if a track is active; Shown picks a track only if
        /// subtitles are off. Any other call leaves the track unchanged.
        /// </summary>
        public void SetSubtitleState(StreamSubtitles subtitleState)
        {
            if (subtitleState == StreamSubtitles.Hidden && VlcMediaPlayer.Subtitle != _subtitleDisabled)
            {
                VlcMediaPlayer.SetSubtitle(_subtitleDisabled);
                return;
            }
            if (subtitleState == StreamSubtitles.Shown && VlcMediaPlayer.Subtitle == _subtitleDisabled)
            {
                SelectSubtitle();
            }            
        }

        /// <summary>
        /// The frame is taken from VideoSource when the observable is subscribed, not when this
        /// method is called.
        /// </summary>
        public IObservable<BitmapFrame> SnapshotAsync()
        {
            return Observable.Create<BitmapFrame>(x =>
               {
                   x.OnNext(BitmapFrame.Create(VideoSource));
                   x.OnCompleted();
                   return Disposable.Empty;
               });
        }

        /// <summary>
        /// Sets the player position and pushes the same value to the position stream, so 0.5
        /// becomes Position 0.5f and an immediate 0.5 on PositionChangedStream.
        /// </summary>
        public void SetPosition(double position)
        {
            Position = (float)position;
            _positionChanged.OnNext((float)position);
        }

        /// <summary>
        /// True only for the three matching pairs (left, right, stereo); every other combination
        /// gives false.
        /// </summary>
        public bool AlreadyOnAudioChannel(MediaAudioChannel audioChannel) => audioChannel == MediaAudioChannel.Left && AudioOutputChannel == AudioOutputChannel.Left ||
                                                                             audioChannel == MediaAudioChannel.Right && AudioOutputChannel == AudioOutputChannel.Right ||
                                                                             audioChannel == MediaAudioChannel.Stereo && AudioOutputChannel == AudioOutputChannel.Stereo;
            
        
        /// <summary>
        /// Audio channel values other than Left, Right and Stereo leave the output channel
        /// unchanged.
        /// </summary>
        public void SetAudioChannel(MediaAudioChannel audioChannel)
        {            
            if (audioChannel == MediaAudioChannel.Left)
            {
                AudioOutputChannel = AudioOutputChannel.Left;
            }

            if (audioChannel == MediaAudioChannel.Right)
            {
                AudioOutputChannel = AudioOutputChannel.Right;
            }                                    

            if (audioChannel == MediaAudioChannel.Stereo)
            {
                AudioOutputChannel = AudioOutputChannel.Stereo;
            }
        }

        #region Explicit Interfaces

        /// <summary>
        /// These explicit members forward to the base player's properties of the same names.
        /// </summary>
        AudioOutputChannel IObservableVideoPlayer.AudioOutputChannel { get => AudioOutputChannel; set => AudioOutputChannel = value; }
        int IObservableVideoPlayer.Volume { get => Volume; set => Volume = value; }
        float IObservableVideoPlayer.Rate { get => Rate; set => Rate = value; }
        #endregion

        /// <summary>
        /// With no subtitle it completes with a single Unit at once; otherwise an exception from
        /// loading the file is logged and passed on as an error.
        /// </summary>
        IObservable<Unit> LoadSubtitleAsync(Uri videoUri, Option<Uri> subtitleUri)
        {
            return Observable.Create<Unit>(obs =>
            {
                try
                {
                    if (subtitleUri.HasValue)
                    {
                        CheckVideoFormat(videoUri, subtitleUri);
                        LoadSubtitleFile(subtitleUri);
                    }
                    
                    obs.OnNext(Unit.Default);
                    obs.OnCompleted();                
                }
                catch (Exception ex)
                {
                    this.Log().Error(ex, $"[Instance] = [{InstanceId}] [StopAsync], Error stopping media");
                    obs.OnError(ex);
                    obs.OnCompleted();
                }
                return Disposable.Empty;
            });            
        }

        /// <summary>
        /// For a video path with a wmv extension this loads the subtitle file; LoadSubtitleAsync
        /// then calls LoadSubtitleFile for every video, so wmv media goes through it twice.
        /// </summary>
        void CheckVideoFormat(Uri videoUri, Option<Uri> path)
        {
            var videoPathString = new PathString(videoUri.ToString());
            if (videoPathString.HasExtension("wmv"))
            {
                LoadSubtitleFile(path);
            }
        }

        /// <summary>
        /// Reads path.Value, so callers must pass a value that HasValue; the caller checks this. If
        /// VLC rejects the file, SubtitlePath keeps its previous value.
        /// </summary>
        void LoadSubtitleFile(Option<Uri> path)
        {
            if (VlcMediaPlayer.SetSubtitleFile(path.Value.LocalPath))
            {
                SubtitlePath = path.Value;
                return;
            }
            this.Log().Warn($"[SetSubtitlePathAsync] - Could not load subtitle file {path}");
        }

        /// <summary>
        /// Shows the last subtitle track that is not the disabled id. With ids -1, 2 and 5 it picks
        /// 5; with only -1 it passes -1, which keeps subtitles off. The track list is disposed
        /// after use.
        /// </summary>
        void SelectSubtitle()
        {
            using (var subtitleTracks = VlcMediaPlayer.SubtitleTrackDescriptions)
            {
                var ids = subtitleTracks.Where(x => x.Id != _subtitleDisabled)
                                        .Select(x => x.Id)
                                        .ToList();

                var subtitleToShow = ids.Any() ? ids.Last() : _subtitleDisabled;
                
                if (VlcMediaPlayer.SetSubtitle(subtitleToShow) == _subtitleSuccess)
                {
                    this.Log().Debug($"[Subtitle Track Id] = {subtitleToShow}");
                    return;
                }
                this.Log().Warn($"Could not set Subtitle Track to {subtitleToShow}, was out of range.");               
            }
        }
    }
}
