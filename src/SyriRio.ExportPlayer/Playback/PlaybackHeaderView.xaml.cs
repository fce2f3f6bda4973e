/*
 * While the view is active, this control binds a playback header view model to its controls: the
 * event info child view, the audit log and details buttons, and three commands. Each binding is
 * passed to `d` so it is disposed when the view deactivates, which stops it from holding on to the
 * view model. The view model is stored in a WPF dependency property, and the non-generic
 * `IViewFor` accessor casts through to the typed one.
 */
using System.Reactive;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using ReactiveUI;

namespace SyriRio.ExportPlayer.Playback
{
    public partial class PlaybackHeaderView : UserControl, IViewFor<PlaybackHeaderViewModel>
    {
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
            nameof(ViewModel),
            typeof(PlaybackHeaderViewModel),
            typeof(PlaybackHeaderView)
        );

        public PlaybackHeaderView()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                // The child view's own `ViewModel` is set, so the child builds its own bindings
                // from `EventInfo`.
                d(this.OneWayBind(ViewModel, vm => vm.EventInfo, v => v.EventInfo.ViewModel));

                d(this.OneWayBind(ViewModel, vm => vm.IsAuditLogEnabled, v => v.ToggleAuditLog.IsEnabled));
                // The tooltip appears only when the audit log is disabled. A null value removes
                // the tooltip when it is enabled.
                d(this.OneWayBind(ViewModel, vm => vm.IsAuditLogEnabled, v => v.ToggleAuditLog.ToolTip,
                    enabled => !enabled ? "Audit log is not available for this event" : null));
                d(this.OneWayBind(ViewModel, vm => vm.IsDetailsEnabled, v => v.ShowDetails.IsEnabled));

                d(this.BindCommand(ViewModel, vm => vm.ShowAuditLog, v => v.ToggleAuditLog));
                d(this.BindCommand(ViewModel, vm => vm.TogglePlaylistVisibility, v => v.TogglePlaylist));
                d(this.BindCommand(ViewModel, vm => vm.ShowDetails, v => v.ShowDetails));
            });
        }

        object IViewFor.ViewModel
        {
            get => this.ViewModel;
            // Any value that is not null and not a `PlaybackHeaderViewModel` makes the cast throw
            // an `InvalidCastException`.
            set => this.ViewModel = (PlaybackHeaderViewModel)value;
        }

        public PlaybackHeaderViewModel ViewModel
        {
            get => (PlaybackHeaderViewModel)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }
    }
}
