/*
 * Publishes recorded events as observables: a refresh-in-progress flag, one main event and the
 * full set of events.
 */
namespace SyriRio.UI.Playback
{
    using System;
    using System.Collections.Generic;
    using SyriRio.Elx;

    public interface IPlaybackRecordedEventService
    {
        IObservable<bool> IsRefreshing { get; }

        IObservable<RecordedEvent> MainEvent { get; }

        IObservable<IEnumerable<RecordedEvent>> AllEvents { get; }
    }
}
