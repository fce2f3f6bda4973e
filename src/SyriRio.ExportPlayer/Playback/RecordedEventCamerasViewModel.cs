using SyriRio.Elx;
using SyriRio.UI.Playback;

namespace SyriRio.ExportPlayer.Playback
{
    public class RecordedEventCamerasViewModel : CameraGroupViewModel
    {
        /// <summary>
        /// Playback inside an exported event is never restricted, so every camera is Authorized.
        /// </summary>
        public RecordedEventCamerasViewModel(RecordedEvent recordedEvent) : 
            base(recordedEvent, PlaybackAuthorization.Authorized)
        {
        }
    }
}
