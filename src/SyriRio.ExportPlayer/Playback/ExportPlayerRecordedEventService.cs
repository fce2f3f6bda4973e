/*
 * Holds the recorded events loaded from an export path and publishes them as observables.
 * NotifyOfPath clears the state, loads events through the mediator in the background and makes the
 * first one the main event. SelectReid later picks another main event from the loaded list. Each
 * public stream is a BehaviorSubject passed through DistinctUntilChanged, logging and a one-item
 * replay, so each subscriber gets the current value at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using MediatR;
using SyriRio.Elx;
using SyriRio.UI.Playback;

namespace SyriRio.ExportPlayer.Playback;

public class ExportPlayerRecordedEventService : IPlaybackRecordedEventService
{
    private readonly IMediator _mediator;
    private readonly ISubject<RecordedEvent?> _mainEvent;
    private readonly ISubject<IEnumerable<RecordedEvent>> _allEvents;
    private readonly ISubject<bool> _isRefreshing;
    public IObservable<bool> IsRefreshing { get; }
    public IObservable<RecordedEvent?> MainEvent { get; }
    public IObservable<IEnumerable<RecordedEvent>> AllEvents { get; }

    public ExportPlayerRecordedEventService(IMediator mediator)
    {
        _mediator = mediator;

        _mainEvent = new BehaviorSubject<RecordedEvent?>(null);
        _allEvents = new BehaviorSubject<IEnumerable<RecordedEvent>>(Enumerable.Empty<RecordedEvent>());
        _isRefreshing = new BehaviorSubject<bool>(false);

        // Replay(1).RefCount() shares one upstream subscription among all subscribers and replays
        // the latest value to late ones; after the last subscriber leaves, the next one reconnects
        // and still gets the BehaviorSubject's current value.
        MainEvent = _mainEvent
            .AsObservable()
            .DistinctUntilChanged()
            .Do(x => this.Log().Debug("[MainEvent] = " + (x?.Reid.ToString() ?? "NULL")))
            .Replay(1)
            .RefCount();

        AllEvents = _allEvents
            .AsObservable()
            .DistinctUntilChanged()
            .Do(x => this.Log().Debug($"[AllEvents]-[Count] = {x.Count()}"))
            .Replay(1)
            .RefCount();

        IsRefreshing = _isRefreshing
            .AsObservable()
            .DistinctUntilChanged()
            .Do(x => this.Log().Debug($"[IsRefreshing] = {x}"))
            .Replay(1)
            .RefCount();
    }

    public void NotifyOfPath(PathString rootPath)
    {
        // Loading runs off the calling thread, so NotifyOfPath returns before the events are read. A
        // failed load is logged and ends the loading state with no events.
        Observable.Start(() =>
        {
            _isRefreshing.OnNext(true);
            // Clearing the main event and the list first lets subscribers show an empty state
            // while loading; a null rootPath leaves them empty.
            _mainEvent.OnNext(null);
            _allEvents.OnNext(Enumerable.Empty<RecordedEvent>());

            this.Log().Debug($"[NotifyOfPath] Loading recorded events from {rootPath} @ {DateTimeOffset.Now:HH:mm:ss.f}.");

            if (rootPath == null)
            {
                _isRefreshing.OnNext(false);
                return;
            }

            var events = _mediator.Send(new RetrieveRecordedEventsRequest(rootPath)).ToList();

            // With no events, FirstOrDefault gives null, so MainEvent stays null and AllEvents
            // receives an empty list.
            _mainEvent.OnNext(events.FirstOrDefault());
            _allEvents.OnNext(events);
            _isRefreshing.OnNext(false);
        }).Subscribe(_ => { }, ex =>
        {
            this.Log().Error(ex, "[NotifyOfPath] Could not load the recorded events from {0}", rootPath);
            _isRefreshing.OnNext(false);
        });
    }

    public async Task SelectReid(Reid reid)
    {
        // FirstAsync takes the replayed current list, so this searches the last loaded events; an
        // unknown reid yields null and clears the main event.
        var recordedEvents = await AllEvents.FirstAsync();
        var recordedEvent = recordedEvents.FirstOrDefault(x => x.Reid == reid);

        _mainEvent.OnNext(recordedEvent);
    }
}
