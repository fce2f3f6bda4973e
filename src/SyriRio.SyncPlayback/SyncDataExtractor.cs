using System;
using System.IO;
using System.IO.Abstractions;
using System.Net;
using SyriRio.Sync.Core;

namespace SyriRio.SyncPlayback
{
    public class SyncDataExtractor : ISyncDataExtractor
    {
        private readonly IFileSystem _fileSystem;
        public SyncDataExtractor(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        
        /// <summary>
        /// Extract the SyncData info for the supplied TS video
        /// </summary>
        /// <param name="tsVideoFileName">The ts video file to extract the data from.</param>
        /// <returns>Information about the synchronization of the video file.</returns>
        /// <exception cref="FileNotFoundException">Thrown when the video file to extract data from was not able to be found.</exception>
        public SyncData GetSyncData(string tsVideoFileName)
        {
            SyncDataAccumulator accumulator = new SyncDataAccumulator();

            // The existence check comes before opening, so a missing file surfaces as
            // FileNotFoundException. The writer turns that into a Failure result.
            if (!_fileSystem.File.Exists(tsVideoFileName))
            {
                throw new FileNotFoundException(
                    "Failed to generate synchronized playback JSON file. Missing video evidence file.", 
                    tsVideoFileName);
            }
            // this value was causing a warning of possibly using unassigned variable and the assignment of min value  was to address that
            // Min value is used for the first value, the first add will override and discard MinValue
            // then Max value is used for the second value, if it is greater than the first value, the subsequent add will be the new max

            DateTime start = DateTime.MinValue;
            // Start stays MinValue and stop stays MaxValue when no valid packet is found. Those
            // values are what get stored on the result.
            DateTime stop = DateTime.MaxValue;

            using (var stream = _fileSystem.File.OpenRead(tsVideoFileName))
            {
                var buffer = new byte[Constants.PACKET_SIZE];
                // Reads are whole 188-byte packets. A short final read still gets parsed, and the
                // rest of the buffer keeps bytes from the previous packet.
                while (stream.Read(buffer, 0, buffer.Length) != 0)
                {
                    // if not a valid TS packet, lets try to get back to valid sync byte
                    if (buffer[0] != Constants.TS_SYNC_BYTE)
                    {
                        // if we could not fix stopping, exit.
                        if (!ReacquireSyncByte(stream))
                        {
                            break;
                        }
                        continue;
                    }

                    //make sure we have a PES packet and the security is populated
                    if (!IsPes(buffer)
                        || buffer[Constants.SECURITY_FIELD_PRESENT_OFFSET] != Constants.TS_SECURITY_PRESENT)
                    {
                        continue;
                    }
                    //Bytes 27-30
                    var seconds = BitConverter.ToInt32(buffer, Constants.EPOCH_SECONDS_OFFSET);
                    seconds = IPAddress.NetworkToHostOrder(seconds);
                    // Only the first valid packet sets start.
                    bool firstPacket = start == DateTime.MinValue;
                    if (firstPacket)
                    {
                        start = Constants.BaseTime.AddSeconds(seconds);
                    }
                    stop = Constants.BaseTime.AddSeconds(seconds);

                    //Bytes 31-34
                    // this is microsecond value, used as is
                    var microSeconds = BitConverter.ToInt32(buffer, Constants.MICRO_SECONDS_OFFSET);
                    microSeconds = IPAddress.NetworkToHostOrder(microSeconds);
                    
                    // since we have the possibility for multiples of these, only the first packet's microseconds are added to start
                    if (firstPacket)
                    {
                        start = start.AddTicks(microSeconds * 10);
                    }
                    // One microsecond is 10 ticks, so 500000 microseconds adds 0.5 seconds.
                    stop = stop.AddTicks(microSeconds * 10);

                    //Bytes 21-24
                    var qos = BitConverter.ToInt32(buffer, Constants.QOS_SCORE_OFFSET);
                    qos = IPAddress.NetworkToHostOrder(qos);
                    
                    accumulator.AddDataPoint(stop, qos);
                }
            }

            accumulator.SetStart(start);
            accumulator.SetStop(stop);

            return accumulator.GetSyncData();
        }

        private bool IsPes(byte[] buffer)
        {
            // The PID is the low 5 bits of byte 1 plus byte 2. 0x41 0x01 gives 0x101, and 0x40 in
            // byte 1 is the payload unit start flag.
            int pid = (((buffer[1] & 0x1F) << 8) | (buffer[2] & 0xFF));
            if (pid != Constants.VID_PID) // Bytes 1-3
            {
                return false;
            }
            return (buffer[1] & 0x40) == 0x40; // Byte 2
        }

        /// <summary>
        /// if we lost our TS Sync byte, or index into stream incorrectly, then we need to find next available
        /// sync byte this is not intended to be overly robust, just enough to find a sync byte
        /// </summary>
        private static bool ReacquireSyncByte(Stream stream)
        {
            // we do not want to read the last packet and hope there are more to read.
            if (stream.Length == stream.Position)
            {
                return false;
            }
            var fixPosition = stream.Position;
            const int bufferSize = Constants.PACKET_SIZE * 2;
            var buffer = new byte[bufferSize];

            //   loop until we find our first sync byte
            bool foundSyncByte = false;

            // read enough bytes to validate
            if (stream.Read(buffer, 0, bufferSize) == 0)
            {
                return false;
            }
            // The scan accepts a position only when another sync byte follows exactly one packet
            // later. This avoids stopping on a stray 0x47 inside payload data.
            for (int i = 0; i < buffer.Length - Constants.PACKET_SIZE && !foundSyncByte; i++)
            {
                if (buffer[i] == Constants.TS_SYNC_BYTE 
                    && buffer[i+Constants.PACKET_SIZE] == Constants.TS_SYNC_BYTE)
                {
                    foundSyncByte = true;
                    // fixPosition is where the scan buffer began, so adding i lands exactly on the
                    // found sync byte.
                    fixPosition += i;
                }
            }

            if (foundSyncByte)
            {
                stream.Position = fixPosition; // readjust to after bum data
            }
            // When nothing is found the position is left after the two packets read, and the
            // caller stops reading.
            return foundSyncByte;
        }
    }
}
