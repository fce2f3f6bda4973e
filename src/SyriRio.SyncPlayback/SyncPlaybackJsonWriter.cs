/*
 * Writes a video file's extracted sync data to a JSON file and reports the outcome as a result
 * object. The extractor supplies the data, the injected file system creates the output file, and
 * Newtonsoft.Json serializes it with ISO dates. Exceptions from extraction or writing are caught
 * and returned as a Failure result rather than thrown.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.IO.Abstractions;

namespace SyriRio.SyncPlayback
{
    public class SyncPlaybackJsonWriter : ISyncPlaybackJsonWriter
    {
        private readonly IFileSystem _fileSystem;
        private readonly ISyncDataExtractor _extractor;

        public SyncPlaybackJsonWriter(ISyncDataExtractor extractor, IFileSystem fileSystem)
        {
            _extractor = extractor;
            _fileSystem = fileSystem;
        }

        public SyncDataResult CreateSyncPlaybackFile(string tsVideoFile, string jsonOutputFile)
        {
            try
            {
                var syncData = _extractor.GetSyncData(tsVideoFile);
                var serializer = new JsonSerializer();
                // The output file is created through the injected file system.
                using (var sw = _fileSystem.File.CreateText(jsonOutputFile))
                using (var writer = new JsonTextWriter(sw))
                {
                    serializer.DateFormatHandling = DateFormatHandling.IsoDateFormat;
                    serializer.Serialize(writer, syncData);
                }
                // The status is picked from the data's DataPresent flag, but a JSON file is
                // written in both cases, and only the output file's name without its directory is
                // returned.
                return new SyncDataResult(syncData.DataPresent ? SyncDataResultStatus.SyncData : SyncDataResultStatus.NoSyncData,
                    _fileSystem.Path.GetFileName(jsonOutputFile));
            }
            catch (Exception e)
            {
                // A failed result carries an empty file name and the caught exception, whether it
                // came from extraction or from writing.
                return new SyncDataResult(SyncDataResultStatus.Failure, string.Empty)
                {
                    Exceptions = { e },
                };
            }
        }

        public SyncDataResult CreateSyncPlaybackFile(string fileName)
        {
            // The JSON is written next to the video with the same name, so video.ts gives
            // video.json.
            string jsonFileName = _fileSystem.Path.ChangeExtension(fileName, "json");
            return CreateSyncPlaybackFile(fileName, jsonFileName);
        }
    }
}
