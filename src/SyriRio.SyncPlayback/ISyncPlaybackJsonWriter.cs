/*
 * Declares creating a sync playback file from a TS video, returning a status result.
 */
namespace SyriRio.SyncPlayback
{
    public interface ISyncPlaybackJsonWriter
    {
        SyncDataResult CreateSyncPlaybackFile(string tsVideoFile, string outputJsonFile);
        SyncDataResult CreateSyncPlaybackFile(string tsVideoFile);
    }
}
