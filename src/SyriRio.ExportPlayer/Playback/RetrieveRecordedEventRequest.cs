/*
 * MediatR request that carries a recording event, its file path and its stream infos to a handler
 * that answers with a RecordedEvent.
 */
using System.Collections.Generic;
using MediatR;
using SyriRio.Dvr.Event.Xml;
using SyriRio.Elx;
using SyriRio.ExportPlayer.Models;

namespace SyriRio.ExportPlayer.Playback
{
    public class RetrieveRecordedEventRequest : IRequest<RecordedEvent>
    {
        public RecordingEvent RecordingEvent { get; }
        public string EventFilePath { get; }
        public IEnumerable<StreamInfo> StreamInfos { get; }

        /// <summary>
        /// Stores the arguments as given, with no null checks.
        /// </summary>
        public RetrieveRecordedEventRequest(RecordingEvent recordingEvent, string eventFilePath, IEnumerable<StreamInfo> streamInfos)
        {
            RecordingEvent = recordingEvent;
            EventFilePath = eventFilePath;
            StreamInfos = streamInfos;
        }
    }
}
