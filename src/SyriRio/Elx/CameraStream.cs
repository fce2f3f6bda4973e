using System;
using SuccincT.Options;

namespace SyriRio.Elx
{
    /// <summary>
    /// Class that represents where the paths are to both a camera stream's video file and optionally its synchronized
    /// data as well.
    /// </summary>
    public class CameraStream : IEquatable<CameraStream>, IComparable<CameraStream>
    {
        public CameraStreamId StreamId { get; }

        /// <summary>
        /// The "stream number" which identifies the "kind" of stream that is.
        /// </summary>
        public StreamNumber StreamNumber { get; }

        public DateTime StartTime { get; }

        /// <summary>
        /// The duration of the video.
        /// </summary>
        public TimeSpan Duration { get; }

        /// <summary>
        /// The fully-qualified path to the actual video/recording. This might not have been assigned/set yet if the
        /// camera stream is still being downloaded.
        /// </summary>
        public Option<Uri> VideoUri { get; }

        public Option<Uri> ThumbnailUri { get; }

        /// <summary>
        /// The path to the synchronized (to the video) data, if it exists.
        /// </summary>
        public Option<Uri> SyncDataPath { get; }

        /// <summary>the path to the subtitles, if they exist.</summary>
        public Option<Uri> SubtitlesPath { get; }

        public HasSyncData HasSyncData { get; }

        /// <summary>
        /// What format is the video stored in (This is a guess made by the collector application).
        /// </summary>
        public VideoFormat VideoFormat { get; }

        /// <summary>
        /// What format is the audio stored in (This is a guess made by the collector application).
        /// </summary>
        public AudioChannels AudioChannels { get; }

        /// <summary>
        /// Friendly name of the audio left channel
        /// </summary>
        public string AudioLeftChannelName { get; }

        /// <summary>
        /// Friendly name of the audio right channel
        /// </summary>
        public string AudioRightChannelName { get; }

        /// <summary>
        /// Does the stream contain audio
        /// </summary>
        public bool HasAudioData => AudioChannels != AudioChannels.None;

        /// <summary>
        /// Does the stream contain subtitles
        /// </summary>
        public bool HasSubtitles { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        public CameraStream(CameraStreamId streamId, DateTime startTime, TimeSpan duration, HasSyncData hasSyncData, 
                            VideoFormat videoFormat, AudioChannels audioChannels, string audioLeftChannelName, string audioRightChannelName, 
                            Option<Uri> videoPath, Option<Uri> thumbnailPath, Option<Uri> syncDataPath, Option<Uri> subtitlesPath, bool hasSubtitles)
        {
            // Absent locations must be passed as an empty Option, not null. The channel names are
            // not checked and may be null.
            if (streamId == null)       throw new ArgumentNullException(nameof(streamId));
            if (videoPath == null)      throw new ArgumentNullException(nameof(videoPath));
            if (thumbnailPath == null)  throw new ArgumentNullException(nameof(thumbnailPath));
            if (syncDataPath == null)   throw new ArgumentNullException(nameof(syncDataPath));
            if (subtitlesPath == null)  throw new ArgumentNullException(nameof(subtitlesPath));


            AudioLeftChannelName    = audioLeftChannelName;
            AudioRightChannelName   = audioRightChannelName;

            StreamId        = streamId;
            // Copied from the id so equality, ordering and hashing can read it directly.
            StreamNumber    = streamId.StreamNumber;
            StartTime       = startTime;
            Duration        = duration;
            VideoUri        = videoPath;
            SyncDataPath    = syncDataPath;
            SubtitlesPath   = subtitlesPath;
            ThumbnailUri    = thumbnailPath;

            HasSyncData     = hasSyncData;
            // A null format becomes Unknown, so VideoFormat is never null afterwards.
            VideoFormat     = videoFormat ?? SyriRio.Elx.VideoFormat.Unknown;
            AudioChannels   = audioChannels;
            HasSubtitles    = hasSubtitles;
        }

        #region Basic Operators and Comparers...

        /// <inheritdoc /> 
        public bool Equals(CameraStream other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;

            // Equality uses only stream kind, start time, duration and video location. StreamId,
            // thumbnail, sync data, subtitles, audio and format are ignored, so GetHashCode must
            // hash exactly these four fields.
            return Equals(StreamNumber, other.StreamNumber) &&
                   StartTime.Equals(other.StartTime) &&
                   Duration.Equals(other.Duration) &&
                   Equals(VideoUri, other.VideoUri);
        }

        /// <inheritdoc /> 
        public int CompareTo(CameraStream other)
        {
            // A null stream sorts before any instance.
            if (ReferenceEquals(null, other)) return 1;
            if (ReferenceEquals(this, other)) return 0;

            // When the locations compare equal, the order falls to the stream kind, so streams are
            // sorted by location first and kind second.
            if (VideoUri == other.VideoUri) return StreamNumber.CompareTo(other.StreamNumber);

            // Streams without a video location sort before streams that have one.
            if (VideoUri.HasValue && !other.VideoUri.HasValue) return 1;
            if (!VideoUri.HasValue && other.VideoUri.HasValue) return -1;

            // Both locations are compared as strings with an ordinal comparison, so the order does
            // not depend on the current culture.
            return string.Compare(VideoUri.Value.ToString(), other.VideoUri.Value.ToString(), StringComparison.Ordinal);
        }

        /// <inheritdoc /> 
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact same type, so a subclass instance never equals a base instance
            // and equality stays symmetric.
            if (obj.GetType() != GetType()) return false;
            return Equals((CameraStream)obj);
        }

        /// <inheritdoc /> 
        public override int GetHashCode()
        {
            // Lets the multiply overflow and wrap instead of throwing in checked builds.
            unchecked
            {
                int hashCode = StreamNumber?.GetHashCode() ?? 0;
                hashCode = (hashCode * 397) ^ StartTime.GetHashCode();
                hashCode = (hashCode * 397) ^ Duration.GetHashCode();
                hashCode = (hashCode * 397) ^ (VideoUri?.GetHashCode() ?? 0);
                return hashCode;
            }
        }

        /// <inheritdoc /> 
        public static bool operator ==(CameraStream left, CameraStream right)
        {
            // The static Equals handles null on either side, so two null streams are equal.
            return Equals(left, right);
        }

        /// <inheritdoc /> 
        public static bool operator !=(CameraStream left, CameraStream right)
        {
            return !Equals(left, right);
        }

        #endregion Basic Operators and Comparers...
    }
}
