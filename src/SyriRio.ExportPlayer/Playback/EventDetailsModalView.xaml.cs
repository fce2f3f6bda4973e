/*
 * WPF view for the event details modal. When activated, it binds the view model's ActiveItem into
 * the Host control's ViewModel, so whatever item the modal activates is what the host shows.
 * ViewModel lives in a dependency property, so WPF binding and ReactiveUI's IViewFor read and
 * write the same value.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using ReactiveUI;

namespace SyriRio.ExportPlayer.Playback;

public partial class EventDetailsModalView : UserControl, IViewFor<EventDetailsModalViewModel>
{
    public static readonly System.Windows.DependencyProperty ViewModelProperty = System.Windows.DependencyProperty.Register(nameof(ViewModel), typeof(EventDetailsModalViewModel), typeof(EventDetailsModalView), new ());

    public EventDetailsModalView()
    {
        InitializeComponent();

        this.WhenActivated(d => d(this.OneWayBind(ViewModel, vm => vm.ActiveItem, v => v.Host.ViewModel)));
    }

    public EventDetailsModalViewModel ViewModel
    {
        [SuppressMessage("ReSharper", "UnusedMember.Global")]
        get => (EventDetailsModalViewModel) GetValue(ViewModelProperty);
        set => SetValue(ViewModelProperty, value);
    }

    object? IViewFor.ViewModel
    {
        get => ViewModel;
        set => ViewModel = (EventDetailsModalViewModel) value!;
    }
}
