/*
 * A MediatR request that carries one recorded event and is answered with a PlaybackAuthorization.
 */
using MediatR;

namespace SyriRio.UI.Playback
{
    public class IsUserAuthorizedForEvent : IRequest<PlaybackAuthorization>
    {
        public SyriRio.Elx.RecordedEvent RecordedEvent { get; }

        public IsUserAuthorizedForEvent(SyriRio.Elx.RecordedEvent recordedEvent)
        {
            RecordedEvent = recordedEvent;
        }
    }
}
