/*
 * Holds two classes on either side of the subtitle file. VoxMetadata decodes the binary metadata
 * header from a subtitle packet into a FrameContent, reading fixed big-endian fields for the tick,
 * visibility and lock state, then a chain of length-prefixed text fields, then fixed speed fields,
 * with the visibility flags deciding which values are stored. VttEntry is the read-back form of
 * one cue, filled by Json.NET from FrameGenerator's JSON and by OverlayGenerator's timing, and it
 * derives labelled speed strings and a trigger line with colour override tags.
 */
namespace SyriRio.Elx.Subtitles
{
    using System;
    using System.Text;

    using Newtonsoft.Json;

    using SyriRio.Elx.Core;

    internal class VoxMetadata : IVoxMetadata
    {
		private static readonly char[] BadCharacter = new[] { '@', '"', '\'' };
		private string _speedUnit;

		unsafe void IVoxMetadata.ParseHeader(byte* buffer, FrameContent content)
		{
			this._speedUnit = "MPH";

			// Bytes 2 to 5 form a big-endian tick: 00 00 01 2C gives 300.
			var systemTick = (UInt32)buffer[2] << 24 |
					(UInt32)buffer[3] << 16 |
					(UInt32)buffer[4] << 8 |
					(UInt32)buffer[5];

			var visibility =
				 (UInt32)buffer[34] << 24 |
				 (UInt32)buffer[35] << 16 |
				 (UInt32)buffer[36] << 8 |
				 (UInt32)buffer[37];

			var lockState =
				 (UInt32)buffer[38] << 24 |
				 (UInt32)buffer[39] << 16 |
				 (UInt32)buffer[40] << 8 |
				 (UInt32)buffer[41];

			content.SystemTick = systemTick;

			// Returning here leaves content with only SystemTick updated, which raises no change
			// event, so VttGenerator writes no cue for such a packet and earlier values stay in
			// place.
			if (visibility == 0)
			{
				this.Log().Debug("Visibility is zero for system tick {0}. No content will be generated.", systemTick);
				return;
			}

			this.Log().Trace("M flags: 0x{0:x}\r\nVisibility: 0x{1:x}\r\nSystem Tick: {2}\r\nLock: {3}",
				 *buffer, visibility, systemTick, lockState == DisplayInfo.FASTEST ? "Fastest" : (lockState == DisplayInfo.LOCKED ? "Locked" : "N/A"));

			content.Aux = DisplayInfo.IsDisplayBitSet(visibility, DisplayInfo.SHOW_AUX);
			content.Bookmark = DisplayInfo.IsDisplayBitSet(visibility, DisplayInfo.SHOW_BOOKM);
			content.Brakes = DisplayInfo.IsDisplayBitSet(visibility, DisplayInfo.SHOW_BRAKES);
			content.CrashDetect = DisplayInfo.IsDisplayBitSet(visibility, DisplayInfo.SHOW_CRASH);
			content.Lights = DisplayInfo.IsDisplayBitSet(visibility, DisplayInfo.SHOW_LIGHTS);
			content.Mic = DisplayInfo.IsDisplayBitSet(visibility, DisplayInfo.SHOW_MICS);
			content.Siren = DisplayInfo.IsDisplayBitSet(visibility, DisplayInfo.SHOW_SIREN);

			// Candidate offsets of the date's length byte, tried in this order.
			int[] specificEventTimeOffsets = { 52, 50 };
			// dataLen counts bytes from offset 30, so a field is read only while its length byte
			// lies before offset 30 + dataLen; with dataLen 40, the length byte at 52 (22 bytes
			// in) qualifies.
			byte dataLen = buffer[30];
			byte* pDataStart = buffer + 30;
			// A hidden date is stepped over like the other fields, from its length byte at offset 52.
			byte* pStart = buffer + specificEventTimeOffsets[0] + 1 + buffer[specificEventTimeOffsets[0]];
			if (DisplayInfo.IsDisplayBitSet(visibility, DisplayInfo.SHOW_TIME))
			{
				bool found = false;
				byte size;
				for (int i = 0; i < specificEventTimeOffsets.Length; ++i)
				{
					pStart = buffer + specificEventTimeOffsets[i];
					if (pStart - pDataStart < dataLen)
					{
						size = *pStart++;
						found = EventDateTimeScout(pStart, size, out string eventDateTime);
						if (found)
						{
							content.DateTime = eventDateTime;
							// After a match pStart moves past the date text onto the GPS length
							// byte.
							pStart = pStart + size; // point to next variable length data
							break;
						}
					}
				}

				// When neither candidate holds a parsable date, pStart stays just past the length
				// byte at 50 (or at 50 itself if that lies beyond dataLen), and the following
				// fields are read from there.
				if (!found)
				{
					this.Log().Debug("VoxMetadata - No DateTime was found. Resulting VTT might be misaligned.");
				}
			}

			// Each field below consumes its length byte and data whether or not its flag is set,
			// keeping the following fields aligned.
			if (pStart - pDataStart < dataLen)
			{
				int size = *pStart++;
				if (DisplayInfo.IsDisplayBitSet(visibility, DisplayInfo.SHOW_GPS))
				{
					content.Gps = GetGps(pStart, size);
				}
				pStart = pStart + size; // point to next variable length data
			}

			if (pStart - pDataStart < dataLen)
			{
				int size = *pStart++;
				if (DisplayInfo.IsDisplayBitSet(visibility, DisplayInfo.SHOW_OFFICER))
				{
					content.OfficerName = GetVariableLengthString(pStart, size);
				}
				pStart = pStart + size; // point to next variable length data
			}

			if (pStart - pDataStart < dataLen)
			{
				int size = *pStart++;
				if (DisplayInfo.IsDisplayBitSet(visibility, DisplayInfo.SHOW_VEHICLE))
				{
					content.Vehicle = GetVariableLengthString(pStart, size);
				}
				else if (DisplayInfo.IsDisplayBitSet(visibility, DisplayInfo.SHOW_UNIT))
				{
					content.Vehicle = GetVariableLengthString(pStart, size);
				}
				pStart = pStart + size; // point to next variable length data
			}

			if (pStart - pDataStart < dataLen)
			{
				int size = *pStart++;
				if (DisplayInfo.IsDisplayBitSet(visibility, DisplayInfo.SHOW_DEPARTMENT))
				{
					content.DepartmentName = GetVariableLengthString(pStart, size);
				}
			}

			// GPS speed takes precedence: when shown, it becomes the patrol speed and the radar,
			// fast-lock and HasRadar values are not touched, keeping whatever an earlier packet
			// stored.
			if (DisplayInfo.IsDisplayBitSet(visibility, DisplayInfo.SHOW_GPS_SPEED))
			{
				content.PatrolSpeed = GetSpeed(buffer, DataIndex.GPS_SPEED);
				content.PatrolSpeedUnit = this._speedUnit;
			}
			else
			{
				content.PatrolSpeed = content.PatrolSpeedUnit = string.Empty;
				if (DisplayInfo.IsDisplayBitSet(visibility, DisplayInfo.SHOW_FST_LCK_SPEED))
				{
					content.FastLockSpeed = GetSpeed(buffer, DataIndex.FST_LCK_SPEED);

					/* No sense in displaying text should one be blank */
					content.HasRadar = !string.IsNullOrEmpty(content.FastLockSpeed);
					content.RadarSpeed = string.Empty;
				}
				else
				{
					content.FastLockSpeed = string.Empty;
					content.HasRadar = false;
				}

				if (DisplayInfo.IsDisplayBitSet(visibility, DisplayInfo.SHOW_TGT_SPEED))
				{
					content.RadarSpeed = GetSpeed(buffer, DataIndex.TGT_SPEED);
					if (!string.IsNullOrEmpty(content.RadarSpeed))
					{
						content.RadarSpeedUnit = this._speedUnit;
						content.HasRadar = true;
					}
				}
				else
				{
					content.RadarSpeed = content.RadarSpeedUnit = string.Empty;
				}

				if (DisplayInfo.IsDisplayBitSet(visibility, DisplayInfo.SHOW_PATROL_SPEED))
				{
					content.PatrolSpeed = GetSpeed(buffer, DataIndex.PATROL_SPEED);
					if (!string.IsNullOrEmpty(content.PatrolSpeed))
					{
						content.PatrolSpeedUnit = this._speedUnit;
					}
				}
				else
				{
					content.PatrolSpeed = content.PatrolSpeedUnit = string.Empty;
				}
			}
		}

		/// <summary>
		/// Reads dataLen bytes as ASCII text and accepts it only if DateTime.TryParse succeeds
		/// under the current culture; the text, not the parsed value, is returned.
		/// </summary>
		private static unsafe bool EventDateTimeScout(byte* pStart, int dataLen, out string eventDateTime)
		{
			eventDateTime = string.Empty;

			var found = false;
			var val = GetVariableLengthString(pStart, dataLen);

			if (DateTime.TryParse(val, out _))
			{
				eventDateTime = val;
				found = true;
			}

			return found;
		}

        /// <summary>
        /// Reads a big-endian 16-bit value at offset; anything above 0x8000 gives an empty string,
        /// while 0x8000 itself passes. GPS speed is scaled by 0.115, so raw 600 becomes 69. The
        /// "###" format writes nothing for zero, so a zero speed also comes back empty, which the
        /// caller treats as no value.
        /// </summary>
        private static unsafe string GetSpeed(byte* p, int offset, bool isMph = true)
        {
			var rawValue = ((p[offset] & 0xff) << 8) | (p[offset + 1] & 0xff);

			if (rawValue > 0x8000)
				return string.Empty;

			var value = (double)rawValue;
			if (offset == DataIndex.GPS_SPEED)
				value = value * 115 / 1000.0;

			if (!isMph)
				value *= 1.60934;

			return value.ToString("###");
        }

		private static unsafe string GetGps(byte* p, int dataLen)
		{
			string[] tokens = GetVariableLengthString(p, dataLen).Split(BadCharacter, StringSplitOptions.RemoveEmptyEntries);
			return string.Join(string.Empty, tokens);
		}

		/// <summary>
		/// dataLen comes from a single length byte, so it fits the 255-byte scratch array; ASCII
		/// decoding turns bytes above 0x7F into '?'.
		/// </summary>
		private static unsafe string GetVariableLengthString(byte* p, int dataLen)
		{
			byte[] buffer = new byte[byte.MaxValue];
			System.Runtime.InteropServices.Marshal.Copy(new IntPtr(p), buffer, 0, dataLen);
			return Encoding.ASCII.GetString(buffer, 0, dataLen);
		}
	}

    /// <summary>
    /// Properties without JsonProperty are matched to FrameGenerator's keys by Json.NET's
    /// case-insensitive name matching, so "patrolSpeed" fills PatrolSpeed and "department" fills
    /// Department, while keys with no property, such as "aux", "bookmark" and "crash", are skipped.
    /// The radar target, fastest and locked speeds have no key in that output, so deserialization
    /// leaves them null.
    /// </summary>
    public class VttEntry
    {
        /// <summary>
        /// Enabled precedes and Disabled follows the label of a trigger that is on.
        /// </summary>
        private const string Enabled = @"{\c&H4AC866&}";
        private const string Disabled = @"{\c&HFFFFFF&}";

        [JsonProperty("eventDate")]
        public string DateTime { get; set; }

        [JsonProperty("gpsCoordinates")]
        public string Gps { get; set; }

        public bool HasGps { get { return !string.IsNullOrWhiteSpace(this.Gps); } }

		public bool HasSpeed
		{
			get
			{
				return !string.IsNullOrWhiteSpace(this.RadarSpeedDisplay)
					|| !string.IsNullOrWhiteSpace(this.LockSpeedDisplay)
					|| !string.IsNullOrWhiteSpace(this.PatrolSpeedDisplay);
			}
		}

		public string PatrolSpeed { get; set; }
		public string RadarSpeed { get; set; }
		public string FastLockSpeed { get; set; }
		public string RadarTargetSpeed { get; set; }
		public string RadarFastestSpeed { get; set; }
		public string RadarLockedSpeed { get; set; }
		public string SpeedUnit { get; set; }

		public string Department { get; set; }
		public string Officer { get; set; }
		public string Vehicle { get; set; }

		public bool Siren { get; set; }
		public bool Mic { get; set; }
		public bool Brakes { get; set; }
		public bool Lights { get; set; }

		public string Timeframe { get; set; }
		public TimeSpan Start { get; set; }
		public TimeSpan Finish { get; set; }

		public string PatrolSpeedDisplay { get { return this.CalculateSpeed(this.PatrolSpeed, "Patrol:", this.SpeedUnit); } }

		/// <summary>
		/// Prefers RadarTargetSpeed, falls back to RadarSpeed, and is empty when both are; both use
		/// the "Target:" label.
		/// </summary>
		public string RadarSpeedDisplay
		{
			get
			{
				return string.IsNullOrEmpty(this.RadarTargetSpeed)
					? !string.IsNullOrEmpty(this.RadarSpeed)
						? this.CalculateSpeed(this.RadarSpeed, "Target:", this.SpeedUnit)
						: string.Empty
					: this.CalculateSpeed(this.RadarTargetSpeed, "Target:", this.SpeedUnit);
			}
		}

		/// <summary>
		/// Locked speed wins over fastest, which wins over fast-lock: RadarLockedSpeed "" and
		/// RadarFastestSpeed "52" give "Fastest: 52" plus the unit.
		/// </summary>
		public string LockSpeedDisplay
		{
			get
			{
				return string.IsNullOrEmpty(this.RadarLockedSpeed)
					? string.IsNullOrEmpty(this.RadarFastestSpeed) ? this.CalculateSpeed(this.FastLockSpeed, "Fast Lock:", this.SpeedUnit) : this.CalculateSpeed(this.RadarFastestSpeed, "Fastest:", this.SpeedUnit)
					: this.CalculateSpeed(this.RadarLockedSpeed, "Locked:", this.SpeedUnit);
			}
		}


		/// <summary>
		/// Empty or null speed gives an empty string; "--" is shown without a unit ("Target: --"),
		/// and "45" with "MPH" gives "Target: 45 MPH".
		/// </summary>
		private string CalculateSpeed(string speed, string title, string speedUnit)
		{
			if (string.IsNullOrEmpty(speed))
			{
				return string.Empty;
			}

			return speed == "--"
				? $"{title} {speed}"
				: $"{title} {speed} {speedUnit}";
		}

		/// <summary>
		/// Lists the three labels in mic, brakes, lights order, wrapping only the active ones in
		/// tags: Mic alone on gives "{\c&amp;H4AC866&amp;}[mic]{\c&amp;HFFFFFF&amp;} [brakes]
		/// [lights]".
		/// </summary>
		public string Triggers
		{
			get
			{
				return string.Format("{0} {1} {2}", this.MicVal, this.BrakeVal, this.LightVal);
			}
		}
		private string BrakeVal { get { return (this.Brakes ? Enabled : string.Empty) + "[brakes]" + (this.Brakes ? Disabled : string.Empty); } }

		private string LightVal { get { return (this.Lights ? Enabled : string.Empty) + "[lights]" + (this.Lights ? Disabled : string.Empty); } }

		private string MicVal { get { return (this.Mic ? Enabled : string.Empty) + "[mic]" + (this.Mic ? Disabled : string.Empty); } }
	}
}
