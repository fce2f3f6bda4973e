/*
 * Builds a JSON writer whose extractor and writer share one real file system instance.
 */
using System.IO.Abstractions;

namespace SyriRio.SyncPlayback
{
    public static class SyncPlaybackJsonWriterFactory
    {
        public static ISyncPlaybackJsonWriter Create()
        {
            IFileSystem fileSystem = new FileSystem();
            return new SyncPlaybackJsonWriter(new SyncDataExtractor(fileSystem), fileSystem);
        }
    }
}
