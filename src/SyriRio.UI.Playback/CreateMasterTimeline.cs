/*
 * A MediatR request that carries the recorded events used to build one PlaybackTimeline.
 */
namespace SyriRio.UI.Playback {
    using System.Collections.Generic;
    using MediatR;
    using Elx;

    public class CreateMasterTimeline : IRequest<PlaybackTimeline> {
        public CreateMasterTimeline(IEnumerable<RecordedEvent> recordedEvents) {
            RecordedEvents = recordedEvents;
        }

        public IEnumerable<RecordedEvent> RecordedEvents { get; }
    }
}
