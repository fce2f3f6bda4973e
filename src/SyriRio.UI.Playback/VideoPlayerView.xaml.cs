/*
 * Shows a playback screen by passing its view model's left, right and audio viewport models to
 * three child player controls, and mirrors visibility flags and runtime text onto them. The
 * bindings are built on activation and released on deactivation.
 */
using ReactiveUI;
using System.Windows;
using System.Windows.Controls;

namespace SyriRio.UI.Playback
{
    /// <summary>
    /// Interaction logic for VideoPlayerView.xaml
    /// </summary>
    public partial class VideoPlayerView : UserControl, IViewFor<VideoPlayerViewModel>
    {

        /// <summary>
        /// Starts as null, so the bindings have no source until a view model is assigned.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty
        = DependencyProperty.Register(nameof(ViewModel), typeof(VideoPlayerViewModel), typeof(VideoPlayerView), new PropertyMetadata(null));

        public VideoPlayerViewModel ViewModel
        {
            get { return (VideoPlayerViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        object IViewFor.ViewModel
        {
            get { return ViewModel; }
            // ReactiveUI sets the view model through this untyped member, so any other object type
            // makes the cast throw.
            set { ViewModel = (VideoPlayerViewModel)value; }
        }

        public VideoPlayerView()
        {
            this.InitializeComponent();

            // Passing each binding to d ties its disposal to deactivation of the view.
            this.WhenActivated(d =>
            {
                d(this.OneWayBind(this.ViewModel, vm => vm.LeftViewport, v => v.VideoPlayerLeft.ViewModel));
                d(this.OneWayBind(this.ViewModel, vm => vm.RightViewport, v => v.VideoPlayerRight.ViewModel));
                d(this.OneWayBind(this.ViewModel, vm => vm.AudioViewport, v => v.AudioPlayer.ViewModel));

                // These bind boolean flags onto Visibility, which depends on a registered binding
                // type converter.
                d(this.OneWayBind(this.ViewModel, vm => vm.EnableRightVideoPlayer, v => v.VideoPlayerRight.Visibility));
                d(this.OneWayBind(this.ViewModel, vm => vm.EnableAudioPlayer, v => v.AudioPlayer.Visibility));

                d(this.OneWayBind(this.ViewModel, vm => vm.ShowDebugInfo, v => v.DebugInfo.Visibility));

                d(this.OneWayBind(this.ViewModel, vm => vm.LeftRuntimeInfo, v => v.LeftRuntimeInfo.Text));
                d(this.OneWayBind(this.ViewModel, vm => vm.RightRuntimeInfo, v => v.RightRuntimeInfo.Text));
                d(this.OneWayBind(this.ViewModel, vm => vm.AudioRuntimeInfo, v => v.AudioRuntimeInfo.Text));
            });
        }
    }
}
