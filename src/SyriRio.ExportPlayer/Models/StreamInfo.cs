/*
 * Carries one recording stream's number, folder, moniker, thumbnail path and left and right audio
 * values. The comparer treats two stream entries as the same stream when their stream numbers
 * match, which lets the handler's Distinct keep only the first folder found for each number.
 */
using System.Collections.Generic;

namespace SyriRio.ExportPlayer.Models
{
    /// <summary>
    /// Holds all relevant recording stream folder information needed to play the recording stream
    /// </summary>
    public class StreamInfo
    {
        public StreamInfo(int streamNumber, string streamFolderPath, string streamMoniker, string thumbnailFilePath, string audioLeft, string audioRight)
        {
            StreamNumber = streamNumber;
            StreamFolderPath = streamFolderPath;
            StreamMoniker = streamMoniker;
            ThumbnailFilePath = thumbnailFilePath;
            AudioLeft = audioLeft;
            AudioRight = audioRight;
        }

        public int StreamNumber { get; }
        public string StreamFolderPath { get; }
        public string StreamMoniker { get; }
        public string ThumbnailFilePath { get; }
        public string AudioLeft { get; }
        public string AudioRight { get; }
    }


    public sealed class StreamNumberEqualityComparer : IEqualityComparer<StreamInfo>
    {
        public bool Equals(StreamInfo x, StreamInfo y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (ReferenceEquals(x, null))
            {
                return false;
            }

            if (ReferenceEquals(y, null))
            {
                return false;
            }

            // Objects of different runtime types never compare equal, even when their numbers
            // match.
            if (x.GetType() != y.GetType())
            {
                return false;
            }

            return x.StreamNumber == y.StreamNumber;
        }

        public int GetHashCode(StreamInfo obj)
        {
            // Returning the number keeps the hash in step with Equals: entries for stream 3 from
            // two folders both hash to 3 and compare equal.
            return obj.StreamNumber;
        }
    }
}
