/*
 * Receives the playback mode and the stream selection so that an implementer can react when either
 * one changes.
 */
namespace SyriRio.UI.Playback
{
    /// <summary>
    /// <see cref="Sync.Core.Timeline"/>
    /// </summary>
    public interface IReceiveTimelineNotifications
    {
        void NotifyOfPlaybackMode(PlaybackMode mode);

        void NotifyOfSelection(SelectedStreams selection);
    }
}
