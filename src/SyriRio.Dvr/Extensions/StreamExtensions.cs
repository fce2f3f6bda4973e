using System;
using System.IO;

namespace SyriRio.Dvr.Extensions
{
    public static class StreamExtensions
    {
        /// <summary>
        /// Reads the whole stream from position zero into memory and returns a new stream at
        /// position zero; the source must support seeking.
        /// </summary>
        public static Stream TrimTrailingNulls(this Stream streamToCleanse)
        {
            // Set the reading position to the beginning of the stream.
            streamToCleanse.Position = 0;
            byte[] cleansedArray;

            using (var ms = new MemoryStream())
            {
                streamToCleanse.CopyTo(ms);

                // Remove the Nulls
                cleansedArray = ms.ToArray().TrimTrailingNulls();                
            }

            // Instantiate a new MemoryStream and write the cleansed array of bytes into it
            var cleansedStream = new MemoryStream();
            cleansedStream.Write(cleansedArray, 0, cleansedArray.Length);

            // Reset both originating & new streams' Position back to the origin
            cleansedStream.Position = 0;
            streamToCleanse.Position = 0;

            // return the new null free Stream of bytes
            return cleansedStream;
        }

        public static byte[] TrimTrailingNulls(this byte[] bytes)
        {
            // An empty input is returned as the same instance rather than a copy.
            if (bytes.Length == 0)
            {
                return bytes;
            }

            // Start at the end of the byte array and move backwards towards the beginning
            var indexOfTheLastNonNullByte = bytes.Length - 1;

            // For bytes 3C 61 3E 00 00 the index stops at 2, leaving three bytes; an all-zero
            // array yields an empty array.
            while (indexOfTheLastNonNullByte >= 0 && bytes[indexOfTheLastNonNullByte] == 0x0) // 0x0 == Null
                indexOfTheLastNonNullByte--;

            var cleansedBytesArray = new byte[indexOfTheLastNonNullByte + 1];

            // Only holds non null bytes up to the index of the last Non Null byte. Anything past index of last Non Null
            // byte will be cut out.
            Array.Copy(bytes, cleansedBytesArray, indexOfTheLastNonNullByte + 1);

            return cleansedBytesArray;
        }
    }
}
