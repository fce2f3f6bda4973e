/*
 * WPF view for the whole timeline. While active, it binds the streams to the Streams items source
 * and keeps the scrubber's Canvas.Left equal to the container's actual width times the view
 * model's TimerPosition, recomputed whenever either value changes.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;

namespace SyriRio.UI.Playback
{
    public partial class TimelineView : IViewFor<TimelineViewModel>
    {
        public TimelineView()
        {
            InitializeComponent();
            this.WhenActivated(d =>
            { 
                d(this.OneWayBind(ViewModel, vm => vm.Streams, v => v.Streams.ItemsSource));
                // TimerPosition acts as a fraction of the width: 0.25 on an 800-pixel container
                // puts the scrubber at 200.
                d(this.WhenAnyValue(x => x.ScrubberContainer.ActualWidth, x => x.ViewModel.TimerPosition, (width, position) => (width * position))
                    .Subscribe(x => System.Windows.Controls.Canvas.SetLeft(Scrubber, x)));
            });
        }

        public static readonly System.Windows.DependencyProperty ViewModelProperty =
            System.Windows.DependencyProperty.Register("ViewModel", typeof(TimelineViewModel), typeof(TimelineView), new System.Windows.PropertyMetadata(null));

        public TimelineViewModel ViewModel
        {
            get => (TimelineViewModel)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (TimelineViewModel)value;
        }
    }
}
