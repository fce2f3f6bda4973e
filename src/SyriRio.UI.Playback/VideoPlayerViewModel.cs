/*
 * Drives the three view ports of the player area from one shared stream of playback state. The
 * constructor gives each injected view port its fixed role. It then derives three flags from
 * whichever stream PlaybackStateStream currently holds: whether the right player is enabled,
 * whether the audio player is enabled, and whether debug info is shown. It also mirrors each view
 * port's PlaybackRuntimeInfo as text. Every derived value reaches its property on the UI thread
 * through ApplyUiSchedulers. Assigning a new PlaybackStateStream moves all three flags over to
 * that stream.
 */
using System;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SyriRio.UI.Reactive;

namespace SyriRio.UI.Playback
{
    /// <summary>
    /// The player area: one view port per playback role. Which of them is shown, and whether the
    /// runtime info is, follows the shared playback state.
    /// </summary>
    public class VideoPlayerViewModel : ReactiveViewModel
    {
        /// <summary>
        /// Backing field for PlaybackStateStream, set through RaiseAndSetIfChanged so that
        /// reassigning the stream raises the change WhenAnyObservable follows.
        /// </summary>
        private IObservable<PlaybackState> _playbackStateStream;

        public VideoPlayerViewModel(ViewPortViewModel leftViewport, ViewPortViewModel rightViewport, ViewPortViewModel audioViewport)
        {
            LeftViewport = leftViewport;
            RightViewport = rightViewport;
            AudioViewport = audioViewport;
            // Roles are overwritten here, so the three arguments must be distinct instances; one
            // view port passed as both left and audio would end up with AudioOnly, the last role
            // set.
            LeftViewport.Role = CameraPlaybackRole.LeftVideo;
            RightViewport.Role = CameraPlaybackRole.RightVideo;
            AudioViewport.Role = CameraPlaybackRole.AudioOnly;
            // Seeds the derived flags from PlaybackState.Empty so they have values before a caller
            // assigns a real stream.
            PlaybackStateStream = Observable.Return(PlaybackState.Empty);

            // Switches to the new stream whenever PlaybackStateStream is reassigned, so later
            // states of a replaced stream no longer reach the flags.
            var state = this.WhenAnyObservable(x => x.PlaybackStateStream);

            // The right player is shown only in two-up.
            state.Select(x => x.PlaybackMode == PlaybackMode.TwoUp)
                 .DistinctUntilChanged()
                 .ApplyUiSchedulers()
                 .ToPropertyEx(this, x => x.EnableRightVideoPlayer);

            // The audio player is shown only while the audio comes from a stream neither video
            // player shows.
            state.Select(x => !x.GetStreamSelectionForRole(CameraPlaybackRole.AudioOnly).IsEmpty())
                 .DistinctUntilChanged()
                 .ApplyUiSchedulers()
                 .ToPropertyEx(this, x => x.EnableAudioPlayer);

            // DistinctUntilChanged keeps consecutive states with the same debug setting from
            // raising ShowDebugInfo again.
            state.Select(x => x.DebugInfo == ViewPortDebugInfo.Shown)
                 .DistinctUntilChanged()
                 .ApplyUiSchedulers()
                 .ToPropertyEx(this, x => x.ShowDebugInfo);

            // The null-conditional call turns a null runtime info into a null string instead of
            // throwing.
            LeftViewport.WhenAnyValue(x => x.PlaybackRuntimeInfo).Select(x => x?.ToString()).ApplyUiSchedulers().ToPropertyEx(this, x => x.LeftRuntimeInfo);
            RightViewport.WhenAnyValue(x => x.PlaybackRuntimeInfo).Select(x => x?.ToString()).ApplyUiSchedulers().ToPropertyEx(this, x => x.RightRuntimeInfo);
            AudioViewport.WhenAnyValue(x => x.PlaybackRuntimeInfo).Select(x => x?.ToString()).ApplyUiSchedulers().ToPropertyEx(this, x => x.AudioRuntimeInfo);
        }

        public ViewPortViewModel LeftViewport { get; }

        public ViewPortViewModel RightViewport { get; }

        public ViewPortViewModel AudioViewport { get; }

        [Reactive]
        public IObservable<PlaybackState> PlaybackStateStream
        {
            get => _playbackStateStream;
            set => this.RaiseAndSetIfChanged(ref _playbackStateStream, value);
        }

        [ObservableAsProperty]
        public bool EnableRightVideoPlayer { get; }

        [ObservableAsProperty]
        public bool EnableAudioPlayer { get; }

        [ObservableAsProperty]
        public bool ShowDebugInfo { get; }

        [ObservableAsProperty]
        public string LeftRuntimeInfo { get; }

        [ObservableAsProperty]
        public string RightRuntimeInfo { get; }

        [ObservableAsProperty]
        public string AudioRuntimeInfo { get; }
    }
}
