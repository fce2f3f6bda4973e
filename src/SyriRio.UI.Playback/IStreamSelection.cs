/*
 * Identifies a selected camera stream by its id, an optional stream URI and its sync-data status.
 */
namespace SyriRio.UI.Playback
{
    using SuccincT.Options;
    using SyriRio.Elx;

    /// <summary>
    /// <see cref="CameraViewModel"/>
    /// </summary>
    public interface IStreamSelection
    {
        CameraStreamId StreamId { get; }

        Option<System.Uri> StreamUri { get; }

        HasSyncData HasSyncData { get; }
    }
}
