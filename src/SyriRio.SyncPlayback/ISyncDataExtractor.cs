/*
 * Declares how sync data is read from a transport-stream video file.
 */
using SyriRio.Sync.Core;

namespace SyriRio.SyncPlayback
{
    public interface ISyncDataExtractor
    {
        SyncData GetSyncData(string tsVideoFileName);
    }
}
