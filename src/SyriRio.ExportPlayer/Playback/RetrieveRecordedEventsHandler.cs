using MediatR;
using System.Collections.Generic;
using System.Linq;
using System.IO.Abstractions;
using TestableXmlSerialization;
using SyriRio.Dvr.Event.Xml;
using SyriRio.Elx;
using SyriRio.ExportPlayer.Models;
using SyriRio.UI.Playback;
using System.Text.RegularExpressions;

namespace SyriRio.ExportPlayer.Playback
{
    /// <summary>
    /// Handles a folder scan: every xml file under the folder that deserializes as a recording
    /// event becomes one recorded event per event id, each built through a separate mediator
    /// request.
    /// </summary>
    public class RetrieveRecordedEventsHandler : RequestHandler<RetrieveRecordedEventsRequest, IEnumerable<RecordedEvent>>
    {
        private const string ThumbnailFileFilter = "*.jpg";
        private const string ThumbnailFolderName = "Thumbnails";

        public RetrieveRecordedEventsHandler(IFileSystem fileSystem, IMediator mediator, IXmlSerializer serializer)
        {
            Handler = msg =>
            {
                // The query is lazy, so files are read, grouped and sent to the mediator only when
                // the result is enumerated, and again on each enumeration.
                var recordedEvents =
                    (
                        from filePath in GetXmlFiles(msg.FolderPath, fileSystem)
                        let deserializedEvent = DeserializeRecordingEvent(fileSystem, serializer, filePath)
                        where deserializedEvent != null
                        select new
                        {
                            deserializedEvent,
                            filePath
                        }
                    )

                    // group all events by the event's id (they must all be the same)
                    .GroupBy(c => c.deserializedEvent.Id)
                    
                    // remove empty groups
                    .Where(g => g.Any())
                    .Select(x =>
                    {
                        // Only the first file of each group is used; other files with the same id
                        // add no streams or paths.
                        var pair = x.First();

                        // get the recording stream folders
                        var streamInfos = GetStreamInfos(fileSystem, pair.deserializedEvent, pair.filePath);

                        var retrieveRecordedEventRequest = new RetrieveRecordedEventRequest(
                            pair.deserializedEvent,
                            pair.filePath,
                            streamInfos
                        );
                        
                        // The returned sequence holds whatever Send returns per group, so a caller
                        // may need to await each item.
                        return mediator.Send(retrieveRecordedEventRequest);
                    });
                    
                return recordedEvents;
            };
        }

        private static IEnumerable<StreamInfo> GetStreamInfos(IFileSystem fileSystem, RecordingEvent @event, string eventFilePath)
        {
            var eventFile = fileSystem.FileInfo.FromFileName(eventFilePath);
            // possibleStreamFolders are directories that might contain the stream folder we are looking for
            //      the parent of the folder that contains the event file
            //      the subfolders of that parent
            //      the subfolders of the folder that contains the event file
            var possibleStreamFolders = new List<IDirectoryInfo>();
            // Parent is null when the event file sits at a drive root; then only its own
            // subfolders are searched.
            var parentOfMerged = eventFile.Directory.Parent;
            if (parentOfMerged != null)
            {
                possibleStreamFolders.Add(parentOfMerged);
                possibleStreamFolders.AddRange(parentOfMerged.GetDirectories());
            }
            possibleStreamFolders.AddRange(eventFile.Directory.GetDirectories());
            
            // One stream can match several candidate folders, giving several entries with the same
            // stream number; StreamNumberEqualityComparer collapses these by number, the first found
            // staying.
            var query =
                from stream in @event.Video.Streams
                from folder in possibleStreamFolders
                let streamInfo = GetStreamInfo(fileSystem, folder, stream)
                where streamInfo != null
                select streamInfo;

            return query.Distinct(new StreamNumberEqualityComparer());
        }
        
        private static StreamInfo GetStreamInfo(IFileSystem fileSystem, IDirectoryInfo folder, Stream stream)
        {
            // looks for "Stream" or "Camera", followed by the stream number with possibly non-digit characters between them
            // the $ at the end means the number must be the last characters in the name
            var pattern = $@"(?<streamMoniker>(?:stream|camera))\D*{stream.Number}$";
            // With stream number 2, "Camera 2" and "camera_2" match, but "Camera 12" and "stream_02"
            // do not, because \D* cannot step over the digit before the 2.
            var match = Regex.Match(folder.Name, pattern, RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
            // Reading the group before checking Success is harmless: a failed match yields an
            // empty string.
            var streamMoniker = match.Groups["streamMoniker"].Value;
            if (!match.Success)
            {
                return null;
            }

            return new StreamInfo(
                stream.Number, 
                folder.FullName, 
                streamMoniker, 
                GetThumbnailFilePath(fileSystem, folder, stream, streamMoniker), 
                stream.AudioLeft, 
                stream.AudioRight);
        }
        
        /// <summary>
        /// Returns the first jpg file inside a directory called "Thumbnails"
        /// In the event there is no such folder, or no file in that folder,
        ///     it then looks for the jpg file of the name "{moniker} {number}.jpg", or "{moniker}{number}.jpg"
        /// where moniker is either "Camera" or "Stream", and number is the stream number
        /// </summary>
        private static string GetThumbnailFilePath(IFileSystem fileSystem, IDirectoryInfo folder, Stream stream, string moniker)
        {
            string thumbnailFilePath = null;

            // The Thumbnails folder is looked for inside the stream folder, not the event folder.
            string thumbnailFolder = fileSystem.Path.Combine(folder.FullName, ThumbnailFolderName);
            if (fileSystem.Directory.Exists(thumbnailFolder))
            {
                // EnumerateFiles gives no ordering guarantee, so "first" is whichever file the
                // file system lists first.
                thumbnailFilePath = fileSystem.Directory.EnumerateFiles(
                    thumbnailFolder,
                    ThumbnailFileFilter
                ).FirstOrDefault();
                // if the jpg file wasn't found in the Thumbnails subfolder
                //      check the folder for the files listed below
                if (!string.IsNullOrEmpty(thumbnailFilePath))
                {
                    return thumbnailFilePath;
                }
            }

            // the folder with the file in it, or the fileName + folderName do not exist
            //      look the file in the main event folder
            var fileName = $"{moniker} {stream.Number}.jpg";
            var fileNameNoSpaces = $"{moniker}{stream.Number}.jpg";
            thumbnailFilePath = fileSystem.Path.Combine(folder.FullName, fileName);
            var thumbnailPathNoSpace =
                fileSystem.Path.Combine(folder.FullName, fileNameNoSpaces);

            // The spaced name wins when both files exist.
            if (!fileSystem.File.Exists(thumbnailFilePath))
            {
                // the default file name doesn't exist, try the other
                if (!fileSystem.File.Exists(thumbnailPathNoSpace))
                {
                    // return null, no thumbnail file to display
                    return null;
                }
                // thumbnail path without spaces was found
                return thumbnailPathNoSpace;
            }
            // thumbnail path with a space was found
            return thumbnailFilePath;
        }


        /// <summary>
        /// Searches all subdirectories, so every nested xml file is tried as an event file.
        /// </summary>
        private static IEnumerable<string> GetXmlFiles(string folderPath, IFileSystem fileSystem)
        {
            var paths =
                from filePath in fileSystem.DirectoryInfo.FromDirectoryName(folderPath).EnumerateFiles("*.xml", System.IO.SearchOption.AllDirectories)
                select filePath.FullName;

            return paths;
        }

        private static RecordingEvent DeserializeRecordingEvent(IFileSystem fileSystem,
            IXmlSerializer serializer,
            string filePath)
        {
            try
            {
                return serializer.Deserialize<RecordingEvent>(filePath);
            }
            catch (System.InvalidOperationException)
            {
                Log.GetLoggerFor(typeof(RetrieveRecordedEventHandler).FullName).Info($"The file '{fileSystem.Path.GetFileName(filePath)}' provided was not a valid recording event xml file.");
                return null;
            }
        }
    }
}
