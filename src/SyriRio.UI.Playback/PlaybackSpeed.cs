/*
 * Defines the fixed set of playback speeds as an enumeration class, each pairing a display name
 * with a rate multiplier and the speed that follows it. GetNext cycles from Normal through Double,
 * FourTimes and EightTimes back to Normal. Half also leads to Normal but is never the next speed
 * of any entry.
 */
namespace SyriRio.UI.Playback {
    using System;
    using Headspring;

    public class PlaybackSpeed: Enumeration<PlaybackSpeed> {
        public static PlaybackSpeed Default => Normal;

        /// <summary>
        /// The next speed is held as a delegate because Half and Normal refer to fields that are
        /// initialized later; the lambda reads them only when GetNext is called.
        /// </summary>
        PlaybackSpeed(int value, string displayName, float speedRatio, Func<PlaybackSpeed> next): base(value, displayName) {
            _speedRatio = speedRatio;
            _next = next;
        }

        public float ToSpeedRatio() => _speedRatio;

        public PlaybackSpeed GetNext() => _next();

        public bool IsNormalSpeed => this == Normal;
        
        public static readonly PlaybackSpeed Half = new PlaybackSpeed(0, ".5x", .5f, () => Normal);
        public static readonly PlaybackSpeed Normal = new PlaybackSpeed(1, "1x", 1f, () => Double);
        public static readonly PlaybackSpeed Double = new PlaybackSpeed(2, "2x", 2f, () => FourTimes);
        public static readonly PlaybackSpeed FourTimes = new PlaybackSpeed(3, "4x", 4f, () => EightTimes);
        public static readonly PlaybackSpeed EightTimes = new PlaybackSpeed(4, "8x", 8f, () => Normal);

        readonly float _speedRatio;
        readonly Func<PlaybackSpeed> _next;
    }
}
