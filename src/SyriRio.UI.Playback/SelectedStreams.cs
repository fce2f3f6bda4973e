/*
 * Classes here describe which camera streams feed a playback view: one left video, one right video
 * and one audio selection, each with a shared Empty instance meaning nothing is selected. The From
 * factories build a selection from a CameraStream, or from an existing video selection. They fall
 * back to Empty on a null stream or an empty input. SelectedStreams bundles the three selections
 * and offers filtered lists and comparisons. PlaybackState wraps that bundle with mode, media
 * state, time, subtitles, volume, speed, date range and debug info in one snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;
using SyriRio.Elx;
using SuccincT.Options;

namespace SyriRio.UI.Playback
{


    public static class StreamSelectionExtensions
    {
        /// <summary>
        /// Tests the runtime type against each of the three selection classes and compares with
        /// that class's own Empty, so a selection counts as empty only against the sentinel of its
        /// own kind.
        /// </summary>
        public static bool IsEmpty(this IStreamSelection streamSelection)
        {
            if (streamSelection is LeftVideoSelection) {
                return streamSelection as LeftVideoSelection == LeftVideoSelection.Empty;
            }

            if (streamSelection is RightVideoSelection) {
                return streamSelection as RightVideoSelection == RightVideoSelection.Empty;
            }

            if (streamSelection is AudioStreamSelection) {
                return streamSelection as AudioStreamSelection == AudioStreamSelection.Empty;
            }

            // Reached for any other IStreamSelection implementation and for a null argument,
            // because every is test fails on null; neither is ever reported as empty.
            return false;
        }
    }

    public class LeftVideoSelection : ValueObject<LeftVideoSelection>, IVideoStreamSelection
    {
        /// <summary>
        /// Sentinel for no left video: empty id, no URIs, no sync data and no subtitles. ToString
        /// and IsEmpty both test against it.
        /// </summary>
        public static readonly LeftVideoSelection Empty = new LeftVideoSelection(CameraStreamId.Empty, 
            Option<Uri>.None(), Option<Uri>.None(), HasSyncData.No, false);

        /// <summary>
        /// Private, so instances come only from the From factories or Empty.
        /// </summary>
        private LeftVideoSelection(CameraStreamId streamId, Option<Uri> streamUri, Option<Uri> subtitlesUri, 
            HasSyncData hasSyncData, bool hasSubtitles)
        {
            StreamId = streamId;
            StreamUri = streamUri;
            SubtitlesUri = subtitlesUri;
            HasSyncData = hasSyncData;
            HasSubtitles = hasSubtitles;
        }

        public static LeftVideoSelection From(CameraStream stream)
        {
            // A null stream yields Empty instead of throwing, so a possibly missing stream can be
            // passed straight through.
            if (stream != null) {
                return new LeftVideoSelection(stream.StreamId, stream.VideoUri, stream.SubtitlesPath, 
                    stream.HasSyncData, stream.HasSubtitles);
            }

            return Empty;
        }

        /// <summary>
        /// Copies every field of another video selection, which lets a right selection be moved to
        /// the left side; an empty input of either side maps to this class's Empty.
        /// </summary>
        public static LeftVideoSelection From(IVideoStreamSelection streamSelection)
        {
            if (streamSelection.IsEmpty()) {
                return Empty;
            }

            return new LeftVideoSelection(streamSelection.StreamId, streamSelection.StreamUri,
                streamSelection.SubtitlesUri, streamSelection.HasSyncData, streamSelection.HasSubtitles);
        }

        public override string ToString()
        {
            // Prints "None" for Empty, otherwise only the stream id, so selections of one stream
            // with different URIs print alike.
            return this == Empty ? "None" : String.Format("{0}", StreamId);
        }

        protected override bool EqualsCore(LeftVideoSelection other)
        {
            // Only the stream id decides equality; URIs, sync flag and subtitle data are ignored,
            // so a selection rebuilt from the same stream with a changed URI is still equal.
            return StreamId == other.StreamId;
        }

        protected override int GetHashCodeCore()
        {
            // Hashes the id alone, matching EqualsCore so that equal selections get equal hashes.
            return StreamId.GetHashCode() ^ 397;
        }



        /// <summary>
        /// Taken from the CameraStream or copied from another selection; of these, only StreamId
        /// takes part in equality.
        /// </summary>
        public CameraStreamId StreamId { get; }
        public Option<Uri> StreamUri { get;  }
        public Option<Uri> SubtitlesUri { get; }
        public HasSyncData HasSyncData { get; }
        public bool HasSubtitles { get; }
    }



    public class RightVideoSelection : ValueObject<RightVideoSelection>, IVideoStreamSelection
    {
        /// <summary>
        /// Sentinel for no right video, built with the same empty values as the left one.
        /// </summary>
        public static readonly RightVideoSelection Empty = new RightVideoSelection(CameraStreamId.Empty, 
            Option<Uri>.None(), Option<Uri>.None(), HasSyncData.No, false);

        private RightVideoSelection(CameraStreamId streamId, Option<Uri> streamUri, Option<Uri> subtitlesUri, 
            HasSyncData hasSyncData, bool hasSubtitles)
        {
            StreamId = streamId;
            StreamUri = streamUri;
            SubtitlesUri = subtitlesUri;
            HasSyncData = hasSyncData;
            HasSubtitles = hasSubtitles;
        }

        public static RightVideoSelection From(CameraStream stream)
        {
            // As on the left side, a null stream gives Empty.
            if (stream != null) {
                return new RightVideoSelection(stream.StreamId, stream.VideoUri, stream.SubtitlesPath, 
                    stream.HasSyncData, stream.HasSubtitles);
            }

            return Empty;
        }

        /// <summary>
        /// Mirror of LeftVideoSelection.From, turning a left selection into a right one.
        /// </summary>
        public static RightVideoSelection From(IVideoStreamSelection streamSelection)
        {
            if (streamSelection.IsEmpty()) {
                return Empty;
            }

            return new RightVideoSelection(streamSelection.StreamId, streamSelection.StreamUri,
                streamSelection.SubtitlesUri, streamSelection.HasSyncData, streamSelection.HasSubtitles);
        }

        public override string ToString()
        {
            return this == Empty ? "None" : String.Format("{0}", StreamId);
        }

        protected override bool EqualsCore(RightVideoSelection other)
        {
            // Same id-only rule as the left side, so URIs and subtitle data do not affect
            // equality.
            return StreamId == other.StreamId;
        }

        protected override int GetHashCodeCore()
        {
            return StreamId.GetHashCode() ^ 397;
        }

        public CameraStreamId StreamId { get; }
        public Option<Uri> StreamUri { get;  }
        public Option<Uri> SubtitlesUri { get; set; }
        public HasSyncData HasSyncData { get; }
        public bool HasSubtitles { get; }
    }



    public class AudioStreamSelection : ValueObject<AudioStreamSelection>, IStreamSelection
    {
        /// <summary>
        /// Empty audio carries Stereo as its channel alongside the empty id and no URI.
        /// </summary>
        public static readonly AudioStreamSelection Empty = new AudioStreamSelection(MediaAudioChannel.Stereo, 
            CameraStreamId.Empty, Option<Uri>.None(), HasSyncData.No);

        private AudioStreamSelection(MediaAudioChannel audioChannel, CameraStreamId streamId, Option<Uri> streamUri, HasSyncData hasSyncData)
        {
            AudioChannel = audioChannel;
            StreamId = streamId;
            StreamUri = streamUri;
            HasSyncData = hasSyncData;
        }

        /// <summary>
        /// Pairs the given channel with the stream's id, URI and sync flag; a null stream gives
        /// Empty whatever channel is passed.
        /// </summary>
        public static AudioStreamSelection From(MediaAudioChannel audioChannel, CameraStream stream)
        {
            if (stream != null) {
                // The audio URI is the stream's VideoUri, so a camera's audio and video share one
                // source.
                return new AudioStreamSelection(audioChannel, stream.StreamId, stream.VideoUri, stream.HasSyncData);
            }

            return Empty;
        }

        public override string ToString()
        {
            return this == Empty ? "None" : String.Format("{0}", StreamId);
        }

        protected override bool EqualsCore(AudioStreamSelection other)
        {
            // Unlike video, the channel is part of equality: the same stream with Stereo and with
            // another channel value are different selections.
            return StreamId == other.StreamId && AudioChannel == other.AudioChannel;
        }

        protected override int GetHashCodeCore()
        {
            // Id and channel hashes are combined, consistent with EqualsCore using both.
            return StreamId.GetHashCode() ^ AudioChannel.GetHashCode() ^ 397;
        }
        
        public MediaAudioChannel AudioChannel { get; }
        public CameraStreamId StreamId { get; }
        public Option<Uri> StreamUri { get; }
        public HasSyncData HasSyncData { get; }
    }



    public class SelectedStreams : ValueObject<SelectedStreams>
    {
        /// <summary>
        /// All three parts are their own Empty sentinels; ToString prints "Empty" for this
        /// instance.
        /// </summary>
        public static readonly SelectedStreams Empty = new SelectedStreams(
            LeftVideoSelection.Empty, RightVideoSelection.Empty, AudioStreamSelection.Empty);


        public SelectedStreams(LeftVideoSelection leftVideo, RightVideoSelection rightVideo,
            AudioStreamSelection audio)
        {
            LeftVideo = leftVideo;
            RightVideo = rightVideo;
            Audio = audio;
        }


        /// <summary>
        /// Compares stream ids only, ignoring channel and URIs. Example: left A, right B and audio
        /// B gives true, while audio C gives false.
        /// </summary>
        public bool DoesAudioMatchLeftOrRight()
        {
            return (Audio.StreamId == LeftVideo.StreamId || Audio.StreamId == RightVideo.StreamId);
        }

        public override string ToString()
        {
            return (this == Empty) ? "Empty" : String.Format("Left: {0}  Right: {1}  Audio: {2}", LeftVideo, 
                RightVideo, Audio); 
        }

        protected override bool EqualsCore(SelectedStreams other)
        {
            // Uses each part's own equality, so the video sides match by id and the audio by id
            // and channel.
            return LeftVideo == other.LeftVideo 
                && RightVideo == other.RightVideo 
                && Audio == other.Audio;
        }

        protected override int GetHashCodeCore()
        {
            return LeftVideo.GetHashCode() ^ RightVideo.GetHashCode() ^ Audio.GetHashCode() ^ 397;
        }
        public LeftVideoSelection LeftVideo { get;  }
        public RightVideoSelection RightVideo { get;  }
        public AudioStreamSelection Audio { get;}

        /// <summary>
        /// Yields the non-empty parts in left, right, audio order. Where is lazy, so the check runs
        /// on enumeration. Example: only left and audio set gives two items.
        /// </summary>
        public IEnumerable<IStreamSelection> GetSelectedStreams()
        {
            return new IStreamSelection[] {LeftVideo, RightVideo, Audio}.Where(x => !x.IsEmpty());
        }

        public IEnumerable<IStreamSelection> GetSelectedVideoStreams()
        {
            // Same filter over the two video sides, giving zero, one or two items.
            return new IStreamSelection[] { LeftVideo, RightVideo }.Where(x => !x.IsEmpty());
        }

        /// <summary>
        /// Checks each side separately, so swapped sides differ: left A and right B against left B
        /// and right A returns false. Audio is not considered.
        /// </summary>
        public bool HasSameVideoSelection(SelectedStreams other)
        {
            //We're pairsing up LeftVideo with RightVideo...so if they have the same left and right ids, they're the same!
            if (LeftVideo.StreamId == other.LeftVideo.StreamId && RightVideo.StreamId == other.RightVideo.StreamId) {
                return true;
            }
            return false;
        }
    }



    public class PlaybackState
    {
        /// <summary>
        /// Starting snapshot: no streams, single mode, paused at zero, subtitles hidden, volume 0,
        /// default speed, empty date range and debug info hidden.
        /// </summary>
        public static readonly PlaybackState Empty = new PlaybackState(SelectedStreams.Empty,PlaybackMode.Single, 
            MediaPlaybackState.Paused, TimeSpan.Zero, StreamSubtitles.Hidden, 0, PlaybackSpeed.Default,
            DateTimeRange.Empty, ViewPortDebugInfo.Hidden);


        /// <summary>
        /// Properties are get-only, so any change to playback means building a new PlaybackState.
        /// </summary>
        public PlaybackState(SelectedStreams selectedStreams, 
           PlaybackMode playbackMode, MediaPlaybackState mediaPlaybackState, 
           TimeSpan time,  StreamSubtitles subtitles, int volume, PlaybackSpeed speed,
            DateTimeRange dateTimeRange, ViewPortDebugInfo debugInfo)
        {
            SelectedStreams = selectedStreams;
            PlaybackMode = playbackMode;
            MediaPlaybackState = mediaPlaybackState;
            Time = time;
            Subtitles = subtitles;
            Volume = volume;
            Speed = speed;
            DateTimeRange = dateTimeRange;
            DebugInfo = debugInfo;
        }


        public override string ToString()
        {
            // Starts with GetHashCode, which this class does not override, so the bracketed number
            // is an object-identity hash, not one based on content.
            return $" [{GetHashCode()}] [{SelectedStreams}] [{PlaybackMode}] [{MediaPlaybackState}] [{Time}] [{DateTimeRange}] [{Volume}] [{Speed}] [{DebugInfo}]";
        }



        //Selected Streams
        public SelectedStreams SelectedStreams { get; }
    
        //Mode
        public PlaybackMode PlaybackMode { get; }

        //Media
        public MediaPlaybackState MediaPlaybackState { get; }

        //Current time
        public TimeSpan Time { get; }

        //Subtitles
        public StreamSubtitles Subtitles { get; }

        //Volume
        public int Volume { get; }

        public PlaybackSpeed Speed { get; }

        public DateTimeRange DateTimeRange { get; }

        public ViewPortDebugInfo DebugInfo { get; }

    }
}
