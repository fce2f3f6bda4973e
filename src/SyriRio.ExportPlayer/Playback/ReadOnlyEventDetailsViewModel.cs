/*
 * Turns the playback service's main recorded event into read-only display properties for an event
 * details view. The constructor subscribes once to the service's MainEvent stream and exposes it
 * as RecordedEvent. Every other property is derived from RecordedEvent through WhenAnyValue, so
 * each new main event recomputes all of them. A null event, as seen before any event arrives, maps
 * each property to a fixed fallback such as N/A, an empty value or Uncategorized.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SuccincT.Options;
using SyriRio.Elx;
using SyriRio.Elx.Enumerations;
using SyriRio.Elx.Extensions;
using SyriRio.UI.Playback;
using SyriRio.UI.Reactive;

namespace SyriRio.ExportPlayer.Playback
{
    public class ReadOnlyEventDetailsViewModel : ReactiveViewModel
    {
        private readonly RecordedEvent defaultRecordedEvent;
        private readonly bool defaultHasSecondaryTags;
        private readonly string defaultReid;
        private readonly EventCategory defaultCategoryName;
        private readonly string defaultStartTime;
        private readonly OfficerName defaultOfficerName;
        private readonly DeviceId defaultDeviceName;
        private readonly DvrDeviceType defaultDvrDeviceType;
        private readonly string defaultPartInformation;
        private readonly IEnumerable<EventTagAnswer> defaultLeftColumnSecondaryTags;
        private readonly IEnumerable<EventTagAnswer> defaultRightColumnSecondaryTags;

        private ObservableAsPropertyHelper<RecordedEvent> recordedEvent;
        private ObservableAsPropertyHelper<bool> hasSecondaryTags;
        private ObservableAsPropertyHelper<string> reid;
        private ObservableAsPropertyHelper<EventCategory> categoryName;
        private ObservableAsPropertyHelper<string> startTime;
        private ObservableAsPropertyHelper<OfficerName> officerName;
        private ObservableAsPropertyHelper<DeviceId> deviceName;
        private ObservableAsPropertyHelper<DvrDeviceType> dvrDeviceType;
        private ObservableAsPropertyHelper<string> partInformation;
        private ObservableAsPropertyHelper<IEnumerable<EventTagAnswer>> leftColumnSecondaryTags;
        private ObservableAsPropertyHelper<IEnumerable<EventTagAnswer>> rightColumnSecondaryTags;

        public ReadOnlyEventDetailsViewModel(IPlaybackRecordedEventService recordedEventService)
        {
            // RecordedEvent is fed directly from the service stream; every pipeline below observes
            // this property rather than the service.
            recordedEventService.MainEvent
                .ApplyUiSchedulers()
                .ToPropertyEx(this, x => x.RecordedEvent);

            // With no event, the null-conditional chain yields null, which ?? turns into false.
            // Otherwise the result is true only if the event has at least one secondary tag.
            this.WhenAnyValue(x => x.RecordedEvent)
                .Select(@event => @event?.SecondaryTags.Any() ?? false)
                .ToPropertyEx(this, x => x.HasSecondaryTags, false);

            this.WhenAnyValue(x => x.RecordedEvent)
                .Select(x => x?.Category ?? EventCategory.Uncategorized)
                .ApplyUiSchedulers()
                .ToPropertyEx(this, x => x.CategoryName, EventCategory.Uncategorized);

            this.WhenAnyValue(x => x.RecordedEvent)
                .Select(x => x?.Officer.Name ?? OfficerName.Empty)
                .ApplyUiSchedulers()
                .ToPropertyEx(this, x => x.OfficerName, OfficerName.Empty);

            // A missing event becomes Reid.Empty, and any empty Reid, whether missing or not, is
            // shown as N/A rather than as its string form.
            this.WhenAnyValue(x => x.RecordedEvent)
                .Select(x => x?.Reid ?? SyriRio.Elx.Reid.Empty)
                .Select(x => x.IsEmpty ? "N/A" : x.ToString())
                .ApplyUiSchedulers()
                .ToPropertyEx(this, x => x.Reid, "N/A");

            this.WhenAnyValue(x => x.RecordedEvent)
                .Select(x => x?.DeviceId ?? DeviceId.Empty)
                .ApplyUiSchedulers()
                .ToPropertyEx(this, x => x.DeviceName, DeviceId.Empty);

            // The start time is shown as a local date-time string; with no event the text is N/A.
            this.WhenAnyValue(x => x.RecordedEvent)
                .Select(x => x?.StartTime.ToLocalDateTimeString() ?? "N/A")
                .ApplyUiSchedulers()
                .ToPropertyEx(this, x => x.StartTime, "N/A");

            // A null event falls back to DvrDeviceType.Default, as before the first value arrives.
            this.WhenAnyValue(x => x.RecordedEvent)
                .Select(x => x?.DvrDeviceType ?? DvrDeviceType.Default)
                .ApplyUiSchedulers()
                .ToPropertyEx(this, x => x.DvrDeviceType, DvrDeviceType.Default);

            // A split recording shows its part as PartNumber/TotalParts, so part 2 of 3 reads 2/3.
            // An unsplit recording, or no event, gives an empty string.
            this.WhenAnyValue(x => x.RecordedEvent)
                .Select(x => x?.SplitInformation ?? Option<SplitInformation>.None())
                .Select(x => x.HasValue ? $"{x.Value.PartNumber}/{x.Value.TotalParts}" : string.Empty)
                .ApplyUiSchedulers()
                .ToPropertyEx(this, x => x.PartInformation, string.Empty);

            // Secondary tags are split into two columns by position: even indexes go left and odd
            // indexes go right. For example, tags A, B, C, D, E give A, C, E on the left and B, D
            // on the right. With no event, an empty list is used, so both columns come out empty.
            this.WhenAnyValue(x => x.RecordedEvent)
                .Select(x => x?.SecondaryTags ?? new List<EventTagAnswer>())
                .Select(x => x.Where((_, i) => i % 2 == 0))
                .ToReactiveListWithTracking()
                .ToPropertyEx(this, x => x.LeftColumnSecondaryTags);

            this.WhenAnyValue(x => x.RecordedEvent)
                .Select(x => x?.SecondaryTags ?? new List<EventTagAnswer>())
                .Select(x => x.Where((_, i) => i % 2 == 1))
                .ToReactiveListWithTracking()
                .ToPropertyEx(this, x => x.RightColumnSecondaryTags);
        }

        /// <summary>
        /// Each property below returns the value last pushed by its constructor pipeline. The
        /// null-conditional returns null, or false for HasSecondaryTags, while its helper is still
        /// unassigned.
        /// </summary>
        [ObservableAsProperty]
        public RecordedEvent RecordedEvent => this.recordedEvent?.Value;

        [ObservableAsProperty]
        public bool HasSecondaryTags => this.hasSecondaryTags?.Value ?? false;

        [ObservableAsProperty]
        public string Reid => this.reid?.Value;

        [ObservableAsProperty]
        public EventCategory CategoryName => this.categoryName?.Value;

        [ObservableAsProperty]
        public string StartTime => this.startTime?.Value;

        [ObservableAsProperty]
        public OfficerName OfficerName => this.officerName?.Value;

        [ObservableAsProperty]
        public DeviceId DeviceName => this.deviceName?.Value;

        [ObservableAsProperty]
        public DvrDeviceType DvrDeviceType => this.dvrDeviceType?.Value;

        [ObservableAsProperty]
        public string PartInformation => this.partInformation?.Value;

        [ObservableAsProperty]
        public IEnumerable<EventTagAnswer> LeftColumnSecondaryTags => this.leftColumnSecondaryTags?.Value;

        [ObservableAsProperty]
        public IEnumerable<EventTagAnswer> RightColumnSecondaryTags => this.rightColumnSecondaryTags?.Value;
    }
}
