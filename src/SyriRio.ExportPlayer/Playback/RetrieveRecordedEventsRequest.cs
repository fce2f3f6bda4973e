/*
 * Asks the mediator for every recorded event found under FolderPath; the handler searches the XML
 * files there, including subfolders.
 */
using System.Collections.Generic;
using MediatR;
using SyriRio.Elx;

namespace SyriRio.ExportPlayer.Playback
{
    public class RetrieveRecordedEventsRequest : IRequest<IEnumerable<RecordedEvent>>
    {
        public string FolderPath { get; set; }

        public RetrieveRecordedEventsRequest(string folderPath)
        {
            FolderPath = folderPath;
        }
    }
}
