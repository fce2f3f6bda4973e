/*
 * Maps a camera playback role to the stream selection it uses from the playback state, giving the
 * audio selection only when it matches neither video selection, and an empty selection for any
 * other case or role.
 */
namespace SyriRio.UI.Playback {
    public static class PlaybackSpecificExtensions {

        public static IStreamSelection GetStreamSelectionForRole(this PlaybackState state, CameraPlaybackRole role) {
            if(role == CameraPlaybackRole.LeftVideo) {
                return state.SelectedStreams.LeftVideo;
            }

            if(role == CameraPlaybackRole.RightVideo) {
                return state.SelectedStreams.RightVideo;
            }

            if (role == CameraPlaybackRole.AudioOnly) {
                return !state.SelectedStreams.DoesAudioMatchLeftOrRight()
                               ? state.SelectedStreams.Audio
                               : AudioStreamSelection.Empty;
            }

            return LeftVideoSelection.Empty;
        }
    }
}
