/*
 * While the view is active, binds the playback view model's child view models onto the matching
 * child controls. It also drives the playlist, header and timeline visibility, the enabled state
 * and the cursor from flags on the view model. Each binding is handed to the activation callback
 * so that it is disposed when the view deactivates.
 */
using System.Windows;
using System.Windows.Controls;
using ReactiveUI;
using SyriRio.ExportPlayer;
using SyriRio.UI.Playback;

namespace SyriRio.ExportPlayer.Playback
{
    public partial class PlaybackView : UserControl, IViewFor<PlaybackViewModel>, IActivatable
    {
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
            nameof(ViewModel),
            typeof(PlaybackViewModel),
            typeof(PlaybackView)
        );

        public PlaybackView()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                d(this.OneWayBind(ViewModel, vm => vm.Header, v => v.Header.ViewModel));
                d(this.OneWayBind(ViewModel, vm => vm.Playlist, v => v.Playlist.ViewModel));
                d(this.OneWayBind(ViewModel, vm => vm.Player, v => v.VideoPlayer.ViewModel));
                d(this.OneWayBind(ViewModel, vm => vm.Controls, v => v.Controls.ViewModel));
                d(this.OneWayBind(ViewModel, vm => vm.Timeline, v => v.Timeline.ViewModel));

                // Playlist visibility is bound here and again from FullScreenToggled, so whichever
                // source changes last sets it.
                d(this.OneWayBind(ViewModel, vm => vm.Header.IsPlaylistVisible, v => v.Playlist.Visibility));

                // The view stays disabled and shows a wait cursor until EventLoaded turns true.
                d(this.OneWayBind(ViewModel, vm => vm.EventLoaded, v => v.IsEnabled));

                d(this.OneWayBind(ViewModel, vm => vm.EventLoaded, v => v.Cursor,
                    isLoaded => isLoaded ? System.Windows.Input.Cursors.Arrow : System.Windows.Input.Cursors.Wait));

                // Reads Header.IsPlaylistVisible at conversion time: fullscreen false with the
                // playlist visible gives Visible, and fullscreen true always gives Collapsed.
                d(this.OneWayBind(ViewModel, vm => vm.Controls.FullScreenToggled, v => v.Playlist.Visibility,
                    (fullscreen) => fullscreen || !ViewModel.Header.IsPlaylistVisible
                        ? Visibility.Collapsed
                        : Visibility.Visible));
                // The Inverse hint hides the header while full screen is on and shows it
                // otherwise.
                d(this.OneWayBind(ViewModel, vm => vm.Controls.FullScreenToggled, v => v.Header.Visibility,
                    null, BooleanToVisibilityHint.Inverse));
                d(this.OneWayBind(ViewModel, vm => vm.Controls.ShowDebugInfo, v => v.Timeline.Visibility));
            });
        }

        object IViewFor.ViewModel
        {
            get { return ViewModel; }
            // A non-null value of any other type fails the cast.
            set { ViewModel = (PlaybackViewModel)value; }
        }

        public PlaybackViewModel ViewModel
        {
            get { return (PlaybackViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }
    }
}
