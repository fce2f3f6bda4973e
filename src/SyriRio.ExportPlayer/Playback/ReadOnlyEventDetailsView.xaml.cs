/*
 * WPF view that shows one recorded event's details read-only. On activation it binds the category,
 * officer, device, start time and reid texts, the secondary tags' visibility and their two
 * columns. It also wires the Close button to the view model's Close command. Every binding is
 * handed to the activation disposable, so it is released when the view deactivates.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using ReactiveUI;

namespace SyriRio.ExportPlayer.Playback;

public partial class ReadOnlyEventDetailsView : UserControl, IViewFor<ReadOnlyEventDetailsViewModel>
{
    public static readonly System.Windows.DependencyProperty ViewModelProperty = System.Windows.DependencyProperty.Register(nameof(ViewModel), typeof(ReadOnlyEventDetailsViewModel), typeof(ReadOnlyEventDetailsView), new ());

    public ReadOnlyEventDetailsView()
    {
        InitializeComponent();

        this.WhenActivated(d =>
        {
            d(this.OneWayBind(ViewModel, vm => vm.CategoryName,                 v => v.Category.Text));
            d(this.OneWayBind(ViewModel, vm => vm.OfficerName,                  v => v.OfficerName.Text));
            // DeviceName fills the element named DeviceId.
            d(this.OneWayBind(ViewModel, vm => vm.DeviceName,                   v => v.DeviceId.Text));
            d(this.OneWayBind(ViewModel, vm => vm.StartTime,                    v => v.StartTime.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Reid,                         v => v.Reid.Text));
            // HasSecondaryTags is bound straight to Visibility, so this relies on ReactiveUI's
            // binding converters to turn the view model value into a Visibility.
            d(this.OneWayBind(ViewModel, vm => vm.HasSecondaryTags,             v => v.SecondaryTagsContainer.Visibility));
            d(this.OneWayBind(ViewModel, vm => vm.LeftColumnSecondaryTags,      v => v.LeftColumnSecondaryTags.ItemsSource));
            d(this.OneWayBind(ViewModel, vm => vm.RightColumnSecondaryTags,     v => v.RightColumnSecondaryTags.ItemsSource));
            d(this.BindCommand(ViewModel, vm => vm.Close,                       v => v.Close));
        });
    }

    public ReadOnlyEventDetailsViewModel ViewModel
    {
        [SuppressMessage("ReSharper", "UnusedMember.Global")]
        get => (ReadOnlyEventDetailsViewModel) GetValue(ViewModelProperty);
        set => SetValue(ViewModelProperty, value);
    }

    object? IViewFor.ViewModel { get => ViewModel; set => ViewModel = (ReadOnlyEventDetailsViewModel) value!; }
}
