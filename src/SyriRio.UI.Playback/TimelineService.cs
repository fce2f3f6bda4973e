/*
 * Turns the recorded events, the user's stream selection and the playback mode into a stream of
 * timelines for playback. Each new set of events goes to the mediator as CreateMasterTimeline on
 * the task pool. Switch keeps only the newest resulting master timeline. That master timeline is
 * combined with the latest selection and mode to build a timeline for the selection alone, which
 * is shared and replays its newest value. NotifyOfSelection and NotifyOfPlaybackMode push new
 * inputs; before either is called, the inputs are an empty selection and Single mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using MediatR;
using ReactiveUI;
using SyriRio.Elx;
using SyriRio.UI.Reactive;

namespace SyriRio.UI.Playback
{
    public class TimelineService
    {
        private readonly ISubject<PlaybackMode> _modeStream;
        private readonly ISubject<SelectedStreams> _selectionStream;

        public TimelineService(IMediator mediator, IPlaybackRecordedEventService recordedEventService)
        {
            // Behavior subjects hold a current value, so CombineLatest below can fire as soon as
            // the first master timeline arrives, without waiting for either Notify call.
            _modeStream = new BehaviorSubject<PlaybackMode>(PlaybackMode.Single);
            _selectionStream = new BehaviorSubject<SelectedStreams>(SelectedStreams.Empty);


            // Switch drops the result of an older event set that is still being built, so a slow
            // mediator call cannot replace a newer master timeline.
            var master = recordedEventService.AllEvents.Select(events => CreateTimeline(events, mediator)).Switch();
            CurrentSelectionTimeline = CreateTimelineBySelectedStreams(_selectionStream, _modeStream, master);
            // DistinctUntilChanged holds back a new timeline whose outer range equals the last
            // one, so subscribers to the range see only real changes.
            CurrentSelectionDateTimeRange = CurrentSelectionTimeline.Select(timeline => timeline.TotalRange).DistinctUntilChanged();
        }


        public void NotifyOfPlaybackMode(PlaybackMode mode)
        {
            _modeStream.OnNext(mode);
        }

        public void NotifyOfSelection(SelectedStreams selection)
        {
            _selectionStream.OnNext(selection);
        }


        /// <summary>
        /// A null or empty event set gives the empty timeline at once, without calling the
        /// mediator. A null mediator result also becomes Empty, so downstream never receives null
        /// from here.
        /// </summary>
        private static IObservable<PlaybackTimeline> CreateTimeline(IEnumerable<RecordedEvent> recordedEvents, IMediator mediator)
        {
            if (recordedEvents == null || recordedEvents.Any() == false) {
                return Observable.Return(PlaybackTimeline.Empty);
            }

            return Observable.Start(() => mediator.Send(new CreateMasterTimeline(recordedEvents)) ?? PlaybackTimeline.Empty, RxApp.TaskpoolScheduler);
        }

        /// <summary>
        /// The returned observable is shared through Replay(1).RefCount(). The inner pipeline is
        /// subscribed when the first subscriber arrives and disposed when the last one leaves. A
        /// subscriber that joins late gets the newest timeline at once, and StartWith makes Empty
        /// the first value.
        /// </summary>
        private IObservable<PlaybackTimeline> CreateTimelineBySelectedStreams(IObservable<SelectedStreams> currentStreamSelection, IObservable<PlaybackMode> currentPlaybackMode, IObservable<PlaybackTimeline> currentTimeline)
        {
            var videoStreamTimeline = Observable.Create<PlaybackTimeline>(obs => {
                return currentStreamSelection.PairWithPrevious()
                    .Select(x => new { current = x.Item2, previous = x.Item1 })
                    .CombineLatest(currentPlaybackMode, currentTimeline, (pair, mode, timeline) => new {pair, mode, timeline} )
                    .ApplyBackgroundSchedulers()
                    .Subscribe(x => {

                    // A null previous selection, or a different video choice according to
                    // HasSameVideoSelection, first sends Empty, so the old video's timeline is
                    // dropped before the new one is built.
                    if (x.pair.previous == null || x.pair.previous.HasSameVideoSelection(x.pair.current) == false) {
                        this.Log().Debug("[CurrentSelectionTimeline] Clearing out old timeline (sending empty)...");
                        obs.OnNext(PlaybackTimeline.Empty);
                        this.Log().Trace("[CurrentSelectionTimeline] Old timeline cleared.");
                    }

                    // When there are no master streams, or no selected video streams below,
                    // nothing more is sent, so whatever timeline was last sent stays current.
                    if (x.timeline.Streams.IsEmpty()) {
                        this.Log().Trace("[CurrentSelectionTimeline] Empty timeline so returning.");
                        return;
                    }

                    var current = x.pair.current;
                    if (current.GetSelectedVideoStreams().IsEmpty()) {
                        this.Log().Trace("[CurrentSelectionTimeline] No matching stream timeline for selection so returning.");
                        return;
                    }

                    //Now that I have a timeline that houses all sorts of things, I need to create a new timeline
                    //..that is specific to MY selection that I've made. 

                    var videoIdList = current.GetSelectedVideoStreams().Select(stream => stream.StreamId);
                    // The playable range is worked out from the selected video streams alone.
                    // Every selected stream, video or not, is then boxed to it, which gives all
                    // streams one common time span.
                    var videoRange = x.timeline.CreateFilteredBy(videoIdList).GetPlayableRange();

                    var timelineStreams =
                        current.GetSelectedStreams().Select(selection => {
                            // The format is matched on the extension of the path of the stream's
                            // URI.
                            var extension = VideoFormat.MatchByExtension(selection.StreamUri.ValueOrDefault(uri => uri.AbsolutePath, String.Empty));

                            // Search for this particular selection
                            var stream = x.timeline.Streams.FirstOrDefault(s => s.StreamId == selection.StreamId);
                            if (stream == null) {
                                // A selection missing from the master timeline still yields an
                                // empty stream with its id, so the result keeps one entry for each
                                // selection.
                                return TimelineStream.Empty(selection.StreamId);
                            }

                            // Add sync gaps (as necessary)
                            if (extension.ShouldIncludeGapsInVideoOffset()) {
                                this.Log().Debug("[CurrentSelectionTimeline] Adding gaps to video offsets");
                                // This runs before BoxTo, so the boxing below works on the stream
                                // with gaps already added.
                                stream = stream.AddGapToVideoOffset();
                            }

                            // Make sure each video stream perfectly aligns to the greatest common range of video
                            // NOTE: no longer filtering for only video selections here
                            // This effectively makes all streams adhere to the same range as our video (time coherent)
                            stream = stream.BoxTo(videoRange);

                            // Add padding around gaps (so that we can interact with them on the timeline)
                            if (extension.ShouldAddPaddingAroundGaps()) {
                                // One second of padding goes on each gap; the log line reports it
                                // as 1000 ms.
                                var padding = TimeSpan.FromSeconds(1);
                                this.Log().Debug($"[{nameof(CurrentSelectionTimeline)}] Adding {padding.TotalMilliseconds} ms padding around gaps");
                                stream = stream.AddPaddingAroundGaps(padding);
                            }

                            return stream;
                        }).ToList();


                    this.Log().Debug("[CurrentSelectionTimeline] Built new timeline based on the selection.");

                    //Now depending on our mode, we will want to CollapseBounds
                    if (x.mode == PlaybackMode.Single) {
                        this.Log().Debug("[CurrentSelectionTimeline] Creating collapsed timeline because we are in Single mode");
                        // In Single mode the timeline is collapsed with a one-second argument;
                        // sync modes get the full timeline, left uncollapsed.
                        var updatedTimeline = PlaybackTimeline.From(timelineStreams).CreateCollapsed(TimeSpan.FromSeconds(1));
                        obs.OnNext(updatedTimeline);
                    }
                    else {
                        this.Log().Debug("[CurrentSelectionTimeline] Creating the full timeline because we are in a Sync mode");
                        var updatedTimeline = PlaybackTimeline.From(timelineStreams);
                        obs.OnNext(updatedTimeline);
                    }



                }, obs.OnError, obs.OnCompleted);

               
            }).StartWith(PlaybackTimeline.Empty).Replay(1);

            return videoStreamTimeline.RefCount();
        }

        //Now when we change selection, we take that into account, then this provides an updated timeline...
        public IObservable<PlaybackTimeline> CurrentSelectionTimeline { get; }
        public IObservable<DateTimeRange> CurrentSelectionDateTimeRange { get; }
    }



    //This is basically just a Video Stream where we've omitted irrelevant items
    public class TimelineStream : ValueObject<TimelineStream>
    {
        /// <summary>
        /// An empty stream keeps its id, so an entry can still be matched to its selection when it
        /// has no intervals.
        /// </summary>
        public static TimelineStream Empty(CameraStreamId streamId)
        {
            return new TimelineStream(streamId, Enumerable.Empty<TimelineStreamInterval>());
        }

        public static TimelineStream From(CameraStreamId streamId, IEnumerable<TimelineStreamInterval> intervals)
        {
            // A null interval sequence is taken as empty.
            return new TimelineStream(streamId, intervals ?? Enumerable.Empty<TimelineStreamInterval>());
        }


        private TimelineStream(CameraStreamId streamId, IEnumerable<TimelineStreamInterval> intervals)
        {
            StreamId = streamId;
            // Intervals are stored sorted by start, so equality can compare two streams pair by
            // pair. For example, intervals starting at 5 s and 2 s are stored as 2 s, then 5 s.
            Intervals = intervals.OrderBy(x => x.Range.Start).ToList();
            // TotalRange is the outer bounds of all interval ranges. The input sequence is
            // enumerated here a second time, so a lazy sequence is evaluated twice.
            TotalRange = intervals.Select(x => x.Range).GetOuterBounds();
        }

        protected override bool EqualsCore(TimelineStream other)
        {
            // The cheap checks come first: id, outer range and count. Only when all three match
            // are the sorted intervals compared one by one.
            if (StreamId == other.StreamId && TotalRange == other.TotalRange && Intervals.Count == other.Intervals.Count) {
                return Intervals.Zip(other.Intervals, (first, second) => new {first, second})
                    .All(x => x.first == x.second);
            }

            return false;
        }

        protected override int GetHashCodeCore()
        {
            // Uses the interval count, not the list's reference hash, so equal streams from separate
            // lists hash the same.
            return StreamId.GetHashCode() ^ TotalRange.GetHashCode() ^ Intervals.Count ^ 349;
        }


        public CameraStreamId StreamId { get; }
        public DateTimeRange TotalRange { get; }
        public IReadOnlyCollection<TimelineStreamInterval> Intervals { get; }
    }
}
