/*
 * Holds the mutable playback status of one player, such as its role, media state, volume, offsets,
 * drift and current time on the timeline, and renders it as text. ToString builds a multi-line
 * dump that lists every interval of the stream's timeline and marks the one active at
 * CurrentTimeInTimeline. CreateIntervalMessage gives a short status line for when a paused player
 * sits in a gap.
 */
namespace SyriRio.UI.Playback {
    using System;
    using System.Text;
    using Elx;
    using Extensions;
    using global::Humanizer;
    using SuccincT;
    using SuccincT.Options;

    public class PlaybackRuntimeInfo {
        /// <summary>
        /// The defaults are the left video role, no media state, stereo output, volume 100, zero
        /// offsets and an empty timeline for an empty stream id. PlayRate is not set here, so it
        /// stays 0 until assigned.
        /// </summary>
        public PlaybackRuntimeInfo() {
            Role = CameraPlaybackRole.LeftVideo;
            State = ObservableVideoPlayerMediaState.None;
            AudioChannel = Meta.Vlc.Interop.MediaPlayer.AudioOutputChannel.Stereo;
            Volume = 100;
            Length = TimeSpan.Zero;
            VlcOffset = TimeSpan.Zero;
            Drift = TimeSpan.Zero;
            CurrentTimeInTimeline = DateTime.MinValue;
            OverallDateTimeRange = DateTimeRange.Empty;
            TargetOffsetIntoVideo = TimeSpan.Zero;
            StreamTimeline = TimelineStream.Empty(CameraStreamId.Empty);
        }

        public override string ToString() {
            var sb = new StringBuilder();
            // An empty stream id shows as "Not Selected" instead of the id's own text.
            var streamId = StreamTimeline.StreamId.IsEmpty ? "Not Selected" : $"{StreamTimeline.StreamId}";
            sb.AppendLine($"{streamId}");
            sb.AppendLine($"{Role}");
            sb.AppendLine($"{State}");
            sb.AppendLine($"Audio Channel: {AudioChannel}");
            sb.AppendLine($"Volume: {Volume}");
            sb.AppendLine($"Length: {Length.FormatPreciselyForDisplay()}");
            sb.AppendLine($"VLC: {VlcOffset.FormatPreciselyForDisplay()}");
            sb.AppendLine($"Target: {TargetOffsetIntoVideo.FormatPreciselyForDisplay()}");
            // The "0000" format rounds to whole milliseconds and pads to four digits, so 42.7 ms
            // prints as "0043ms" and -12 ms prints as "-0012ms".
            sb.AppendLine($"Drift: {Drift.TotalMilliseconds:0000}ms");
            sb.AppendLine($"PlayRate: {PlayRate}x");
            var activeInterval = StreamTimeline.GetActiveInterval(CurrentTimeInTimeline);
            foreach (var interval in StreamTimeline.Intervals) {
                // Intervals are compared by equality with the active one, which gets a "=> "
                // prefix on its line.
                if (activeInterval.HasValue && interval == activeInterval.Value) {
                    sb.Append($"=> ");
                }
                var header = interval.IsGap ? "GAP" : "INT";
                // Start times are shown relative to the stream's total range, so an interval
                // beginning at TotalRange.Start shows zero.
                var offset = interval.Range.Start - StreamTimeline.TotalRange.Start;
                sb.AppendLine($"{header}: Start: {offset.FormatForDisplay()} Duration: {interval.Range.Duration.FormatForDisplay()} Offset: {interval.VideoOffset.FormatForDisplay()}");
            }
            return sb.ToString();
        }

        public string CreateIntervalMessage() {
            var currentGap = StreamTimeline.GetActiveInterval(CurrentTimeInTimeline, TimelineIntervalType.Gap);
            var nextInterval = StreamTimeline.GetNextInterval(CurrentTimeInTimeline, TimelineIntervalType.Playable);
            // A player with no media state counts as paused for both messages.
            var isPaused = State.IsOneOf(ObservableVideoPlayerMediaState.Paused, ObservableVideoPlayerMediaState.None);
            // The wait runs from the current time to the start of the next playable interval, and
            // is zero when there is none. For example, at 10:00:00 with the next interval at
            // 10:00:05 it is 5 seconds, and Humanizer words it as "5 seconds".
            var durationUntil = nextInterval.ValueOrDefault(x => x.Range.Start - CurrentTimeInTimeline, TimeSpan.Zero);
            var isGreaterThanASecond = durationUntil > TimeSpan.FromSeconds(1);
            // A notice needs all four conditions. A wait of exactly one second or less gives no
            // message, so a countdown does not show just as playback resumes.
            var shouldNotify = currentGap.HasValue && nextInterval.HasValue && isPaused && isGreaterThanASecond;
            // Sitting in a gap with no later playable interval while paused counts as the end of
            // the stream.
            var isEnded = currentGap.HasValue && nextInterval.IsEmpty && isPaused;
            if (shouldNotify) {
                return $"Next interval starts in {durationUntil.Humanize()}";
            }

            if (isEnded) {
                return "Ended";
            }

            // In every other case, including any time the player is playing, the message is empty.
            return string.Empty;
        }

        public TimelineStream StreamTimeline { get; set; }
        public CameraPlaybackRole Role { get; set; }
        public ObservableVideoPlayerMediaState State { get; set; }
        public double Volume { get; set; }
        public Meta.Vlc.Interop.MediaPlayer.AudioOutputChannel AudioChannel { get; set; }
        public TimeSpan VlcOffset { get; set; }
        public TimeSpan Drift { get; set; }
        public DateTime CurrentTimeInTimeline { get; set; }
        public DateTimeRange OverallDateTimeRange { get; set; }
        public TimeSpan TargetOffsetIntoVideo { get; set; }
        public float PlayRate { get; set; }
        public TimeSpan Length { get; set; }
    }


}
