/*
 * Shows one camera tile: after activation it wires a CameraViewModel's names, duration, message
 * flags and audio/viewport state onto the XAML controls, and binds the tile's buttons to the view
 * model's selection commands. Each binding and subscription is passed to the activation callback,
 * so all of them are disposed when the view deactivates and rebuilt on the next activation. The
 * view model is held in a dependency property, so it can be bound from XAML, and is also exposed
 * through the non-generic IViewFor interface that ReactiveUI uses.
 */
#pragma warning disable 1591

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ReactiveUI;
using Meta.Vlc.Wpf;
using Meta.Vlc;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;

namespace SyriRio.UI.Playback
{
    /// <summary>
    /// Interaction logic for CameraView.xaml
    /// </summary>
    public partial class CameraView : IViewFor<CameraViewModel>
    {
        public CameraView()
        {
            InitializeComponent();

            // Bindings are only created while the view is active; wrapping each in d ties its
            // lifetime to the activation, which stops a deactivated tile from holding
            // subscriptions to its view model.
            this.WhenActivated(d =>
            {
                d(this.OneWayBind(ViewModel, vm => vm.CameraName, v => v.StreamNumber.Text));
                d(this.OneWayBind(ViewModel, vm => vm.Duration, v => v.StreamDuration.Text));
                // Details and viewport selector swap places: true collapses the details here,
                // while the next line shows the selector through ReactiveUI's default
                // bool-to-Visibility conversion.
                d(this.OneWayBind(ViewModel, vm => vm.ShowViewportSelector, v => v.CameraDetails.Visibility, viewportOpen => viewportOpen ? Visibility.Collapsed : Visibility.Visible));
                d(this.OneWayBind(ViewModel, vm => vm.ShowViewportSelector, v => v.ViewportSelector.Visibility));
                // Leaving the tile with the mouse closes the viewport selector, and through the
                // two bindings above brings the camera details back.
                d(this.Events().MouseLeave.Subscribe(x => ViewModel.ShowViewportSelector = false));
                d(this.OneWayBind(ViewModel, vm => vm.ShowAudioChannels, v => v.AudioChannelPanel.Visibility));
                d(this.OneWayBind(ViewModel, vm => vm.HasTwoChannels, v => v.DualChannelPanel.Visibility));
                // The inverse of the previous binding, so exactly one of the dual and single
                // channel panels is visible.
                d(this.OneWayBind(ViewModel, vm => vm.HasTwoChannels, v => v.SingleChannelPanel.Visibility, hasTwo => hasTwo ? Visibility.Collapsed : Visibility.Visible));
                d(this.OneWayBind(ViewModel, vm => vm.LeftChannelName, v => v.ToggleLeftChannelAudio.Content));
                d(this.OneWayBind(ViewModel, vm => vm.LeftChannelName, v => v.ToggleLeftChannelAudio.ToolTip));
                d(this.OneWayBind(ViewModel, vm => vm.RightChannelName, v => v.ToggleRightChannelAudio.Content));
                d(this.OneWayBind(ViewModel, vm => vm.RightChannelName, v => v.ToggleRightChannelAudio.ToolTip));
                d(this.OneWayBind(ViewModel, vm => vm.IsAudioSelected, v => v.ToggleAudio.IsChecked));
                d(this.OneWayBind(ViewModel, vm => vm.IsLeftAudioSelected, v => v.ToggleLeftChannelAudio.IsChecked));
                d(this.OneWayBind(ViewModel, vm => vm.IsRightAudioSelected, v => v.ToggleRightChannelAudio.IsChecked));
                d(this.BindCommand(ViewModel, vm => vm.VideoSelection, v => v.VideoSelector));
                d(this.BindCommand(ViewModel, vm => vm.LeftVideoSelection, v => v.LeftViewport));
                d(this.BindCommand(ViewModel, vm => vm.RightVideoSelection, v => v.RightViewport));
                d(this.BindCommand(ViewModel, vm => vm.AudioSelected, v => v.ToggleAudio));
                d(this.BindCommand(ViewModel, vm => vm.LeftAudioSelected, v => v.ToggleLeftChannelAudio));
                d(this.BindCommand(ViewModel, vm => vm.RightAudioSelected, v => v.ToggleRightChannelAudio));
                d(this.OneWayBind(ViewModel, vm => vm.ShowNoSyncDataMessage, v => v.NoSyncDataMessage.Visibility));
                d(this.OneWayBind(ViewModel, vm => vm.ShowOfflineMessage, v => v.OfflineMessage.Visibility));
                d(this.OneWayBind(ViewModel, vm => vm.ShowNoAccessMessage, v => v.NoAccessMessage.Visibility));
                // PreviewMouseDown tunnels before the selector's own mouse handling, so it can
                // veto a click before the VideoSelection command bound above runs.
                d(VideoSelector.Events().PreviewMouseDown.Select(mouseEvent =>
                    {
                        return mouseEvent;
                    }).Subscribe(mouseEvent =>
                    {
                        if (!this.ViewModel.StreamEnabled)
                        {
                            // block the mouse event if the stream is disabled
                            this.Log().Debug("No Access");
                            // Marking the preview event handled stops the press from reaching
                            // VideoSelector, so no video selection happens while StreamEnabled is
                            // false.
                            mouseEvent.Handled = true;
                        }
                    }));
            });
        }

	    /// <summary>
	    /// The dependency property is the only storage; both this accessor and the IViewFor one
	    /// read and write it.
	    /// </summary>
	    public CameraViewModel ViewModel {
		    get { return (CameraViewModel)GetValue(ViewModelProperty); }
		    set { SetValue(ViewModelProperty, value); }
	    }

	    // Using a DependencyProperty as the backing store for ViewModel.  This enables animation, styling, binding, etc...
	    public static readonly DependencyProperty ViewModelProperty =
		    DependencyProperty.Register("ViewModel", typeof(CameraViewModel), typeof(CameraView), new PropertyMetadata(null));

	    object IViewFor.ViewModel {
		    get { return ViewModel; }
		    // Any object that is not a CameraViewModel throws InvalidCastException here; null
		    // passes through and clears the view model.
		    set { ViewModel = (CameraViewModel)value; }
	    }

#pragma warning restore 1591
    }
}
