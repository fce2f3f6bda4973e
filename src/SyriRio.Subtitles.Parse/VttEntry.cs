/*
 * Holds one cue's JSON-mapped telemetry and derives overlay text from it. The speed label prefers
 * patrol speed over radar speed. In the trigger line, each active flag's label is wrapped in
 * colour override tags.
 */
using System;
using Newtonsoft.Json;

namespace SyriRio.Subtitles.Parse
{
    public class VttEntry
    {
        /// <summary>
        /// Written around an active trigger's label, so only that label takes the Enabled colour
        /// and the following text returns to the Disabled colour.
        /// </summary>
        private const string Enabled = "{\\c&H4AC866&}";
        private const string Disabled = "{\\c&HFFFFFF&}";

        [JsonProperty("eventDate")]
        public string DateTime { get; set; }

        [JsonProperty("gpsCoordinates")]
        public string Gps { get; set; }

        public bool HasGps => !System.String.IsNullOrWhiteSpace(Gps);

        /// <summary>
        /// False when neither patrol nor radar speed is set, since Speed is then empty.
        /// </summary>
        public bool HasSpeed => !System.String.IsNullOrWhiteSpace(Speed);
        /// <summary>
        /// Without attributes these bind to JSON keys of the same name, matched case-insensitively
        /// by Newtonsoft by default.
        /// </summary>
        public string PatrolSpeed { get; set; }
        public string RadarSpeed { get; set; }
        public string FastLockSpeed { get; set; }

        public string SpeedUnit { get; set; }
        public string Department { get; set; }
        public string Officer { get; set; }
        public string Vehicle { get; set; }

        public bool Siren { get; set; }
        public bool Mic { get; set; }
        public bool Brakes { get; set; }
        public bool Lights { get; set; }

        /// <summary>
        /// Set by OverlayGenerator after deserializing, replacing any JSON value.
        /// </summary>
        public string Timeframe { get; set; }
        public TimeSpan Start { get; set; }
        public TimeSpan Finish { get; set; }

        public string Speed
        {
            get
            {
                // Patrol speed wins: PatrolSpeed "45" with RadarSpeed "50" gives "GPS 45". "Target
                // 50" appears only when PatrolSpeed is null or empty, and the result is empty when
                // both are unset.
                if (!string.IsNullOrEmpty(PatrolSpeed))
                {
                    return $"GPS {PatrolSpeed}";
                }

                return string.IsNullOrEmpty(RadarSpeed) ? String.Empty : $"Target {RadarSpeed}";
            }
        }

        /// <summary>
        /// Labels stay in mic, brakes, lights order. With only Brakes true this gives "[mic]
        /// {\c&amp;H4AC866&amp;}[brakes]{\c&amp;HFFFFFF&amp;} [lights]".
        /// </summary>
        public string Triggers => $"{MicVal} {BrakeVal} {LightVal}";

        private string BrakeVal => $"{(Brakes ? Enabled : string.Empty)}[brakes]{(Brakes ? Disabled : string.Empty)}";

        private string LightVal => $"{(Lights ? Enabled : string.Empty)}[lights]{(Lights ? Disabled : string.Empty)}";

        private string MicVal => $"{(Mic ? Enabled : String.Empty)}[mic]{(Mic ? Disabled : String.Empty)}";
    }
}
