/*
 * Exposes the playback service's current recorded event as read-only display properties for a
 * details view. The constructor builds an online flag that follows whichever event is current, and
 * uses it to gate the Edit command. Activation then wires each display property from the event
 * stream, substituting "N/A", empty or default values when no event is present. GetEventFileSize
 * is called for each new event to add up the bytes under its root path on disk. The shared
 * instance counter numbers each view model as it is constructed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.IO.Abstractions;
using ReactiveUI.Fody.Helpers;
using SuccincT.Options;
using SyriRio.Elx;
using SyriRio.Elx.Enumerations;
using SyriRio.Elx.Extensions;
using SyriRio.UI.Reactive;
using Humanizer;
using ReactiveUI;

namespace SyriRio.UI.Playback
{
    public class ReadOnlyEventDetailsViewModel : ReactiveViewModel
    {
        /// <summary>
        /// Used only by GetEventFileSize, so file-size lookups go through the injected abstraction
        /// and not directly through System.IO.
        /// </summary>
        private readonly IFileSystem _fileSystem;
        /// <summary>
        /// Shared by all instances; it holds the id given to the most recently constructed view
        /// model.
        /// </summary>
        private static int _lastInstanceId;
        private bool _isContextExportPlayer;

        public int InstanceId { get; }

        public ReadOnlyEventDetailsViewModel(IFileSystem fileSystem, IPlaybackRecordedEventService recordedEventService)
        {
            _fileSystem = fileSystem;

            // The first instance gets 1 and the next gets 2, because each constructor reads the
            // last id, adds one and stores the result back.
            InstanceId = _lastInstanceId + 1;
            _lastInstanceId = InstanceId;

            // Switch drops the online stream of the previous event whenever MainEvent emits, and a
            // null event counts as online.
            var isOnline = recordedEventService.MainEvent.Select(x => x?.IsOnline ?? Observable.Return(true)).Switch();

            // Edit can execute only while the current event reports that it is online.
            Edit = ReactiveCommand.Create(isOnline.ApplyUiSchedulers());

            // Every subscription is passed to d, so it lives only while the view is activated and
            // is disposed on deactivation.
            this.WhenActivated(d =>
            {
                var isReidEmpty = this.WhenAnyValue(x => x.RecordedEvent).Select(x => x?.Reid ?? SyriRio.Elx.Reid.Empty).Select(x => x.IsEmpty).DistinctUntilChanged();
                var isRefreshing = recordedEventService.IsRefreshing.DistinctUntilChanged();

                // CombineLatest emits only after both sources have produced a value, so
                // StartWith(true) shows the view as busy until then. After that, IsBusy is true if
                // either the event has no Reid or the service is refreshing; for example, a valid
                // Reid while refreshing still gives true.
                d(isReidEmpty.CombineLatest(isRefreshing, (reidEmpty, refreshing) => new { reidEmpty, refreshing }).Select(x => x.reidEmpty || x.refreshing).ApplyUiSchedulers().StartWith(true).ToPropertyEx(this, x => x.IsBusy));
                d(recordedEventService.MainEvent.ApplyUiSchedulers().ToPropertyEx(this, x => x.RecordedEvent));
                d(isOnline.Invert().ApplyUiSchedulers().ToPropertyEx(this, x => x.IsOffline));
                // The size is recomputed for each new event and shows "N/A" until the first result
                // arrives. Switch drops the result for an earlier event that arrives late.
                d(this.WhenAnyValue(x => x.RecordedEvent).Select(x => Observable.FromAsync(() => GetEventFileSize(x))).Switch().ApplyUiSchedulers().ToPropertyEx(this, x => x.TotalFileSize, initialValue: "N/A"));
                // A null event gives false without touching SecondaryTags.
                d(this.WhenAnyValue(x => x.RecordedEvent).Select(@event => @event != null && @event.SecondaryTags.Any()).ToPropertyEx(this, vm => vm.HasSecondaryTags));
                d(this.WhenAnyValue(x => x.RecordedEvent).Select(@event => @event?.Category ?? EventCategory.Uncategorized).ApplyUiSchedulers().ToPropertyEx(this, x => x.CategoryName, initialValue: EventCategory.Uncategorized));
                d(this.WhenAnyValue(x => x.RecordedEvent).Select(@event => @event?.Officer.Name ?? OfficerName.Empty).ApplyUiSchedulers().ToPropertyEx(this, x => x.OfficerName, initialValue: OfficerName.Empty));
                d(this.WhenAnyValue(x => x.RecordedEvent).Select(@event => @event?.Reid ?? SyriRio.Elx.Reid.Empty).Select(x => x.IsEmpty ? "N/A" : x.ToString()).ApplyUiSchedulers().ToPropertyEx(this, x => x.Reid, initialValue: "N/A"));
                d(this.WhenAnyValue(x => x.RecordedEvent).Select(@event => @event?.Officer.BadgeNumber ?? SyriRio.Elx.BadgeNumber.Empty).Select(x => x.ToDisplay()).ApplyUiSchedulers().ToPropertyEx(this, x => x.BadgeNumber, initialValue: "N/A"));
                d(this.WhenAnyValue(x => x.RecordedEvent).Select(@event => @event?.DeviceId ?? DeviceId.Empty).ApplyUiSchedulers().ToPropertyEx(this, x => x.DeviceName, initialValue: DeviceId.Empty));
                d(this.WhenAnyValue(x => x.RecordedEvent).Select(x => x?.StartTime.ToLocalDateTimeString() ?? "N/A").ApplyUiSchedulers().ToPropertyEx(this, x => x.StartTime, initialValue: "N/A"));
                d(this.WhenAnyValue(x => x.RecordedEvent).Select(@event => @event?.DvrDeviceType ?? DvrDeviceType.Default).ApplyUiSchedulers().ToPropertyEx(this, x => x.DvrDeviceType, initialValue: DvrDeviceType.Default));
                // Only the local path of the root Uri is shown, and "N/A" is shown when the event
                // has no root path.
                d(this.WhenAnyValue(x => x.RecordedEvent).Select(@event => @event?.RootPath ?? Option<Uri>.None()).Select(x => x.HasValue ? x.Value.LocalPath : "N/A").ApplyUiSchedulers().ToPropertyEx(this, x => x.RootPath, initialValue: "N/A"));
                // Part 2 of 3 is shown as "2/3", and an event that is not split shows an empty
                // string.
                d(this.WhenAnyValue(x => x.RecordedEvent).Select(@event => @event?.SplitInformation ?? Option<SplitInformation>.None()).Select(x => x.HasValue ? $"{x.Value.PartNumber}/{x.Value.TotalParts}" : string.Empty).ApplyUiSchedulers().ToPropertyEx(this, x => x.PartInformation, initialValue: string.Empty));
                // Tags are split by index parity: with five tags, indices 0, 2 and 4 go to the
                // left column and 1 and 3 to the right.
                d(this.WhenAnyValue(x => x.RecordedEvent).Select(x => x?.SecondaryTags ?? new List<EventTagAnswer>()).Select(x => x.Where((_, i) => i % 2 == 0)).ToReactiveListWithTracking().ToPropertyEx(this, x => x.LeftColumnSecondaryTags));
                d(this.WhenAnyValue(x => x.RecordedEvent).Select(x => x?.SecondaryTags ?? new List<EventTagAnswer>()).Select(x => x.Where((_, i) => i % 2 == 1)).ToReactiveListWithTracking().ToPropertyEx(this, x => x.RightColumnSecondaryTags));
            });
        }

        /// <summary>
        /// Returns "N/A" for a null event, for an event without a root path, or for one that is
        /// offline. Otherwise it sums the lengths of every file under the root, recursively, and
        /// formats the total with at most two decimals. A missing directory reports zero bytes
        /// instead of "N/A".
        /// </summary>
        private async Task<string> GetEventFileSize(RecordedEvent @event)
        {
            if (@event == null || !@event.RootPath.HasValue) return "N/A";
            // Only the first online value is awaited, so a later change in connectivity does not
            // recompute the size.
            if (!(await @event.IsOnline.FirstAsync())) return "N/A";
            var directory = @event.RootPath.Value.LocalPath;
            return _fileSystem.Directory.Exists(directory)
                ? _fileSystem.Directory
                    .GetFiles(directory, "*.*", System.IO.SearchOption.AllDirectories)
                    .Select(fileName => _fileSystem.FileInfo.FromFileName(fileName).Length)
                    .Sum()
                    .Bytes()
                    .Humanize("#.##")
                : 0.Bytes().Humanize("#.##");
        }

        public ReactiveCommand<object> Edit { get; }

        [Reactive] public bool IsContextExportPlayer
        {
            get => _isContextExportPlayer;
            // Change notification is raised only when the new value differs from the stored one.
            set => this.RaiseAndSetIfChanged(ref _isContextExportPlayer, value);
        }
        /// <summary>
        /// These properties are filled by the ToPropertyEx pipelines set up on activation, and they
        /// hold their initial values until the view model is activated.
        /// </summary>
        [ObservableAsProperty] public RecordedEvent RecordedEvent { get; }
        [ObservableAsProperty] public bool HasSecondaryTags { get; }
        [ObservableAsProperty] public string Reid { get; }
        [ObservableAsProperty] public string RootPath { get; }
        [ObservableAsProperty] public EventCategory CategoryName { get; }
        [ObservableAsProperty] public string StartTime { get; }
        [ObservableAsProperty] public OfficerName OfficerName { get; }
        [ObservableAsProperty] public string BadgeNumber { get; }
        [ObservableAsProperty] public DeviceId DeviceName { get; }
        [ObservableAsProperty] public DvrDeviceType DvrDeviceType { get; }
        [ObservableAsProperty] public string TotalFileSize { get; }
        [ObservableAsProperty] public string PartInformation { get; }
        [ObservableAsProperty] public bool IsOffline { get; }
        [ObservableAsProperty] public bool IsBusy { get; set; }
        [ObservableAsProperty] public IEnumerable<EventTagAnswer> LeftColumnSecondaryTags { get; }
        [ObservableAsProperty] public IEnumerable<EventTagAnswer> RightColumnSecondaryTags { get; }
    }
}
