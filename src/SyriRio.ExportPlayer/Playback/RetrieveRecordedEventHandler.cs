/*
 * Builds a RecordedEvent from a parsed recording event, the path of its event file and a set of
 * stream descriptions, by looking at the files around those paths. The constructor binds the
 * request handler to CreateRecordedEvent, which gathers officer, category, tag, audit log and
 * split details and then calls AddStreamsToEvent to turn each StreamInfo into a CameraStream. Each
 * stream folder is scanned for its first video, subtitle and JSON sync file. A single static Vlc
 * instance, created once in the static constructor, parses a video only when subtitle presence
 * can't be told from the files alone.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Reactive.Linq;
using Headspring;
using MediatR;
using Meta.Vlc;
using Meta.Vlc.Wpf;
using SuccincT.Options;
using SyriRio.Dvr.Event.Xml;
using SyriRio.ExportPlayer.Models;
using SyriRio.Elx;
using log4net;
using Newtonsoft.Json.Linq;
using SyriRio.Elx.Enumerations;

namespace SyriRio.ExportPlayer.Playback
{
    public class RetrieveRecordedEventHandler : RequestHandler<RetrieveRecordedEventRequest, RecordedEvent>
    {
        /// <summary>
        /// Shared by every handler instance and request, and created only once by the static
        /// constructor.
        /// </summary>
        private static readonly Vlc Vlc;
        /// <summary>
        /// Only the first match in a stream folder is read for sync data.
        /// </summary>
        private const string SyncFileFilter = "*.json";
        /// <summary>
        /// Audit log filters are searched recursively under the event file's directory; the .html
        /// match fills auditLogUri and the .wgva match fills legacyAuditLogUri.
        /// </summary>
        private const string AuditLogFileFilter = "*.html";
        private const string LegacyAuditLogFileFilter = "*.wgva";
        /// <summary>
        /// Compared against lowercased FileInfo.Extension values, which keep their leading dot, so
        /// matching ignores case.
        /// </summary>
        private static readonly string[] SupportedVideoTypes = {".ts", ".mp4", ".mpg", ".avi", ".wmv"};
        private static readonly string[] SupportedSubtitleTypes = {".vtt", ".ssa"};

        /// <summary>
        /// Device types whose streams with audio are reported as stereo; every other type with
        /// audio is mono.
        /// </summary>
        private static readonly List<DvrDeviceType> MultiAudioTypes = new List<DvrDeviceType>
        {
            DvrDeviceType.Ferrari,
            DvrDeviceType.M500,
            DvrDeviceType.M200
        };

        /// <summary>
        /// Runs before first use: loads libVLC from the "vlc" folder beside the executable and
        /// starts it with no interface, no user config, no video title and no subtitle file
        /// autodetection.
        /// </summary>
        static RetrieveRecordedEventHandler()
        {
            LibVlcManager.LoadLibVlc(Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule?.FileName), "vlc"));
            Vlc = new Vlc(new[] {"-I", "dummy", "--ignore-config", "--no-video-title", "--no-sub-autodetect-file"});
        }

        public RetrieveRecordedEventHandler(IFileSystem fileSystem)
        {
            // The file system is captured in the delegate, so every request handled by this
            // instance uses it.
            Handler = msg => CreateRecordedEvent(fileSystem, msg.RecordingEvent, msg.EventFilePath, msg.StreamInfos);
        }

        private RecordedEvent CreateRecordedEvent(
            IFileSystem fileSystem,
            RecordingEvent recordingEvent,
            string eventFilePath,
            IEnumerable<StreamInfo> streamInfos)
        {
            // The event file's directory is the root for both audit log searches and for
            // directoryUri.
            var directoryInfo = fileSystem.FileInfo.FromFileName(eventFilePath).Directory;

            var eventId = Reid.Create(recordingEvent.Id);
            var startTime = recordingEvent.StartTime;
            // Stop minus start; the value is negative if the stop time precedes the start time.
            var duration = recordingEvent.StopTime - recordingEvent.StartTime;

            var deviceId = DeviceId.From(recordingEvent.Info.VehicleId);
            var dvrDeviceType = DvrDeviceType.FromValue((int)recordingEvent.DvrType);

            var departmentId = DepartmentId.From(recordingEvent.Info.DepartmentId);
            var officerId = OfficerId.From(recordingEvent.Info.Officer.Id, departmentId);
            var officerName = OfficerName.From(recordingEvent.Info.Officer.Name);
            // The recording event carries no badge number or title, so empty values stand in.
            var badgeNumber = BadgeNumber.From(String.Empty);
            var officerTitle = OfficerTitle.Empty;
            var officer = Elx.Officer.From(officerId, officerName, badgeNumber, officerTitle);

            // Null-conditionals let an event without a tag list fall through to the Uncategorized
            // default below.
            var categoryTagItem = recordingEvent.EventTagList?.Items?.FirstOrDefault(x => x.FieldLabel == (string)EventTagKey.Category);
            var category = EventCategory.Create(categoryTagItem?.Answer ?? (string)EventCategory.Uncategorized);


            var directoryUri = Option<Uri>.Some(new Uri(directoryInfo.FullName));
            var eventFileUri = Option<Uri>.Some(new Uri(eventFilePath));

            var auditLogUri = GetAuditLogUri(directoryInfo, fileSystem, AuditLogFileFilter);
            var legacyAuditLogUri = GetAuditLogUri(directoryInfo, fileSystem, LegacyAuditLogFileFilter);
            var splitInformation = GetSplitInformation(recordingEvent);
            // A constant observable that emits true whether or not an audit log was found.
            var auditLogExists = Observable.Return(true);

            // ToList enumerates at once, so every stream folder is scanned, with any VLC parsing
            // done, before the event is returned.
            var streams = AddStreamsToEvent(fileSystem, recordingEvent, eventId, duration, dvrDeviceType, streamInfos)
                .ToList()
                .AsReadOnly();

            // The category tag is removed by reference, so only that exact item is dropped; other
            // tags with the same label remain.
            var eventTags = recordingEvent
                .EventTagList
                .Items
                .Where(tag => tag != categoryTagItem)
                .Select(tag => EventTagAnswer.From(EventTagKey.From(tag.FieldLabel), tag.Answer))
                .ToList()
                .AsReadOnly();

            return new RecordedEvent(
                eventId,
                startTime,
                duration,
                officer,
                category,
                deviceId,
                dvrDeviceType,
                directoryUri,
                eventFileUri,
                auditLogUri,
                legacyAuditLogUri,
                auditLogExists,
                splitInformation,
                streams,
                eventTags);
        }

        /// <summary>
        /// Builds one CameraStream per StreamInfo, in input order, from the files in that stream's
        /// folder.
        /// </summary>
        private IEnumerable<CameraStream> AddStreamsToEvent(
            IFileSystem fileSystem,
            RecordingEvent recordingEvent,
            Reid eventId,
            TimeSpan duration,
            DvrDeviceType dvrDeviceType,
            IEnumerable<StreamInfo> streamInfos)
        {
            var streams = new List<CameraStream>();

            foreach (var streamInfo in streamInfos)
            {
                var streamFolderInfo = fileSystem.DirectoryInfo.FromDirectoryName(streamInfo.StreamFolderPath);
                var streamNumber = StreamNumber.From(streamInfo.StreamNumber);
                var streamId = CameraStreamId.From(eventId, streamNumber);
                // Streams get the local-time start, while the event itself keeps
                // recordingEvent.StartTime unchanged.
                var startTime = recordingEvent.StartTime.ToLocalTime();

                // Empty string when no JSON file exists, which IsSyncDataPresent then reports as
                // absent.
                var syncDataFilePath = streamFolderInfo
                    .EnumerateFiles(SyncFileFilter)
                    .FirstOrDefault()?
                    .FullName ?? String.Empty;


                var subtitlesFileUri = GetSubtitlesFileUri(streamFolderInfo);
                var videoFileUri = GetVideoFileUri(streamFolderInfo);
                var thumbnailUri = GetThumbnailUri(fileSystem, streamInfo.ThumbnailFilePath);
                var audioChannel = GetAudioChannel(dvrDeviceType, streamInfo);
                var hasSyncData = HasSyncData.FromValue(IsSyncDataPresent(fileSystem, syncDataFilePath));
                // The sync URI is set only when the file's DataPresent flag is true, not merely
                // when the file exists.
                var syncDataFileUri = hasSyncData == HasSyncData.Yes
                    ? Option<Uri>.Some(new Uri(syncDataFilePath))
                    : Option<Uri>.None();

                var videoFormat = GetVideoFormat(videoFileUri);
                // A transport stream carries its own telemetry: without a subtitle file, the .vtt
                // beside the video is named here and generated from the video when first shown.
                if (!subtitlesFileUri.HasValue && videoFormat == VideoFormat.TransportStream)
                {
                    // For example, C:\ev\s1\video.ts gives C:\ev\s1\video.vtt; because this runs
                    // before HasSubtitles, that call returns true without parsing the video.
                    subtitlesFileUri = Option<Uri>.Some(new Uri(Path.ChangeExtension(videoFileUri.Value.LocalPath, ".vtt")));
                }
                var hasSubtitles = HasSubtitles(subtitlesFileUri, videoFileUri);

                streams.Add(new CameraStream(
                    streamId,
                    startTime,
                    duration,
                    hasSyncData,
                    videoFormat,
                    audioChannel,
                    streamInfo.AudioLeft,
                    streamInfo.AudioRight,
                    videoFileUri,
                    thumbnailUri,
                    syncDataFileUri,
                    subtitlesFileUri,
                    hasSubtitles));
            }

            return streams;
        }

        /// <summary>
        /// Answers from the file lookup first and falls back to a synchronous VLC parse of the
        /// video, looking for an embedded subtitle track; with no video it returns false.
        /// </summary>
        private bool HasSubtitles(Option<Uri> subtitlesFileUri, Option<Uri> videoFileUri)
        {
            if (subtitlesFileUri.HasValue)
            {
                return true;
            }

            if (!videoFileUri.HasValue)
            {
                return false;
            }

            // The media is disposed when the method returns, after its tracks are read.
            using var media = Vlc.CreateMediaFromLocation(videoFileUri.Value.ToHttpEncodeString());
            media.Parse();

            return media.GetTracks().Any(x => x is SubtitleTrack);
        }

        /// <summary>
        /// Only both sides equal to "none", in any case, mean no audio. For example, AudioLeft
        /// "None" and AudioRight "mic" on an M500 gives Stereo.
        /// </summary>
        private AudioChannels GetAudioChannel(
            DvrDeviceType deviceType,
            StreamInfo streamInfo)
        {
            if (String.Equals(streamInfo.AudioLeft, "none", StringComparison.OrdinalIgnoreCase) &&
                String.Equals(streamInfo.AudioRight, "none", StringComparison.OrdinalIgnoreCase))
            {
                return AudioChannels.None;
            }
            
            if (!MultiAudioTypes.Contains(deviceType))
            {
                return AudioChannels.Mono;
            }

            return AudioChannels.Stereo;
        }

        /// <summary>
        /// Unknown when no video file was found; otherwise the format is matched from the extension
        /// of the URI path.
        /// </summary>
        private static VideoFormat GetVideoFormat(Option<Uri> videoFileUri)
        {
            if (videoFileUri.IsEmpty)
            {
                return VideoFormat.Unknown;
            }

            return VideoFormat.MatchByExtension(videoFileUri.Value.AbsolutePath);
        }

        /// <summary>
        /// Looks only in the folder itself, not subfolders, and takes the first supported file in
        /// enumeration order.
        /// </summary>
        private static Option<Uri> GetSubtitlesFileUri(
            IDirectoryInfo streamFolderInfo)
        {
            return streamFolderInfo.EnumerateFiles()
                .Where(file => SupportedSubtitleTypes.Contains(file.Extension.ToLower()))
                .Select(file => new Uri(file.FullName, UriKind.Absolute))
                .FirstOrNone();
        }

        /// <summary>
        /// Unlike the stream lookups, this searches all subdirectories and takes the first match in
        /// enumeration order.
        /// </summary>
        private static Option<Uri> GetAuditLogUri(
            IDirectoryInfo rootDirectoryInfo,
            IFileSystem fileSystem,
            string auditLogFileFilter)
        {
            return fileSystem.Directory.EnumerateFiles(rootDirectoryInfo.FullName, auditLogFileFilter, SearchOption.AllDirectories)
                .Select(x => new Uri(x, UriKind.Absolute))
                .FirstOrNone();
        }

        /// <summary>
        /// Part and TotalParts are read before the group id is checked; an empty group id means the
        /// event is not split and yields None.
        /// </summary>
        private static Option<SplitInformation> GetSplitInformation(RecordingEvent recordingEvent)
        {
            var groupId = Reid.Create(recordingEvent.GroupId);
            var splitInformation = new SplitInformation(groupId, recordingEvent.Part.Value, recordingEvent.TotalParts.Value);

            return groupId.IsEmpty ? Option<SplitInformation>.None() : Option<SplitInformation>.Some(splitInformation);
        }

        private static Option<Uri> GetThumbnailUri(IFileSystem fileSystem, string thumbnailFilePath)
        {
            // The path is used as given and must be absolute; a null or empty path gives None.
            return !string.IsNullOrEmpty(thumbnailFilePath) ? Option<Uri>.Some(new Uri(thumbnailFilePath, UriKind.Absolute)) : Option<Uri>.None();

        }

        private static Option<Uri> GetVideoFileUri(IDirectoryInfo streamFolderInfo)
        {
            return streamFolderInfo
                .EnumerateFiles()
                .Where(file => SupportedVideoTypes.Contains(file.Extension.ToLower()))
                .Select(file => new Uri(file.FullName, UriKind.Absolute))
                .FirstOrNone();
        }

        /// <summary>
        /// Returns the JSON DataPresent flag. A blank path, a missing file or a missing token each
        /// give false.
        /// </summary>
        private static bool IsSyncDataPresent(IFileSystem fileSystem, string syncDataFilePath)
        {
            ILog logger = typeof(RetrieveRecordedEventHandler).Log();

            if (string.IsNullOrWhiteSpace(syncDataFilePath) ||
                !fileSystem.File.Exists(syncDataFilePath))
            {
                logger.Debug("Sync data file was not present.");
                return false;
            }

            // Both readers are disposed when the method returns.
            using var reader = fileSystem.File.OpenText(syncDataFilePath);
            using var jsonTextReader = new Newtonsoft.Json.JsonTextReader(reader);

            var jobject = Newtonsoft.Json.Linq.JObject.ReadFrom(jsonTextReader);
            var dataPresent = jobject?["DataPresent"];

            if (dataPresent == null)
            {
                logger.Debug("IsSyncDataPresent: DataPresent token was not present, so assuming false.");
                return false;
            }

            // Value<bool> converts the token, so a JSON string such as "true" also yields true.
            return dataPresent.Value<bool>();
        }
    }
}
