/*
 * Displays one recorded event's camera group: its camera list, part information, category,
 * officer, device name, start time and date, and a device-type icon. All bindings are created
 * inside `WhenActivated` and registered with `d`, so they are disposed when the view deactivates.
 * Several values are bound twice, to a text and to a tooltip. The view model lives in a dependency
 * property, and the non-generic `IViewFor` accessor casts to the typed one.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using ReactiveUI;
using SyriRio.UI.Playback.Extensions;

namespace SyriRio.ExportPlayer.Playback
{
    public partial class RecordedEventCamerasView : UserControl, IViewFor<RecordedEventCamerasViewModel>
    {
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
            nameof(ViewModel),
            typeof(RecordedEventCamerasViewModel),
            typeof(RecordedEventCamerasView)
        );

        public RecordedEventCamerasView()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                // The cameras are shown in an items control, and each item is rendered by whatever
                // template or view the XAML supplies.
                d(this.OneWayBind(ViewModel, vm => vm.Cameras, v => v.Cameras.ItemsSource));

                d(this.OneWayBind(ViewModel, vm => vm.PartInformation, v => v.PartInformation.Content));
                // If `PartInformation` is null or empty, the label is collapsed, so it takes up no
                // layout space instead of showing an empty box.
                d(this.OneWayBind(
                    ViewModel, 
                    vm => vm.PartInformation, 
                    v => v.PartInformation.Visibility,
                    info => string.IsNullOrEmpty(info) ? Visibility.Collapsed : Visibility.Visible)
                );

                // Category, officer and device name each set both the visible text and a tooltip
                // holding the same string.
                d(this.OneWayBind(ViewModel, vm => vm.Category, v => v.Category.Text));
                d(this.OneWayBind(ViewModel, vm => vm.Category, v => v.Category.ToolTip));

                d(this.OneWayBind(ViewModel, vm => vm.OfficerName, v => v.Officer.Text));
                d(this.OneWayBind(ViewModel, vm => vm.OfficerName, v => v.Officer.ToolTip));

                d(this.OneWayBind(ViewModel, vm => vm.DeviceName, v => v.DeviceName.Text));
                d(this.OneWayBind(ViewModel, vm => vm.DeviceName, v => v.DeviceName.ToolTip));

                d(this.OneWayBind(ViewModel, vm => vm.StartTime, v => v.StartTime.Text));
                d(this.OneWayBind(ViewModel, vm => vm.StartDate, v => v.StartDate.Text));

                // The `GetPackIconKind` extension maps the device type to an icon kind, and the
                // icon updates whenever `DvrDeviceType` changes.
                d(this.OneWayBind(ViewModel, vm => vm.DvrDeviceType, v => v.DeviceIcon.Kind, type => type.GetPackIconKind()));
            });
        }

        object IViewFor.ViewModel
        {
            get => this.ViewModel;
            // Any value that is not null and not a `RecordedEventCamerasViewModel` makes the cast
            // throw an `InvalidCastException`.
            set => this.ViewModel = (RecordedEventCamerasViewModel)value;
        }

        public RecordedEventCamerasViewModel ViewModel
        {
            get => (RecordedEventCamerasViewModel)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }
    }
}
