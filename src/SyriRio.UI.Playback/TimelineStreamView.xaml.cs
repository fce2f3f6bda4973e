/*
 * WPF view for one timeline stream. While active, it binds the view model's display name to the
 * Header text and its intervals to the Intervals items source, and the disposal callback from
 * WhenActivated releases both bindings on deactivation. The ViewModel property is backed by a
 * dependency property, and the untyped IViewFor.ViewModel casts to and from it.
 */
using System.Reactive.Disposables;
using ReactiveUI;

namespace SyriRio.UI.Playback
{
    public partial class TimelineStreamView : IViewFor<TimelineStreamViewModel>
    {
        public TimelineStreamView()
        {
            InitializeComponent();
            this.WhenActivated(d =>
            {
                d(this.OneWayBind(ViewModel, vm => vm.DisplayName, v => v.Header.Text));
                d(this.OneWayBind(ViewModel, vm => vm.Intervals, v => v.Intervals.ItemsSource));
            });
        }

        public static readonly System.Windows.DependencyProperty ViewModelProperty =
            System.Windows.DependencyProperty.Register("ViewModel", typeof(TimelineStreamViewModel), typeof(TimelineStreamView), new System.Windows.PropertyMetadata(null));

        public TimelineStreamViewModel ViewModel
        {
            get => (TimelineStreamViewModel)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (TimelineStreamViewModel)value;
        }
    }
}
