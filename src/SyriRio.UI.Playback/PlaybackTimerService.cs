/*
 * Keeps a playback clock over the selected timeline range and publishes the current time as an
 * observable of TimeSpan values. Public methods push commands into subjects, and a single Rx
 * pipeline built in CreateTimerTick handles them. That pipeline subscribes to every subject, the
 * timeline selection and the timer ticks, and shares one current time, speed and end time among
 * them. Ticks advance the time by the speed until the end is passed, which pauses playback and
 * rewinds to zero.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using SyriRio.UI.Reactive;

namespace SyriRio.UI.Playback
{
    public class PlaybackTimerService
    {
        /// <summary>
        /// One timer drives all time advances, and Start and Pause turn it on and off.
        /// </summary>
        private readonly MultimediaTimer _intervalTimer;
        
        /// <summary>
        /// Fired by End, by SetTime past the end, and by a tick past a nonzero end. The handler in
        /// CreateTimerTick pauses and rewinds to zero, and Ended republishes the signal.
        /// </summary>
        private readonly ISubject<Unit> _endedSubject;
        private readonly ISubject<Unit> _startSubject;
        private readonly ISubject<Unit> _pauseSubject;
        
        private readonly ISubject<TimeSpan> _setTimeSubject;
        private readonly ISubject<double> _setPositionSubject;

        private readonly Subject<PlaybackSpeed> _playbackSpeedSubject;

        /// <summary>
        /// Each subscription attaches a handler to the timer's Tick event and detaches it on
        /// dispose.
        /// </summary>
        private readonly IObservable<Unit> _tickStream;

        public IObservable<TimeSpan> TimerTick { get; }
        public IObservable<Unit> Ended { get; }
        
        public PlaybackTimerService(TimelineService timelineService)
        {
            // Each tick adds this many milliseconds times the speed ratio, so the value serves as
            // the tick period in milliseconds.
            const int tickRate = 100;
            _intervalTimer = new MultimediaTimer(tickRate);

            _tickStream = Observable.FromEventPattern(
                    h => _intervalTimer.Tick += h,
                    h => _intervalTimer.Tick -= h
            ).ToUnit();

            _endedSubject = new Subject<Unit>();

            _startSubject = new Subject<Unit>();
            _pauseSubject = new Subject<Unit>();

            _setTimeSubject = new Subject<TimeSpan>();
            _setPositionSubject = new Subject<double>();

            _playbackSpeedSubject = new Subject<PlaybackSpeed>();

            // Replay(1) gives new subscribers the latest time. RefCount keeps one shared pipeline,
            // with one set of time state, while any subscriber remains.
            TimerTick = CreateTimerTick(timelineService, tickRate)
                .Replay(1)
                .RefCount();
            
            Ended = _endedSubject.AsObservable();

            // This subscription connects the pipeline at construction, so commands sent through
            // the subjects are handled even before outside code subscribes.
            TimerTick
                .ApplyBackgroundSchedulers()
                .Subscribe(x => this.Log().Trace($"[TimerTick] CurrentTime = {x.TotalMilliseconds}"));   
        }

        private IObservable<TimeSpan> CreateTimerTick(TimelineService timelineService, int tickRate)
        {
            // The time, speed and end time are locals of this subscription and every handler below
            // changes them. Disposing the composite detaches every handler.
            return Observable.Create<TimeSpan>(obs =>
            {
                var currentTime = TimeSpan.Zero;
                var currentRate = PlaybackSpeed.Default;

                var currentEndTime = TimeSpan.Zero;

                var disposable = new CompositeDisposable();

                timelineService.CurrentSelectionDateTimeRange
                    .Subscribe(range =>
                    {
                        currentEndTime = range.Duration;

                        // An empty range pauses and emits zero. Restart below runs for every
                        // range, so an empty range emits zero twice, and a non-empty range
                        // restarts at zero without pausing.
                        if (range.IsEmpty)
                        {
                            this.Log().Debug("[TimelineChanged][Reset] Timeline was null or empty");
                            Pause();

                            currentTime = TimeSpan.Zero;
                            obs.OnNext(currentTime);
                        }

                        this.Log().Debug($"[TimelineChanged][Restart] Range = {range}");
                        Restart();
                    })
                   .DisposeWith(disposable);

                _setTimeSubject
                    .Subscribe(time =>
                    {
                        // A time past the end is not clamped: it ends playback, which rewinds to
                        // zero.
                        if (time > currentEndTime)
                        {
                            this.Log()
                                .Debug(
                                    $"[SetTime] Attempted to set time to {time} which is greater than current end time {currentEndTime} so we are pausing the timer at {TimeSpan.Zero}.");
                            _endedSubject.OnNext(Unit.Default);
                            return;
                        }

                        this.Log().Debug($"[SetTime] Setting time to {time}");

                        currentTime = time;

                        obs.OnNext(currentTime);
                    })
                   .DisposeWith(disposable);

                _setPositionSubject
                    .CombineLatestFromLeft(timelineService.CurrentSelectionTimeline, (position, timeline) =>
                    {
                        this.Log().Debug($"[SetPosition] Setting position to {position}");
                        // The position is a fraction of the timeline's total duration, so 0.25 of
                        // 8000 ms gives 2000 ms. The result then passes through SetTime's end
                        // check.
                        return TimeSpan.FromMilliseconds(timeline.TotalRange.Duration.TotalMilliseconds * position);
                    })
                    .Subscribe(SetTime)
                    .DisposeWith(disposable);

                // A repeat of the current speed is dropped, so it is neither logged nor
                // reassigned.
                _playbackSpeedSubject
                    .DistinctUntilChanged()
                    .Do(speed => this.Log().Debug($"[PlaybackSpeed] Setting playback speed to {speed}"))
                    .Subscribe(speed => currentRate = speed)
                   .DisposeWith(disposable);

                _startSubject
                    .Where(_ => !_intervalTimer.Enabled)
                    .Do(_ => this.Log().Debug("[Start] Starting timer"))
                    .Subscribe(_ => _intervalTimer.Start())
                   .DisposeWith(disposable);

                _pauseSubject
                    .Where(_ => _intervalTimer.Enabled)
                    .Do(_ => this.Log().Debug("[Stop] Stopping timer"))
                    .Subscribe(_ => _intervalTimer.Stop())
                   .DisposeWith(disposable);
                
                _endedSubject
                    .Subscribe(_ =>
                    {
                        Pause();
                        currentTime = TimeSpan.Zero;

                        obs.OnNext(currentTime);
                    })
                    .DisposeWith(disposable);

                _tickStream
                    .Subscribe(_ =>
                    {
                        // With a speed ratio of 2, each 100 ms tick advances the time by 200 ms.
                        var rate = tickRate * currentRate.ToSpeedRatio();
                        currentTime = currentTime.Add(TimeSpan.FromMilliseconds(rate));

                        if (currentTime > currentEndTime)
                        {
                            // A zero end time means the selection has no duration, so overshooting
                            // holds the time at zero instead of ending playback.
                            if (currentEndTime != TimeSpan.Zero)
                            {
                                this.Log().Debug($"[Tick][EndReached] Attempted to set time to {currentTime} which is greater than current end time {currentEndTime} so we are pausing the timer at {TimeSpan.Zero}.");
                                _endedSubject.OnNext(Unit.Default);
                                return;
                            }

                            this.Log().Debug($"[Tick][Reset] Tick occurred after a reset. Ignoring this tick.");

                            currentTime = TimeSpan.Zero;
                        }

                        obs.OnNext(currentTime);
                    })
                    .DisposeWith(disposable);

                return disposable;
            });
        }
        
        public void Start() => _startSubject.OnNext(Unit.Default); 
        public void Pause() => _pauseSubject.OnNext(Unit.Default); 
        /// <summary>
        /// Restart only rewinds, and leaves the timer running or paused as it was.
        /// </summary>
        public void Restart() => SetTime(TimeSpan.Zero);
        
        public void End()
        {
            _endedSubject.OnNext(Unit.Default);
        }

        public void SetTime(TimeSpan timeSpan)
        {
            _setTimeSubject.OnNext(timeSpan);
        }

        public void SetPosition(double position)
        {
            _setPositionSubject.OnNext(position);
        }

        public void SetPlaybackSpeed(PlaybackSpeed speed)
        {
            _playbackSpeedSubject.OnNext(speed);
        }
    }
}
