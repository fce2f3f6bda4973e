/*
 * Shows an event's details read-only in a WPF user control by binding a ReactiveUI view model to
 * named XAML elements. The ViewModel dependency property holds the model. WhenActivated creates
 * the bindings when the control activates and disposes them through the callback when it
 * deactivates, so they exist only while the control is shown. A busy flag swaps a busy indicator
 * for the content panel, and an export-player context hides the edit button and the file location.
 */
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using ReactiveUI;

namespace SyriRio.UI.Playback
{
    public partial class ReadOnlyEventDetailsView :
        UserControl,
        IViewFor<ReadOnlyEventDetailsViewModel>
    {
        /// <summary>
        /// Storing the view model in a dependency property lets XAML or data binding assign it, and
        /// the activation bindings follow its changes.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(ReadOnlyEventDetailsViewModel), typeof(ReadOnlyEventDetailsView));

        public ReadOnlyEventDetailsView()
        {
            // This runs first so that named elements such as Edit and Category exist before the
            // bindings reference them.
            InitializeComponent();

            this.WhenActivated(d =>
            {
                // The selector maps true to Hidden rather than Collapsed, so the button keeps its
                // layout space in an export player.
                d(this.OneWayBind(ViewModel,
                    vm => vm.IsContextExportPlayer,
                    v => v.Edit.Visibility,
                    isExportPlayer => isExportPlayer ? Visibility.Hidden : Visibility.Visible));
                d(this.OneWayBind(ViewModel,
                    vm => vm.IsContextExportPlayer,
                    v => v.FileLocationLabel.Visibility,
                    isExportPlayer => isExportPlayer ? Visibility.Hidden : Visibility.Visible));
                d(this.OneWayBind(ViewModel, vm => vm.IsOffline, v => v.OfflineLabel.Visibility));
                d(this.OneWayBind(ViewModel, vm => vm.CategoryName, v => v.Category.Text));
                d(this.OneWayBind(ViewModel, vm => vm.OfficerName, v => v.OfficerName.Text));
                d(this.OneWayBind(ViewModel, vm => vm.BadgeNumber, v => v.Badge.Text));
                d(this.OneWayBind(ViewModel, vm => vm.DeviceName, v => v.DeviceId.Text));
                d(this.OneWayBind(ViewModel, vm => vm.StartTime, v => v.StartTime.Text));
                d(this.OneWayBind(ViewModel, vm => vm.Reid, v => v.Reid.Text));
                d(this.OneWayBind(ViewModel, vm => vm.TotalFileSize, v => v.TotalSize.Text));
                d(this.OneWayBind(ViewModel, vm => vm.RootPath, v => v.FileLocation.Text));
                d(this.OneWayBind(ViewModel, vm => vm.IsBusy, v => v.IsBusy.Visibility));
                // The Inverse hint shows the content panel only when IsBusy is false, the opposite
                // of the busy indicator bound above.
                d(this.OneWayBind(ViewModel,
                    vm => vm.IsBusy,
                    v => v.ContentPanel.Visibility,
                    conversionHint: BooleanToVisibilityHint.Inverse));
                d(this.OneWayBind(ViewModel,
                    vm => vm.HasSecondaryTags,
                    v => v.SecondaryTagsContainer.Visibility));
                d(this.OneWayBind(ViewModel,
                    vm => vm.LeftColumnSecondaryTags,
                    v => v.LeftColumnSecondaryTags.ItemsSource));
                d(this.OneWayBind(ViewModel,
                    vm => vm.RightColumnSecondaryTags,
                    v => v.RightColumnSecondaryTags.ItemsSource));

                d(this.BindCommand(ViewModel, vm => vm.Edit, v => v.Edit));
                d(this.BindCommand(ViewModel, vm => vm.Close, v => v.Close));
            });
        }

        public ReadOnlyEventDetailsViewModel ViewModel
        {
            get { return (ReadOnlyEventDetailsViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        object IViewFor.ViewModel
        {
            get { return ViewModel; }
            // The cast throws InvalidCastException if a non-null object of another type is
            // assigned through the interface.
            set { ViewModel = (ReadOnlyEventDetailsViewModel)value; }
        }
    }
}
