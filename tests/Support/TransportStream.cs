using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace SyriRio.Tests.Support
{
	/// <summary>
	/// Builds 188-byte MPEG-TS packets byte by byte, in the layouts the subtitle generators (001/005)
	/// and the sync extractor (009) read.
	/// </summary>
	public static class TransportStream
	{
		public const int PacketSize = 188;

		/// <summary>
		/// A metadata packet on pid 0x104: PES header (stream 0xBD, no optional bytes), then the
		/// block m at byte 13: tick m[2..5], dataLen m[30], visibility m[34..37], speeds m[42]
		/// patrol, m[44] fast lock, m[46] target, m[48] GPS, then from m[52] the length-prefixed
		/// date, GPS, officer, vehicle and department strings. All numbers are big-endian.
		/// </summary>
		public static byte[] MetadataPacket(uint tick, uint visibility, string date = "2020-12-31 10:00:00",
			string gps = "", string officer = "", string vehicle = "", string department = "",
			ushort patrolSpeed = 0, ushort fastLockSpeed = 0, ushort targetSpeed = 0, ushort gpsSpeed = 0)
		{
			var packet = Header(0x04, 0xBD);
			const int m = 13;
			Put(packet, m + 2, tick, 4);
			Put(packet, m + 34, visibility, 4);
			Put(packet, m + 42, patrolSpeed, 2);
			Put(packet, m + 44, fastLockSpeed, 2);
			Put(packet, m + 46, targetSpeed, 2);
			Put(packet, m + 48, gpsSpeed, 2);
			var at = m + 52;
			foreach (var text in new[] { date, gps, officer, vehicle, department })
			{
				packet[at++] = (byte)text.Length;
				at += Encoding.ASCII.GetBytes(text, 0, text.Length, packet, at);
			}
			packet[m + 30] = (byte)(at - (m + 30));
			return packet;
		}

		/// <summary>A video packet on pid 0x101 whose PES header carries the 33-bit PTS.</summary>
		public static byte[] VideoPacket(ulong pts)
		{
			var packet = Header(0x01, 0xE0);
			packet[10] = 0x80;
			packet[11] = 0x80;
			packet[12] = 5;
			packet[13] = (byte)(0x21 | ((pts >> 29) & 0x0E));
			packet[14] = (byte)(pts >> 22);
			packet[15] = (byte)(((pts >> 14) & 0xFE) | 1);
			packet[16] = (byte)(pts >> 7);
			packet[17] = (byte)(((pts << 1) & 0xFE) | 1);
			return packet;
		}

		/// <summary>
		/// A sync packet on pid 0x101 (009 layout): security flag 0x81 at [11], QoS word at [21..24]
		/// (only the low byte [24] set), epoch seconds at [27..30], microseconds at [31..34].
		/// </summary>
		public static byte[] SyncPacket(uint epochSeconds, uint microseconds, byte qos)
		{
			var packet = Header(0x01, 0xE0);
			packet[11] = 0x81;
			packet[24] = qos;
			Put(packet, 27, epochSeconds, 4);
			Put(packet, 31, microseconds, 4);
			return packet;
		}

		/// <summary>The packet with an adaptation field of length bytes (flags, then stuffing) before its payload, which loses its tail.</summary>
		public static byte[] WithAdaptationField(byte[] packet, byte length)
		{
			var result = Enumerable.Repeat((byte)0xFF, PacketSize).ToArray();
			System.Array.Copy(packet, result, 4);
			result[3] |= 0x20;
			result[4] = length;
			result[5] = 0;
			System.Array.Copy(packet, 4, result, 5 + length, PacketSize - 5 - length);
			return result;
		}

		public static MemoryStream ToStream(IEnumerable<byte[]> packets) => new MemoryStream(packets.SelectMany(p => p).ToArray());

		public static void WriteFile(string path, IEnumerable<byte[]> packets) => File.WriteAllBytes(path, packets.SelectMany(p => p).ToArray());

		// Sync byte, payload-start bit with the pid, payload only, then a PES start code and stream id.
		static byte[] Header(byte pidLow, byte streamId)
		{
			var packet = new byte[PacketSize];
			packet[0] = 0x47;
			packet[1] = 0x41;
			packet[2] = pidLow;
			packet[3] = 0x10;
			packet[6] = 0x01;
			packet[7] = streamId;
			return packet;
		}

		static void Put(byte[] packet, int at, uint value, int bytes)
		{
			for (var i = 0; i < bytes; i++)
				packet[at + i] = (byte)(value >> (8 * (bytes - 1 - i)));
		}
	}
}
