/*
 * Converts an MPEG transport stream into WEBVTT text of JSON cues. Create reads 188-byte packets,
 * resynchronises when a sync byte is missing, records the first video PTS, and from the first
 * subtitle packet that starts a payload onward hands subtitle packets to ParseSyriRioStream. That
 * method strips any adaptation field, skips the PES header, copies the metadata into a zero-padded
 * buffer for VoxMetadata, and writes a cue only when the parse changed a notifying property of the
 * single FrameContent kept across the whole stream. Cue times come from the metadata's system tick
 * at 500 ms per tick, counted from the first parsed tick.
 */
namespace SyriRio.Elx.Subtitles
{
	using System;
	using System.ComponentModel;
	using System.IO;
	using System.Text;
	using System.Text.RegularExpressions;

	using SyriRio.Elx.Core;

	public class VttGenerator : IVttGenerator
	{
		// Metadata fields are located through single-byte lengths that start at offset 30,
		// so every read made while parsing them stays within this many bytes.
		private const int MetadataBufferSize = 31 + 2 * (byte.MaxValue + 1);

		private readonly Lazy<IVoxMetadata> _voxMetadata;
		/// <summary>
		/// Zero means no video PTS has been seen yet; the first one found is kept.
		/// </summary>
		private ulong _videoTimeOrigin;
		/// <summary>
		/// Tick of the first parsed metadata, the zero point for every cue time.
		/// </summary>
		private long _startTick;

		public VttGenerator()
		{
			this._voxMetadata = new Lazy<IVoxMetadata>(() => new VoxMetadata());
		}

		public unsafe string Create(Stream source)
		{
			var dest = new StringWriter();
			// One FrameContent serves the whole stream, so its timing and field values carry from
			// cue to cue.
			var content = new FrameContent();

			// Write VTT header to start with.
			dest.WriteLine("WEBVTT");
			dest.WriteLine(string.Empty);

			byte[] buffer = new byte[PacketInfo.TS_PKT_SIZE];
			bool initialized = false;

			// A short final read is not a whole packet, so reading stops there.
			while (source.Read(buffer, 0, PacketInfo.TS_PKT_SIZE) == PacketInfo.TS_PKT_SIZE)
			{
				if (buffer[0] != PacketInfo.TS_SYNC_BYTE)
				{
					this.Log().Debug("Invalid packet ID at {0}. Sync byte expected but read: 0x{1:x}", source.Position, buffer[0]);

					// On success the stream sits at a sync byte and the next loop pass rereads a
					// whole packet from there.
					if (ReacquireSyncByte(source))
					{
						continue;
					}

					if (source.Position == source.Length) {
						break;
					}

					this.Log().Warn("Failed to reacquire the sync byte. Generated VTT may be incomplete.");
					break;
				}

				// 13-bit PID from the low 5 bits of byte 1 and all of byte 2: bytes 0x41 0x04 give
				// 0x104, the subtitle PID, with the start bit 0x40 also set.
				int pid = ((buffer[1] & 0x1F) << 8) | (buffer[2] & 0xFF);

				// Only the first video packet that starts a PES payload sets the origin.
				if (this._videoTimeOrigin == 0 && pid == PacketInfo.VID_PID && IsSet(buffer[1], 0x40))
				{
					// PUSI bit set.
					if (IsSet(buffer[3], 0x30)) /* adaptive_field_control - adaptive TS header with payload */
					{
						// Adaptive header. Skip past the adaptation field
						byte field_length = buffer[4];
						if (5 + field_length + 9 <= PacketInfo.TS_PKT_SIZE)
						{
							fixed (byte* b = &buffer[5])
							{
								uint skip = SkipPesHeader(b + field_length);
								skip += field_length;
								if (5 + skip + 14 <= PacketInfo.TS_PKT_SIZE)
								{
									this._videoTimeOrigin = GetPts(b + field_length);

									this.Log().Debug("Video time (adaptation) origin set to: {0}", this._videoTimeOrigin);
								}
							}
						}
					}
					else
					{
						/*  normal TS header without adaptive field */
						fixed (byte* b = &buffer[4])
						{
							SkipPesHeader(b);
							this._videoTimeOrigin = GetPts(b);
							
							this.Log().Debug("Video time (non-adaptation) origin set to: {0}", this._videoTimeOrigin);
						}
					}
				}
				else if (pid == PacketInfo.SUB_PID)
				{
					// The first subtitle packet with the start bit set enables parsing; earlier
					// subtitle packets are ignored and later ones are all passed on.
					if (IsSet(buffer[1], 0x40))
					{
						initialized = true;
					}
					if (initialized)
						ParseSyriRioStream(buffer, content, dest);
				}
			}

			return dest.ToString();
		}

		private IVoxMetadata VoxMetadata
		{
			get { return this._voxMetadata.Value; }
		}

		/// <summary>
		/// 33-bit PTS from PES header bytes 9 to 13, dropping the marker bits with shifts; values
		/// count 90 kHz clock ticks.
		/// </summary>
		private static unsafe ulong GetPts(byte* buffer)
		{
			return ((ulong)((buffer[9] >> 1) & 0x7) << 30) |
				   ((ulong)(buffer[10]) << 22) |
				   ((ulong)(buffer[11] >> 1) << 15) |
				   (uint)((buffer[12] << 7)) |
				   (uint)(buffer[13] >> 1);
		}

		/// <summary>
		/// Returns false for stream ids whose PES packets have no optional header after the length
		/// field, per the MPEG-2 systems standard.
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
				case HeaderInfo.DSMCC_STREAM:	/* digital storage media ctrl cmds */
				case HeaderInfo.H222_TYPE_E_STREAM:
				case HeaderInfo.PGRM_STREAM_DIR:
					return false;

				default:
					return true;
			}
		}

        /// <summary>
        /// Every bit in check must be set, so 0x30 means adaptation field and payload both present.
        /// </summary>
        private static bool IsSet(byte value, byte check)
        {
			return check == (value & check);
        }

		/// <summary>
		/// Drops whitespace that follows any tag-like "&lt;...&gt;" and appends a blank line, which
		/// ends the cue in the VTT text.
		/// </summary>
		private static string Matroskatize(string subTitle)
		{
			return Regex.Replace(subTitle, @"(<[^>]+>)\s*", "$1", RegexOptions.Singleline) + "\r\n\r\n";
		}

		/// <summary>
		/// Only builds a trace log of the PES header fields; it changes no state.
		/// </summary>
		private unsafe void ParsePesHeader(byte* buffer)
		{
			StringBuilder sb = new StringBuilder();
			byte stream_id = buffer[3];

			sb.AppendFormat("Packet start code prefix: 0x{0:x}{1:x}{2:x}\r\n", *buffer, buffer[1], buffer[2]);
			sb.AppendFormat("Stream ID: 0x{0:x}\r\n", stream_id);
			sb.AppendFormat("PES Length: {0}\r\n", (buffer[4] << 8) | buffer[5]);

			/*  according to the spec (13818-1), all fields below are invalid for stream ids listed above */
			if (IsRelevantStreamId(stream_id))
			{
				sb.AppendFormat("PES scrambling ctrl : 0x{0:x}\r\n", (buffer[6] >> 4) & 0x3);
				sb.AppendFormat("PES priority bit    : 0x{0:x}\r\n", (buffer[6] >> 3) & 0x1);
				sb.AppendFormat("data align indicator: 0x{0:x}\r\n", (buffer[6] >> 2) & 0x1);
				sb.AppendFormat("copyright bit       : 0x{0:x}\r\n", (buffer[6] >> 1) & 0x1);
				sb.AppendFormat("original/copy bit   : 0x{0:x}\r\n", (buffer[6]) & 0x1);
				sb.AppendFormat("PTS_DTS flags       : 0x{0:x}\r\n", (buffer[7] >> 6) & 0x3);
				sb.AppendFormat("ESCR flag           : 0x{0:x}\r\n", (buffer[7] >> 5) & 0x1);
				sb.AppendFormat("ES rate flag        : 0x{0:x}\r\n", (buffer[7] >> 4) & 0x1);
				sb.AppendFormat("DSM trick mode flag : 0x{0:x}\r\n", (buffer[7] >> 3) & 0x1);
				sb.AppendFormat("add copy info flag  : 0x{0:x}\r\n", (buffer[7] >> 2) & 0x1);
				sb.AppendFormat("PES CRC flag        : 0x{0:x}\r\n", (buffer[7] >> 1) & 0x1);
				sb.AppendFormat("PES ext flag        : 0x{0:x}\r\n", (buffer[7]) & 0x1);
				sb.AppendFormat("header data length  : 0x{0:x}\r\n", buffer[8]);
			}

			byte pts_dts = (byte)((buffer[7] >> 6) & 0x3);
			// PTS_DTS_flags 2 means PTS only and 3 means PTS followed by DTS at bytes 14 to 18.
			if (pts_dts == 0x2)
			{
				ulong pts = GetPts(buffer);
				sb.AppendFormat("PTS: {0}", pts);
			}
			else if (pts_dts == 0x03)
			{
				// pts
				ulong pts = GetPts(buffer);
				sb.AppendFormat("PTS: {0}", pts);

				// dts
				int dts = ((buffer[14] >> 1) & 0x7) << 30 |
						   (buffer[15]) << 22 |
						   (buffer[16] >> 1) << 15 |
						   (buffer[17]) << 7 |
						   ((buffer[18] >> 1));
				sb.AppendFormat("DTS: {0}", dts);
			}

			this.Log().Trace(sb.ToString());
		}

		private unsafe void ParseSyriRioStream(byte[] buffer, FrameContent content, TextWriter dest)
		{
			if (IsSet(buffer[3], 0x30)) /* adaptive_field_control - adaptive TS header with payload */
			{
				uint skip;
				byte field_length = buffer[4];
				// Needs the adaptation field plus 19 bytes of PES header before parsing; otherwise
				// the packet is dropped.
				if (5 + field_length + 19 > PacketInfo.TS_PKT_SIZE)
				{
					return;
				}
				fixed (byte* b = &buffer[5])
				{
					skip = SkipPesHeader(b + field_length);
					skip += field_length;

					if (IsSet(buffer[1], 0x40) || skip >= 183) /* payload_unit_start_indicator */
					{
						ParsePesHeader(b + field_length);
					}
				}

				// The payload after the adaptation field is read as that of a packet without one.
				var packet = new byte[PacketInfo.TS_PKT_SIZE];
				// The copy keeps the 4-byte TS header, clears the adaptation bit 0x20 so the
				// recursive call takes the payload-only branch, and moves the payload to offset 4;
				// with field_length 7, bytes 12 to 187 land at 4 to 179 and the tail stays zero.
				Buffer.BlockCopy(buffer, 0, packet, 0, 4);
				packet[3] = (byte)(buffer[3] & ~0x20);
				Buffer.BlockCopy(buffer, 5 + field_length, packet, 4, PacketInfo.TS_PKT_SIZE - 5 - field_length);
				ParseSyriRioStream(packet, content, dest);
			}
			else if (
				((buffer[3] & 0x30) == 0x10)
				&& IsSet(buffer[1], 0x40)) /* payload_unit_start_indicator */
			{
				uint skip;
				fixed (byte* b = &buffer[4])
				{
					if (IsSet(buffer[1], 0x40))
					{
						ParsePesHeader(b);
					}

					skip = SkipPesHeader(b);

					// 0xb8 is 184, the payload size after the 4-byte TS header; a skip that large
					// leaves no metadata.
					if (skip >= 0xb8)
					{
						this.Log().Warn("Skip value is too high: {0}", skip);
						return;
					}

					
					// The tick from before this parse; it is 0 only until the first metadata is
					// parsed.
					var systemTick = content.SystemTick;
					var modified = false;
					// Any notifying property change during the parse marks the cue as modified;
					// the handler is removed right after so it counts nothing else.
					PropertyChangedEventHandler handler = (s, a) => modified = true;
					((INotifyPropertyChanged)content).PropertyChanged += handler;

					byte[] metadata = new byte[MetadataBufferSize];
					Buffer.BlockCopy(buffer, 4 + (int)skip, metadata, 0, PacketInfo.TS_PKT_SIZE - 4 - (int)skip);
					fixed (byte* m = metadata)
					{
						this.VoxMetadata.ParseHeader(m, content);
					}

					((INotifyPropertyChanged)content).PropertyChanged -= handler;

					// Example: the first packet has tick 1000, so _startTick becomes 1000 and
					// elapsedTicks is 0 + 1 - 1000, negative, giving no cue; the next packet sees
					// systemTick 1000, elapsedTicks 1, and writes a cue from 0 to 1000 ms.
					if (systemTick == 0)
						this._startTick = content.SystemTick;

					// This uses the tick from before the parse, so a cue ends two ticks after the
					// previous packet's tick: one tick after its own when packets come every tick.
					long elapsedTicks = (long)systemTick + 1 - this._startTick;
					if (modified && elapsedTicks > 0)
					{
						// Each tick counts 500 ms. Example: elapsedTicks 3 gives To = 2000 ms; the next
						// cue starts there.
						content.To = TimeSpan.FromMilliseconds((elapsedTicks * 500) + 500);
						

						var generator = new FrameGenerator();
						dest.Write(Matroskatize(generator.TransformText(content)));

						// The first cue starts at zero, the default From.
						content.FrameNumber++;

						content.From = content.To;
					}
				}
			}
		}

		/// <summary>
		/// Reads up to two packets past the current position, which already lies after the packet
		/// just consumed, and looks among the first 188 bytes for a sync byte followed by another
		/// exactly one packet later. On a match the stream moves to it; otherwise it stays after
		/// the bytes read. A short read leaves zeros in the tail, so no match is found there.
		/// </summary>
		private static bool ReacquireSyncByte(Stream stream)
		{
			/* reacquire sync byte after we search for it */
			if (stream.Length == stream.Position)
			{
				return false;
			}

			var start_pos = stream.Position;
			var buffer = new Byte[PacketInfo.TS_PKT_SIZE * 2];//2 packets
			var found = false;

			if (stream.Read(buffer, 0, 2 * PacketInfo.TS_PKT_SIZE) == 0)
			{
				return false;
			}

			for (int j = 0; j < buffer.Length - PacketInfo.TS_PKT_SIZE && !found; j++)
			{
				if (buffer[j] == PacketInfo.TS_SYNC_BYTE && buffer[j + PacketInfo.TS_PKT_SIZE] == PacketInfo.TS_SYNC_BYTE)
				{
					found = true;
					start_pos += j;
				}
			}

			if (found)
			{
				stream.Position = start_pos;
			}

			return found;
		}

		/// <summary>
		/// Returns how many bytes the PES header occupies: 0 without the 00 00 01 start code or for
		/// stream ids up to 0xb9, 6 for ids without optional fields, else 9 plus the header data
		/// length at byte 8, so 5 gives 14.
		/// </summary>
		private static unsafe uint SkipPesHeader(byte* buffer)
		{
			if (((uint)buffer[0] << 16 | (uint)buffer[1] << 8 | buffer[2]) != 1)
			{
				return 0;
			}

			var streamId = buffer[3];

			if (streamId <= 0xb9)
			{
				return 0;
			}

			if (!IsRelevantStreamId(streamId))
			{
				return 6;
			}

			return 9 + (uint)buffer[8];
		}
	}
}
