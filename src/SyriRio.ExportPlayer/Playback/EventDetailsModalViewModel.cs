/*
 * Modal view model that wraps one ReadOnlyEventDetailsViewModel. Each signal from that object's
 * Close is moved onto the UI schedulers and invokes the modal's own Close command.
 */
using System.Reactive;
using ReactiveUI;
using SyriRio.Elx;
using SyriRio.UI.Reactive;

namespace SyriRio.ExportPlayer.Playback;

public class EventDetailsModalViewModel : ReactiveModal
{
    public ReadOnlyEventDetailsViewModel Details { get; }

    public EventDetailsModalViewModel(ReadOnlyEventDetailsViewModel details)
    {
        Details = details;

        this.WhenAnyObservable(x => x.Details.Close)
            .ApplyUiSchedulers()
            .InvokeCommand(Close);

        // ActiveItem is set only when activation runs, so it stays null until then.
        this.WhenActivated(_ => { ActiveItem = details; });
    }

    private ReactiveObject? _activeItem;
    public ReactiveObject? ActiveItem
    {
        get => _activeItem;
        set => this.RaiseAndSetIfChanged(ref _activeItem, value);
    }

    private RecordedEvent? _recordedEvent;
    public RecordedEvent? RecordedEvent
    {
        get => _recordedEvent;
        set => this.RaiseAndSetIfChanged(ref _recordedEvent, value);
    }
}
