/*
 * Connects the video player's control bar to its view model and handles switching to and from full
 * screen. Each time the view is activated, it binds commands, toggle states, visibilities, time
 * text, speed and volume. Every binding is registered with the activation's disposer, so all of
 * them are released on deactivation. Clicks on the seek bar become positions passed to
 * DidSeekToPosition. The full-screen handler saves the window state and size when checked and
 * restores those saved values when unchecked, so the two branches must alternate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ReactiveUI;
using System.Reactive.Linq;
using SyriRio.Elx;
using SyriRio.UI.Reactive;

namespace SyriRio.UI.Playback
{
    public partial class VideoPlayerControlsView : IViewFor<VideoPlayerControlsViewModel>
    {
        /// <summary>
        /// Backs ViewModel as a dependency property so it can be set from XAML or bindings; the
        /// default is null.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(VideoPlayerControlsViewModel), typeof(VideoPlayerControlsView), new PropertyMetadata(null));

        /// <summary>
        /// Window state and size saved on entering full screen and read back on leaving it.
        /// </summary>
        WindowState _windowStateBeforeMaximize;
        double _heightBeforeMaximize;
        double _widthBeforeMaximize;

        public VideoPlayerControlsView()
        {
            InitializeComponent();

            // Each binding is passed to d so it is disposed when the view deactivates and
            // recreated on reactivation.
            this.WhenActivated(d =>
            {
                // Sync is bound one way: clicking runs ToggleSync, and the checked look only
                // follows IsSyncToggled, unlike the two-way layout toggles below.
                d(this.BindCommand(ViewModel, vm => vm.ToggleSync, v => v.ToggleSync));

                d(this.OneWayBind(ViewModel, vm => vm.IsSyncToggled, v => v.ToggleSync.IsChecked));
                d(this.Bind(ViewModel, vm => vm.IsOneUpToggled, v => v.ToggleOneUp.IsChecked));
                d(this.Bind(ViewModel, vm => vm.IsTwoUpToggled, v => v.ToggleTwoUp.IsChecked));

                d(this.OneWayBind(ViewModel, vm => vm.ShowSyncToggle, v => v.ToggleSync.Visibility));
                d(this.OneWayBind(ViewModel, vm => vm.ShowSyncModeSelector, v => v.SyncModeSelector.Visibility));

                d(this.OneWayBind(ViewModel, vm => vm.ShowSnapshot, v => v.ToggleSnapshot.Visibility));
                d(this.OneWayBind(ViewModel, vm => vm.ShowFullScreen, v => v.ToggleFullScreen.Visibility));

                d(this.Bind(ViewModel, vm => vm.ShowDebugInfo, v => v.ToggleDebugInfo.IsChecked));
                d(this.OneWayBind(ViewModel, vm => vm.ShowDebugInfoButton, v => v.ToggleDebugInfo.Visibility));

                d(this.OneWayBind(ViewModel, vm => vm.ProgressPosition, v => v.Seeker.Value));

                d(this.OneWayBind(ViewModel, vm => vm.CurrentTimeDisplay, v => v.CurrentTime.Text));
                d(this.OneWayBind(ViewModel, vm => vm.TotalTimeDisplay, v => v.TotalTime.Text));

                // At normal speed the button is unchecked, shows a speedometer icon and has empty
                // text. At any other speed it is checked, its icon is set to the enum's default
                // value and it shows the speed's DisplayName.
                d(this.OneWayBind(ViewModel, vm => vm.PlaybackSpeed, v => v.ChangeSpeed.IsChecked, speed => !speed.IsNormalSpeed));
                d(
                    this.WhenAnyValue(x => x.ViewModel.PlaybackSpeed)
                          .Select(speed => speed.IsNormalSpeed ? PackIconKind.SpeedometerSlow : default(PackIconKind))
                          .Subscribe(icon => ControlsHelper.SetIcon(ChangeSpeed, icon))
                );
                d(this.OneWayBind(ViewModel, vm => vm.PlaybackSpeed, v => v.ChangeSpeed.Content, speed => speed.IsNormalSpeed ? string.Empty : speed.DisplayName));

                d(this.BindCommand(ViewModel, vm => vm.ChangeSpeed, v => v.ChangeSpeed));

                d(this.OneWayBind(ViewModel, vm => vm.ShowPlay, v => v.Play.Visibility));
                // Pause takes its visibility from ShowPlay passed through Invert rather than from
                // a second view-model property.
                d(this.WhenAnyValue(x => x.ViewModel.ShowPlay).Invert().BindTo(Pause, p => p.Visibility));

                d(this.BindCommand(ViewModel, vm => vm.Play, v => v.Play));
                d(this.BindCommand(ViewModel, vm => vm.Pause, v => v.Pause));
                d(this.BindCommand(ViewModel, vm => vm.Restart, v => v.Restart));
                
                d(this.BindCommand(ViewModel, vm => vm.ToggleSubtitles, v => v.ToggleSubstitles));

                d(this.Bind(ViewModel, vm => vm.AreSubtitlesOn, v => v.ToggleSubstitles.IsChecked));
                d(this.Bind(ViewModel, vm => vm.FullScreenToggled, v => v.ToggleFullScreen.IsChecked));

                d(this.BindCommand(ViewModel, vm => vm.Snapshot, v => v.ToggleSnapshot));

                d(this.Bind(ViewModel, vm => vm.Volume, v => v.VolumeSlider.Value));

                // Converts the click X into the seeker's value range; clicking 150 of 300 pixels
                // with Maximum 1 seeks to 0.5, the fraction SetPosition takes.
                d(Seeker.Events().MouseLeftButtonUp
                        .Select(x => x.GetPosition(Seeker).X / Seeker.ActualWidth * Seeker.Maximum)
                        .InvokeCommand(ViewModel.DidSeekToPosition));
            });

            // DataContext gets whatever ViewModel holds at this point; assigning ViewModel later
            // does not update it here.
            this.DataContext = ViewModel;
        }

        private void ToggleFullScreen_OnClick(object sender, RoutedEventArgs e)
        {
            var TheMainWindow = Window.GetWindow(this);
            // An indeterminate (null) IsChecked counts as unchecked and takes the restore branch.
            if (ToggleFullScreen.IsChecked.GetValueOrDefault(false))
            {
                // Recorded before anything changes, because the restore branch returns the window
                // to exactly this state.
                _windowStateBeforeMaximize = TheMainWindow.WindowState;

                _heightBeforeMaximize = TheMainWindow.ActualHeight;
                _widthBeforeMaximize = TheMainWindow.ActualWidth;

                // Manual sizing stops the window from sizing to its content, so maximizing can
                // take over its size.
                TheMainWindow.SizeToContent = SizeToContent.Manual;
                TheMainWindow.WindowState = WindowState.Maximized;

                // With no window style the border and title bar disappear, which together with
                // Maximized gives the full-screen look.
                TheMainWindow.WindowStyle = WindowStyle.None;
            }
            else
            {
                TheMainWindow.WindowState = _windowStateBeforeMaximize;
                // Restores a single border whatever style the window had before full screen.
                TheMainWindow.WindowStyle = WindowStyle.SingleBorderWindow;
                TheMainWindow.SizeToContent = SizeToContent.Manual;

                // Setting Height and Width after WindowState gives a Normal window back its
                // pre-full-screen size.
                TheMainWindow.Height = _heightBeforeMaximize;
                TheMainWindow.Width = _widthBeforeMaximize;
            }
        }

        public VideoPlayerControlsViewModel ViewModel
        {
            get { return (VideoPlayerControlsViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        /// <summary>
        /// Non-generic access used by ReactiveUI; setting anything other than a
        /// VideoPlayerControlsViewModel throws on the cast, while null passes.
        /// </summary>
        object IViewFor.ViewModel
        {
            get { return ViewModel; }
            set { ViewModel = (VideoPlayerControlsViewModel)value; }
        }
    }
}
