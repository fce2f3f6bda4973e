/*
 * Shared constants for paging, display labels, video file extensions and a hash algorithm name.
 */
using System.IO;

namespace SyriRio.Elx
{
    public static class GlobalConstants
    {
        public const int DefaultPageSize = 25;

        /// <summary>
        /// Both labels take one argument: string.Format(FmtStreamNumber, 3) gives "Stream 3".
        /// </summary>
        public const string FmtStreamNumber = "Stream {0}";

        public const string FmtCameraNumber = "Camera {0}";

        public static readonly string[] VideoFileNameExtensions = { ".ts", ".wgv" };

        public const string DefaultHashAlgorithm = "default.hash";
    }
}
