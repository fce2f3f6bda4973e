/*
 * Converts an MPEG transport stream into WebVTT text, reading it one 188-byte packet at a time.
 * Video-PID packets only record the first presentation time stamp found. Subtitle-PID packets,
 * from the first one that starts a payload, go to ParseSyriRioStream, which strips any adaptation
 * field and skips the PES header. VoxMetadata then fills the shared FrameContent, and a cue is
 * written through FrameGenerator only when a property changed. Cue times come from system-tick
 * differences relative to the first payload, and a lost sync byte is searched for within the next
 * two packets' worth of bytes.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace SyriRio.Subtitles
{
    public class VttGenerator : IVttGenerator
    {
        private readonly Lazy<IVoxMetadata> _voxMetadata;
        /// <summary>
        /// Set from the first video packet that starts a payload; while it is non-zero, video
        /// packets are not examined. It is not reset between calls on the same instance.
        /// </summary>
        private ulong _videoTimeOrigin;
        /// <summary>
        /// Tick of the first subtitle payload of the current call; each call starts a new
        /// FrameContent whose SystemTick is zero, which makes the first payload set it again.
        /// </summary>
        private long _startTick;

        public VttGenerator()
        {
            _voxMetadata = new Lazy<IVoxMetadata>(() => new VoxMetadata());
        }

        public unsafe string GenerateVttStringFrom(Stream source)
        {
            StringWriter result = new StringWriter();

            result.WriteLine("WEBVTT");
            result.WriteLine(string.Empty);

            // One packet buffer and one FrameContent serve the whole stream, so values a packet
            // leaves unset carry over into later cues.
            var buffer = new byte[PacketInfo.TS_PKT_SIZE];
            var startProcessing = false;
            var context = new FrameContent();

            // A read of fewer than 188 bytes near the end of the stream is not a whole packet, so
            // reading stops there.
            while (source.Read(buffer, 0, PacketInfo.TS_PKT_SIZE) == PacketInfo.TS_PKT_SIZE)
            {
                if (buffer[0] != PacketInfo.TS_SYNC_BYTE)
                {
                    // Position and Length are used on this path, so the stream must support
                    // seeking once a bad sync byte is met.
                    var position = source.Position;
                    this.Log().Debug("Invalid packet ID at {0}. Sync byte expected but read: 0x{1:x}", position, buffer[0]);
                    // On success the stream sits at the found sync byte and the loop reads the
                    // packet from there; otherwise the loop ends, without a warning if the stream
                    // is used up.
                    if (ReacquireSyncByte(source))
                    {
                        continue;
                    }
                    else if (source.Position == source.Length)
                    {
                        break;
                    }

                    this.Log().Warn("Failed to reacquire the sync byte. Generated VTT may be incomplete.");
                    break;
                }

                // calculate PID
                ushort pid = (ushort)(((buffer[1] & 0x1F) << 8) + (buffer[2] & 0xFF));

                // find the original time stamp

                if ((_videoTimeOrigin == 0) && (pid == PacketInfo.VID_PID))
                {
                    // deal with the video PID

                    if (IsSet(buffer[1], 0x40)/* 0x40 0100 0000 - payload_unit_start_indicator(being at start of packet) */)
                        // find start of media packet
                    {
                        // With both adaptation_field_control bits set, buffer[4] gives the
                        // adaptation field length and the PES header starts at index 5 plus that
                        // length; otherwise it is taken to start at index 4.
                        if (IsSet(buffer[3], 0x30)/* 0x30 0011 0000 - adaptation_field_ctrl=11  */ )
                        {
                            int adaptationOffset = (buffer[4]);

                            // An adaptation length of at most 174 leaves the 9 fixed PES header
                            // bytes inside the packet. The second check, skip + 14 ≤ 183, covers
                            // the PTS bytes 9–13 that GetPts reads.
                            if (adaptationOffset + 9 <= buffer.Length - 5)
                            {
                                fixed (byte* ptr = &buffer[5])
                                {
                                    uint skip = SkipPesHeader(ptr + adaptationOffset);
                                    skip += (uint)adaptationOffset;
                                    if (skip + 14 <= (uint)(buffer.Length - 5))
                                    {
                                        _videoTimeOrigin = GetPts(ptr + adaptationOffset);
                                        this.Log().Debug("Video time (adaptation) origin set to: {0}", _videoTimeOrigin);
                                    }
                                }
                            }
                        }
                        else
                        {
                            fixed (byte* ptr = &buffer[4])
                            {
                                SkipPesHeader(ptr);
                                _videoTimeOrigin = GetPts(ptr);
                                this.Log().Debug("Video time (non-adaptation) origin set to: {0}", _videoTimeOrigin);
                            }
                        }
                    }
                }
                else if (pid == PacketInfo.SUB_PID)
                {
                    // The PID is the low five bits of byte 1 and all of byte 2, so bytes 0x41 0x04
                    // give 0x104 with the 0x40 payload-start bit set.
                    if (IsSet(buffer[1], 0x40)/* payload_unit_start_indicator(being at start of packet) */ )
                    {
                        // From here on, every subtitle packet goes to ParseSyriRioStream, which
                        // itself ignores packets that do not start a payload.
                        startProcessing = true;
                    }

                    if (startProcessing)
                    {
                        ParseSyriRioStream(buffer, context, result);
                    }
                }
            }

            return result.ToString();
        }

        private IVoxMetadata VoxMetadata
        {
            get { return _voxMetadata.Value; }
        }

        /// <summary>
        /// Builds the 33-bit PTS from PES header bytes 9–13, dropping the marker bit at the low end
        /// of bytes 9, 11 and 13: 3+8+7+8+7 bits. Bytes 21 00 01 00 03 give 1.
        /// </summary>
        private unsafe static ulong GetPts(byte* buffer)
        {
            return (ulong)(buffer[9] >> 1 & 0x07) << 30 | (ulong)buffer[10] << 22 | (ulong)(buffer[11] >> 1) << 15 | (ulong)(buffer[12] << 7) | (ulong)(buffer[13] >> 1);
        }

        /// <summary>
        /// Returns false for stream ids whose PES packets carry data right after the 6-byte start
        /// code and length, with no flag or header-length bytes. SkipPesHeader then skips just
        /// those 6 bytes, and ParsePesHeader logs no flag fields for them.
        /// </summary>
        private static bool IsRelevantStreamId(byte streamId)
        {
            switch (streamId)
            {
                case HeaderInfo.PGRM_STREAM_MAP:
                case HeaderInfo.PADDING_STREAM:
                case HeaderInfo.PRIVATE_STREAM_2:
                case HeaderInfo.ECM_STREAM:
                case HeaderInfo.EMM_STREAM:
                case HeaderInfo.DSMCC_STREAM:
                case HeaderInfo.H222_TYPE_E_STREAM:
                case HeaderInfo.PGRM_STREAM_DIR:
                    return false;
            }

            return true;
        }

        private static bool IsSet(byte value, byte check)
        {
            return check == (value & check);
        }

        /// <summary>
        /// Removes whitespace after each &lt;...&gt; tag and appends two CRLFs, so a blank line
        /// ends the cue; text with no '&lt;' is otherwise unchanged.
        /// </summary>
        private static string Matroskatize(string subTitle)
        {
            return System.Text.RegularExpressions.Regex.Replace(subTitle, @"(<[^>]+>)\s*", "$1", System.Text.RegularExpressions.RegexOptions.Singleline) + "\r\n\r\n";
        }

        /// <summary>
        /// Only writes a trace of the header fields and keeps nothing; with flags 3 it reads up to
        /// byte 18 for the DTS.
        /// </summary>
        private unsafe void ParsePesHeader(byte* buffer)
        {
            var data = new System.Text.StringBuilder();
            byte streamId = buffer[3];
            int pts_dts_flags = (buffer[7] >> 6) & 0x003;

            data.AppendFormat("Packet start code prefix: 0x{0:x}{1:x}{2:x}\r\n", *buffer, buffer[1], buffer[2]);
            data.AppendFormat("Stream ID: 0x{0:x}\r\n", streamId);
            data.AppendFormat("PES Length: {0}\r\n", buffer[4] << 8 | buffer[5]);

            if (IsRelevantStreamId(streamId))
            {
                data.AppendFormat("PES scrambling ctrl : 0x{0:x}\r\n", (buffer[6] >> 4) & 0x3);
                data.AppendFormat("PES priority bit    : 0x{0:x}\r\n", (buffer[6] >> 3) & 0x1);
                data.AppendFormat("data align indicator: 0x{0:x}\r\n", (buffer[6] >> 2) & 0x1);
                data.AppendFormat("copyright bit       : 0x{0:x}\r\n", (buffer[6] >> 1) & 0x1);
                data.AppendFormat("original/copy bit   : 0x{0:x}\r\n", (buffer[6] & 0x1));
                data.AppendFormat("PTS_DTS flags       : 0x{0:x}\r\n", (buffer[7] >> 6) & 0x3);
                data.AppendFormat("ESCR flag           : 0x{0:x}\r\n", (buffer[7] >> 5) & 0x1);
                data.AppendFormat("ES rate flag        : 0x{0:x}\r\n", (buffer[7] >> 4) & 0x1);
                data.AppendFormat("DSM trick mode flag : 0x{0:x}\r\n", (buffer[7] >> 3) & 0x1);
                data.AppendFormat("add copy info flag  : 0x{0:x}\r\n", (buffer[7] >> 2) & 0x1);
                data.AppendFormat("PES CRC flag        : 0x{0:x}\r\n", (buffer[7] >> 1) & 0x1);
                data.AppendFormat("PES ext flag        : 0x{0:x}\r\n", (buffer[7] & 0x1));
                data.AppendFormat("header data length  : 0x{0:x}\r\n", buffer[8]);
            }

            if (pts_dts_flags == 2) // PTS only
            {
                var pts = GetPts(buffer);
                data.AppendFormat("PTS: {0}", pts);
            }
            else if (pts_dts_flags == 3) // PTS & DTS
            {
                var pts = GetPts(buffer);
                data.AppendFormat("PTS: {0}", pts);
                int dts = ((buffer[14] >> 1) & 0x7) << 30 | (buffer[15]) << 22 | ((buffer[16] >> 1)) << 15 | (buffer[17]) << 7 | ((buffer[18] >> 1));
                data.AppendFormat("DTS: {0}", dts);
            }

            this.Log().Trace(data.ToString());
        }

        /// <summary>
        /// A packet with an adaptation field is rebuilt without it and parsed again, so payloads
        /// are handled only in the second branch. That branch also requires the payload-start bit.
        /// </summary>
        private unsafe void ParseSyriRioStream(byte[] buffer, FrameContent content, TextWriter dest)
        {
            uint skip;
            if (IsSet(buffer[3], 0x30))
            {
                var adaptationOffset = buffer[4];
                if (adaptationOffset + 9 > buffer.Length - 5)
                {
                    return;
                }

                fixed (byte* ptr = &buffer[5])
                {
                    skip = SkipPesHeader(ptr + adaptationOffset);
                    skip += adaptationOffset;
                    if ((IsSet(buffer[1], 0x40) || skip >= 183) && adaptationOffset + 19 <= buffer.Length - 5)
                    {
                        ParsePesHeader(ptr + adaptationOffset);
                    }
                }

                // The payload after the adaptation field is read as that of a packet without one.
                var packet = new byte[PacketInfo.TS_PKT_SIZE];
                // Example: byte 3 of 0x35 becomes 0x15. With a 7-byte adaptation field, the 176
                // bytes from index 12 move to index 4, leaving the last 8 bytes zero, and the copy
                // then takes the payload-only branch.
                Buffer.BlockCopy(buffer, 0, packet, 0, 4);
                packet[3] = (byte)(buffer[3] & ~0x20);
                Buffer.BlockCopy(buffer, 5 + adaptationOffset, packet, 4, buffer.Length - 5 - adaptationOffset);
                ParseSyriRioStream(packet, content, dest);
            }
            else if ((((buffer[3] & 48) == 16)) && (IsSet(buffer[1], 0x40)))
            {
                fixed (byte* ptr = &buffer[4])
                {
                    if (IsSet(buffer[1], 0x40))
                    {
                        ParsePesHeader(ptr);
                    }

                    // Size of the PES header from index 4, e.g. a header data length of 5 gives
                    // 14, so metadata starts at packet index 18.
                    skip = SkipPesHeader(ptr);
                    if (skip >= 184)
                    {
                        this.Log().Warn("Skip value is too high: {0}", skip);
                        return;
                    }

                    // Holds the previous payload's tick; before the first payload of this call it
                    // is 0, which marks the start below.
                    long last = content.SystemTick;
                    var modified = false;
                    // Any PropertyChanged raised during ParseHeader marks the packet as changed.
                    // SystemTick and the plain auto-properties raise nothing, so a packet that
                    // only moves the tick writes no cue.
                    PropertyChangedEventHandler onChanged = (s, a) => modified = true;
                    ((INotifyPropertyChanged)content).PropertyChanged += onChanged;
                    // The metadata parser follows the length bytes found in the payload,
                    // so it works on a zero-filled copy large enough for any of them.
                    var payload = new byte[PacketInfo.TS_PKT_SIZE + 2 * (byte.MaxValue + 1)];
                    Buffer.BlockCopy(buffer, 4 + (int)skip, payload, 0, buffer.Length - 4 - (int)skip);
                    fixed (byte* pPayload = payload)
                    {
                        VoxMetadata.ParseHeader(pPayload, content);
                    }
                    ((INotifyPropertyChanged)content).PropertyChanged -= onChanged;

                    // With a first tick of 1000, last becomes 1 − 1000, so the first payload
                    // writes no cue. The second payload's cue then runs from 00:00:00.000 to
                    // 00:00:01.000.
                    if (last == 0)
                    {
                        _startTick = content.SystemTick;
                    }

                    last += 1 - _startTick;

                    // An unchanged packet leaves From where it is, so the next written cue starts
                    // at the end of the last one written.
                    if (!modified || last <= 0)
                    {
                        return;
                    }

                    // Each tick is half a second. For example a previous tick 4 past the start
                    // gives last 5, ending the cue at 3 seconds. The cue ends two ticks after the
                    // previous packet's tick: one tick after its own when packets come every tick.
                    content.To = TimeSpan.FromMilliseconds(last * 500 + 500);
                    var generator = new FrameGenerator();
                    dest.Write(Matroskatize(generator.TransformText(content)));

                    content.FrameNumber++;
                    content.From = content.To;
                }
            }
        }

        /// <summary>
        /// Reads up to 376 bytes starting after the bad packet and seeks to the first offset where
        /// the sync byte appears twice, 188 bytes apart; e.g. 0x47 at indexes 3 and 191 lands 3
        /// bytes past where the search began. Returns false at end of stream, on an empty read, or
        /// when no pair is found, leaving the stream after the bytes read.
        /// </summary>
        private static bool ReacquireSyncByte(Stream stream)
        {
            if (stream.Length == stream.Position)
            {
                return false;
            }

            var position = stream.Position;

            // We're bound to find a TS synced with at least 2
            // packets ahead.

            byte[] buffer = new byte[PacketInfo.TS_PKT_SIZE * 2];
            bool found = false;

            if (stream.Read(buffer, 0, buffer.Length) == 0)
            {
                return false;
            }

            for (int index = 0; index < buffer.Length - PacketInfo.TS_PKT_SIZE && !found; index++)
            {
                if (buffer[index] == PacketInfo.TS_SYNC_BYTE && buffer[index + PacketInfo.TS_PKT_SIZE] == PacketInfo.TS_SYNC_BYTE)
                {
                    found = true;
                    position += index;
                }
            }

            if (found)
            {
                stream.Position = position;
            }

            return found;
        }

        /// <summary>
        /// Returns 0 when the 00 00 01 start code is missing or the stream id is 0xB9 or below. Ids
        /// without the optional header give 6, and all others give 9 plus the header data length at
        /// byte 8.
        /// </summary>
        private static unsafe uint SkipPesHeader(byte* buffer)
        {
            var startCode = buffer[0] << 16 | buffer[1] << 8 | buffer[2];
            if (startCode != 0x01)
            {
                return 0;
            }

            byte streamId = buffer[3];

            if (streamId <= 0xb9)
            {
                return 0;
            }

            bool relevant = IsRelevantStreamId(streamId);
            if (!relevant)
            {
                return 6;
            }

            return (uint)(9 + buffer[8]);
        }
    }
}
