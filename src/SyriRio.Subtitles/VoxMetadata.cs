/*
 * Decodes the metadata record at the start of a subtitle payload into a FrameContent. Fixed
 * big-endian fields come first: the system tick at bytes 2–5, the visibility word at 34–37, the
 * lock state at 38–41 and speeds at the DataIndex offsets. A run of length-prefixed ASCII strings
 * (date, GPS, officer, vehicle, department) follows, bounded by the length byte at offset 30. The
 * visibility word chooses which fields reach the FrameContent, and hidden strings are still
 * stepped over so the ones after them stay aligned. VttGenerator creates one instance lazily and
 * calls ParseHeader per subtitle packet with a zero-padded payload copy.
 */
namespace SyriRio.Subtitles
{
    using System;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Text;

    // The classes in here "own" raw memory. Take care!
    interface IVoxMetadata
    {
        unsafe void ParseHeader(byte* buffer, FrameContent content);
    }

    class VoxMetadata : IVoxMetadata
    {
        private string _speedUnit;
        /// <summary>
        /// Fixed en-US culture with user overrides off, so the date check in EventDateTimeScout
        /// does not depend on the machine's regional settings.
        /// </summary>
        static private CultureInfo tsFileCulture = new CultureInfo("en-US", false);

        unsafe void IVoxMetadata.ParseHeader(byte* buffer, FrameContent content)
        {
            // Reset on every call and applied to every speed this method fills.
            _speedUnit = "MPH";
            // Big-endian words, e.g. bytes 34–37 of 00 00 06 00 give visibility 0x0600, which
            // turns Brakes (0x0200) and Siren (0x0400) on below.
            uint system_tick = (uint)(buffer[2] << 24 | buffer[3] << 16 | buffer[4] << 8 | buffer[5]);
            uint visibility = (uint)(buffer[34] << 24 | buffer[35] << 16 | buffer[36] << 8 | buffer[37]);
            uint lock_state = (uint)(buffer[38] << 24 | buffer[39] << 16 | buffer[40] << 8 | buffer[41]);

            // Stored before the visibility check, so even a payload that sets nothing else moves
            // the tick that VttGenerator measures cue times from.
            content.SystemTick = system_tick;

            // With visibility zero, no notifying setter runs, so VttGenerator sees no property
            // change and writes no cue for this packet.
            if (visibility == 0)
            {
                this.Log().Debug("Visibility is zero for system tick {0}. No content will be generated.", system_tick);
                return;
            }

            this.Log().Trace(
                "M flags: 0x{0:x}\r\nVisibility: 0x{1:x}\r\nSystem Tick: {2}\r\nLock: {3}",
                *buffer,
                visibility,
                system_tick,
                lock_state == DisplayInfo.FASTEST ? "Fastest" : (lock_state == DisplayInfo.LOCKED) ? "Locked" : "N/A");

            content.Aux = DisplayInfo.IsDisplayBitSet(visibility, DisplayInfo.SHOW_AUX);
            content.Bookmark = DisplayInfo.IsDisplayBitSet(visibility, DisplayInfo.SHOW_BOOKM);
            content.Brakes = DisplayInfo.IsDisplayBitSet(visibility, DisplayInfo.SHOW_BRAKES);
            content.CrashDetect = DisplayInfo.IsDisplayBitSet(visibility, DisplayInfo.SHOW_CRASH);
            content.Lights = DisplayInfo.IsDisplayBitSet(visibility, DisplayInfo.SHOW_LIGHTS);
            content.Mic = DisplayInfo.IsDisplayBitSet(visibility, DisplayInfo.SHOW_MICS);
            content.Siren = DisplayInfo.IsDisplayBitSet(visibility, DisplayInfo.SHOW_SIREN);

            // The date is tried at offset 52 and then at 50. dataLen counts bytes from the length
            // byte at offset 30, and each field below is read only while its length byte lies
            // within that span, e.g. dataLen 40 admits length bytes up to offset 69.
            int[] specificEventTimeOffsets = new int[] { 52, 50 };
            byte dataLen = *(buffer + 30);
            byte* pStart = buffer + 30;

            // A hidden date is stepped over like the other fields, from its length byte at offset 52.
            byte* p = buffer + specificEventTimeOffsets[0] + 1 + buffer[specificEventTimeOffsets[0]];
            if (DisplayInfo.IsDisplayBitSet(visibility, DisplayInfo.SHOW_TIME))
            {
                bool eventTimeParsed = false;
                // If neither offset holds a parsable date, p is left just past the length byte at
                // 50, or at 50 itself when that byte is out of range, and the GPS length is read
                // from there.
                foreach (var eventTimeOffset in specificEventTimeOffsets)
                {
                    p = buffer + eventTimeOffset;
                    if (p - pStart < dataLen)
                    {
                        int date_time_len = *p++;
                        string eventDateTime;
                        eventTimeParsed = EventDateTimeScout(p, date_time_len, out eventDateTime);
                        if (eventTimeParsed)
                        {
                            content.DateTime = eventDateTime;
                            p += date_time_len;
                            break;
                        }
                    }
                }

                if (!eventTimeParsed)
                {
                    this.Log().Debug("VoxMetadata - No DateTime was found. Resulting VTT might be misaligned.");
                }
            }

            // Each string is a length byte followed by that many ASCII bytes; p moves past it
            // whether or not the field is shown.
            if (p - pStart < dataLen)
            {
                int gps_len = *p++;
                if (DisplayInfo.IsDisplayBitSet(visibility, DisplayInfo.SHOW_GPS))
                {
                    content.Gps = GetGps(p, gps_len);
                }

                p += gps_len;
            }

            if (p - pStart < dataLen)
            {
                int officer_len = *p++;
                if (DisplayInfo.IsDisplayBitSet(visibility, DisplayInfo.SHOW_OFFICER))
                {
                    content.OfficerName = GetVariableLengthString(p, officer_len);
                }

                p += officer_len;
            }

            if (p - pStart < dataLen)
            {
                int vehicle_len = *p++;
                if (DisplayInfo.IsDisplayBitSet(visibility, DisplayInfo.SHOW_VEHICLE))
                {
                    content.Vehicle = GetVariableLengthString(p, vehicle_len);
                }
                else if (DisplayInfo.IsDisplayBitSet(visibility, DisplayInfo.SHOW_UNIT))
                {
                    content.Vehicle = GetVariableLengthString(p, vehicle_len);
                }

                p += vehicle_len;
            }

            // Department is the last string, so p is not advanced past it.
            if (p - pStart < dataLen)
            {
                int department_len = *p++;
                if (DisplayInfo.IsDisplayBitSet(visibility, DisplayInfo.SHOW_DEPARTMENT))
                {
                    content.DepartmentName = GetVariableLengthString(p, department_len);
                }
            }

            // With GPS speed shown, the radar branch below is skipped, so FastLockSpeed,
            // RadarSpeed, RadarSpeedUnit and HasRadar keep whatever an earlier packet set.
            if (DisplayInfo.IsDisplayBitSet(visibility, DisplayInfo.SHOW_GPS_SPEED))
            {
                content.PatrolSpeed = GetSpeed(buffer, DataIndex.GPS_SPEED);
                content.PatrolSpeedUnit = _speedUnit;
            }
            else
            {
                content.PatrolSpeed = content.PatrolSpeedUnit = string.Empty;
                if (DisplayInfo.IsDisplayBitSet(visibility, DisplayInfo.SHOW_FST_LCK_SPEED))
                {
                    content.FastLockSpeed = GetSpeed(buffer, DataIndex.FST_LCK_SPEED);
                    // HasRadar is cleared below when fast lock is hidden, and the target speed can
                    // set it again.
                    content.HasRadar = !string.IsNullOrEmpty(content.FastLockSpeed);
                    content.RadarSpeed = string.Empty;
                }
                else
                {
                    content.FastLockSpeed = string.Empty;
                    content.HasRadar = false;
                }

                // Example: fast lock hidden and a target speed of "35" leave HasRadar true; both
                // hidden leave it false.
                if (DisplayInfo.IsDisplayBitSet(visibility, DisplayInfo.SHOW_TGT_SPEED))
                {
                    content.RadarSpeed = GetSpeed(buffer, DataIndex.TGT_SPEED);
                    if (!string.IsNullOrEmpty(content.RadarSpeed))
                    {
                        content.RadarSpeedUnit = _speedUnit;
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
                        content.PatrolSpeedUnit = _speedUnit;
                    }
                }
                else
                {
                    content.PatrolSpeed = content.PatrolSpeedUnit = string.Empty;
                }
            }
        }

        /// <summary>
        /// Reads dataLen bytes as ASCII and accepts them only if DateTime.TryParse succeeds under
        /// en-US; the text itself, not a reformatted value, is what goes into DateTime.
        /// </summary>
        private static unsafe bool EventDateTimeScout(byte* pStart, int dataLen, out string eventDateTime)
        {
            eventDateTime = string.Empty;

            //
            // If date and time are located at the beginning of the GPS section skip the GPS string
            //
            string dateAndTime = GetVariableLengthString(pStart, dataLen);

            if (DateTime.TryParse(dateAndTime, tsFileCulture, DateTimeStyles.AssumeLocal, out _))
            {
                eventDateTime = dateAndTime;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads a big-endian 16-bit value at offset; raw values above 32768 give an empty string.
        /// GPS speed is scaled by 115/1000, so raw 400 gives 46. The "###" format has no required
        /// digits, so a 0, or anything that rounds to 0, also comes back empty, and callers treat
        /// that as no speed.
        /// </summary>
        private static unsafe string GetSpeed(byte* p, int offset, bool isMph = true)
        {
            double val = ((p[offset] & 0xFF) << 8) + (p[offset + 1] & 0xff);

            if (val > 32768)
            {
                return string.Empty;
            }

            if (offset == DataIndex.GPS_SPEED)
            {
                val = val * 115 / 1000;
            }

            if (!isMph)
            {
                val *= 1.60934;
            }

            return val.ToString("###");
        }

        /// <summary>
        /// GetGps deletes these characters by splitting on them and joining the pieces with
        /// nothing, e.g. a"b@c becomes abc. This keeps a quote mark out of the quoted
        /// gpsCoordinates value that FrameGenerator writes.
        /// </summary>
        static readonly char[] BadCharacter = new char[] { '@', '"', '\'' };
        private static unsafe string GetGps(byte* p, int dataLen)
        {
            string[] pieces = GetVariableLengthString(p, dataLen).Split(BadCharacter, StringSplitOptions.RemoveEmptyEntries);

            return string.Join(string.Empty, pieces);
        }

        /// <summary>
        /// The 255-byte array holds any length that a single length byte can give.
        /// </summary>
        private static unsafe string GetVariableLengthString(byte* p, int dataLen)
        {
            byte[] buffer = new byte[byte.MaxValue];
            Marshal.Copy((IntPtr)p, buffer, 0, dataLen);
            return Encoding.ASCII.GetString(buffer, 0, dataLen);
        }
    }
}
