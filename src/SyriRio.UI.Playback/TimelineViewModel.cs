/*
 * Turns the current selection into one row view model per stream and expresses the playback timer
 * as a fraction of the selection's length, updating both properties as their source observables
 * emit.
 */
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SyriRio.Elx;
using SyriRio.UI.Reactive;

namespace SyriRio.UI.Playback
{
    public class TimelineViewModel : ReactiveObject
    {
        public TimelineViewModel(TimelineService timelineService, PlaybackTimerService timerService)
        {
            // Keeps one row per StreamId. Distinct keeps the first stream with a given id, and
            // later ones are dropped.
            timelineService.CurrentSelectionTimeline
                .Select(x =>
                    x.Streams
                        .Distinct(s => s.StreamId)
                        .Select(stream => new TimelineStreamViewModel(stream))
                        .ToReactiveList())
                .ApplyUiSchedulers()
                .ToPropertyEx(this, x => x.Streams);

            // Zero-length ranges are filtered out so the ratio below never divides by zero; when
            // one arrives, the last positive duration stays in use.
            var selectionDuration =
                timelineService.CurrentSelectionDateTimeRange
                    .Select(x => x.Duration)
                    .Where(x => x.Ticks > 0);

            // Nothing emits until both sources have produced a value. For example, a 30-second
            // tick in a 2-minute selection gives 0.25, and ticks past the end give values above 1.
            timerService.TimerTick
                .CombineLatest(selectionDuration, (current, duration) => ((double)current.Ticks / duration.Ticks))
                .ApplyUiSchedulers()
                .ToPropertyEx(this, x => x.TimerPosition);
        }
        
        [ObservableAsProperty]
        public ReactiveList<TimelineStreamViewModel> Streams { get; }

        [ObservableAsProperty]
        public double TimerPosition { get; }
    }
}
