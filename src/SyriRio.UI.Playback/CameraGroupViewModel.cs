/*
 * Base view model for one recorded event. The constructor copies the event's identity, local start
 * date and time, category, device and officer into read-only properties. It wraps each of the
 * event's cameras in a CameraViewModel that gets the same authorization. It also builds a load
 * command that can run only while the event is authorized and online.
 */
using ReactiveUI;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using SyriRio.Elx;
using SyriRio.Elx.Enumerations;
using SyriRio.Elx.Extensions;
using SyriRio.UI.Reactive;

namespace SyriRio.UI.Playback
{
    public abstract class CameraGroupViewModel : ReactiveObject
    {
        protected CameraGroupViewModel( RecordedEvent recordedEvent, PlaybackAuthorization authorization )
        {
            // Assigned first because the load-command enablement built below reads this property.
            Authorization = authorization;

            Reid = recordedEvent.Reid;
            StartTime = recordedEvent.StartTime.ToLocalTimeString();
            StartDate = recordedEvent.StartTime.ToLocalDateString();
            // A split event shows as part/total, so part 2 of 3 gives "2/3". An unsplit event gets
            // an empty string, which the header view uses to collapse the label.
            PartInformation = recordedEvent.SplitInformation.HasValue
                ? $"{recordedEvent.SplitInformation.Value.PartNumber}/{recordedEvent.SplitInformation.Value.TotalParts}"
                : string.Empty;
            Category = recordedEvent.Category;
            DvrDeviceType = recordedEvent.DvrDeviceType;
            OfficerName = recordedEvent.Officer.Name;
            DeviceName = recordedEvent.DeviceId.ToString();
            // ToList materializes the camera view models once, so every enumeration of Cameras
            // returns the same instances instead of creating new ones.
            Cameras = recordedEvent.Cameras.Select( camera => new CameraViewModel( authorization, recordedEvent, camera ) ).ToList().AsReadOnly();

            // Authorization never changes after construction, so it is a single-value observable.
            // CombineLatest emits once IsOnline first emits and again on each later IsOnline
            // change. The command is therefore enabled only while both values are true.
            var authorized = Observable.Return( Authorization == PlaybackAuthorization.Authorized );
            var isOnline = recordedEvent.IsOnline;
            var loadEnabled = authorized.CombineLatest( isOnline, ( access, online ) => access && online ).ApplyUiSchedulers();
            LoadRecordedEvent = ReactiveCommand.Create( loadEnabled );
        }

        public ReactiveCommand<object> LoadRecordedEvent { get; }

        public Reid                             Reid            { get; }
        public string                           StartTime       { get; }
        public string                           StartDate       { get; }
        public string                           PartInformation { get; }
        public EventCategory                    Category        { get; }
        public DvrDeviceType                    DvrDeviceType   { get; }
        public OfficerName                      OfficerName     { get; }
        public string                           DeviceName      { get; }
        public IReadOnlyCollection<CameraViewModel> Cameras     { get; }

        public PlaybackAuthorization            Authorization   { get; }
    }
}
