/*
 * Turns a timeline stream into display data. The stream view model names itself by the stream id
 * and, at construction, projects each interval into an item view model, keeping a fixed list.
 */
using System.Collections.Generic;
using System.Linq;
using Humanizer;
using ReactiveUI;

namespace SyriRio.UI.Playback
{
    public class TimelineStreamViewModel : ReactiveObject, IHasDisplayName
    {
        public TimelineStreamViewModel(TimelineStream stream)
        {
            DisplayName = stream.StreamId.ToString();
            Intervals = 
                stream.Intervals
                    .Select(x => new TimelineStreamIntervalViewModel(x, stream.TotalRange))
                    .ToList();
        }

        public string DisplayName { get; }

        public IEnumerable<TimelineStreamIntervalViewModel> Intervals { get; }
    }
    public class TimelineStreamIntervalViewModel : ReactiveObject
    {
        public TimelineStreamIntervalViewModel(TimelineStreamInterval interval, Elx.DateTimeRange totalStreamRange)
        {
            IsGap = interval.IsGap;
            IsPlayable = interval.IsPlayable;
            // Weight is the duration in milliseconds, giving each interval a number proportional
            // to its length.
            Weight = interval.Range.Duration.TotalMilliseconds;
            // Precision 1 keeps only the largest unit, so 90 seconds into the stream reads as "1
            // minute".
            var start = (interval.Range.Start - totalStreamRange.Start).Humanize(precision: 1);
            var duration = interval.Range.Duration.Humanize(precision: 1);
            ToolTip = (IsPlayable) ? $"Starts {start} in and lasts {duration}" : $"Gap lasts {duration}";
        }

        public double Weight { get; }

        public bool IsPlayable { get; }

        public bool IsGap { get; }

        public string ToolTip { get; }
    }
}
