/*
 * Turns the playback service's main recorded event into display-ready header values. The
 * constructor binds MainEvent to RecordedEvent, and each other property is a pipeline on
 * WhenAnyValue of RecordedEvent, so a new main event refreshes all header fields together. When
 * there is no event, each field shows its own fallback: an empty string, Uncategorized, an empty
 * officer or device, or "N/A" for the date and time.
 */
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SuccincT.Options;
using System.Reactive.Linq;
using SyriRio.Elx.Enumerations;
using SyriRio.Elx.Extensions;
using SyriRio.UI.Reactive;
using SyriRio.Elx;

namespace SyriRio.UI.Playback
{
    public class HeaderEventInfoViewModel : ReactiveUI.ReactiveObject
    {
        private readonly RecordedEvent _recordedEvent;
        private readonly string _partInformation;
        private readonly EventCategory _categoryName;
        private readonly string _startDate;
        private readonly string _startTime;
        private readonly OfficerName _officerName;
        private readonly DeviceId _deviceName;
        private readonly DvrDeviceType _dvrDeviceType;

        [ObservableAsProperty]
        public RecordedEvent RecordedEvent => _recordedEvent;
        [ObservableAsProperty]
        public string PartInformation => _partInformation;
        [ObservableAsProperty]
        public EventCategory CategoryName => _categoryName;
        [ObservableAsProperty]
        public string StartDate => _startDate;
        [ObservableAsProperty]
        public string StartTime => _startTime;
        [ObservableAsProperty]
        public OfficerName OfficerName => _officerName;
        [ObservableAsProperty]
        public DeviceId DeviceName => _deviceName;
        [ObservableAsProperty]
        public DvrDeviceType DvrDeviceType => _dvrDeviceType;
     
        public HeaderEventInfoViewModel(IPlaybackRecordedEventService recordedEventService)
        {
            // MainEvent is the only source of RecordedEvent, and every pipeline below reads from
            // RecordedEvent.
            recordedEventService
                .MainEvent
                .ApplyUiSchedulers()
                .ToPropertyEx(this, x => x.RecordedEvent);

            // A null event and an event without split information both give an empty string; part
            // 2 of 3 shows as "2/3".
            this.WhenAnyValue(x => x.RecordedEvent)
                .Select(x => x?.SplitInformation ?? Option<SplitInformation>.None())
                .Select(x => x.HasValue ? $"{x.Value.PartNumber}/{x.Value.TotalParts}" : string.Empty)
                .ApplyUiSchedulers()
                .ToPropertyEx(this, x => x.PartInformation, string.Empty);

            this.WhenAnyValue(x => x.RecordedEvent)
                .Select(x => x?.Category ?? EventCategory.Uncategorized)
                .ApplyUiSchedulers()
                .ToPropertyEx(this, x => x.CategoryName, EventCategory.Uncategorized);

            // The null check covers only a missing event, which maps to OfficerName.Empty; Officer
            // itself is read without a check.
            this.WhenAnyValue(x => x.RecordedEvent)
                .Select(x => x?.Officer.Name ?? OfficerName.Empty)
                .ApplyUiSchedulers()
                .ToPropertyEx(this, x => x.OfficerName, OfficerName.Empty);

            this.WhenAnyValue(x => x.RecordedEvent)
                .Select(x => x?.DeviceId ?? DeviceId.Empty)
                .ApplyUiSchedulers()
                .ToPropertyEx(this, x => x.DeviceName, DeviceId.Empty);

            // Date and time come from the same StartTime through separate extension formatters,
            // and each shows "N/A" until an event arrives.
            this.WhenAnyValue(x => x.RecordedEvent)
                .Select(x => x?.StartTime.ToLocalDateString() ?? "N/A")
                .ApplyUiSchedulers()
                .ToPropertyEx(this, x => x.StartDate, "N/A");

            this.WhenAnyValue(x => x.RecordedEvent)
                .Select(x => x?.StartTime.ToLocalTimeString() ?? "N/A")
                .ApplyUiSchedulers()
                .ToPropertyEx(this, x => x.StartTime, "N/A");

            // Without an event the header falls back to DvrDeviceType.Default.
            this.WhenAnyValue(x => x.RecordedEvent)
                .Select(x => x?.DvrDeviceType ?? DvrDeviceType.Default)
                .ApplyUiSchedulers()
                .ToPropertyEx(this, x => x.DvrDeviceType, DvrDeviceType.Default);
        }
    }
}
