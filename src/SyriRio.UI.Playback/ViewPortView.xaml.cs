using System;
using System.Reactive.Linq;
using ReactiveUI;
using System.Windows;
using System.Windows.Controls;
using SyriRio.UI.Playback.Extensions;

namespace SyriRio.UI.Playback
{
    /// <summary>
    /// One view port: its own VLC player with the subtitles overlay on top, and the message that
    /// counts down to the next interval.
    /// </summary>
    public partial class ViewPortView : UserControl, IViewFor<ViewPortViewModel>
    {
        public static readonly DependencyProperty ViewModelProperty
        = DependencyProperty.Register(nameof(ViewModel), typeof(ViewPortViewModel), typeof(ViewPortView), new PropertyMetadata(null));

        public ViewPortViewModel ViewModel
        {
            get { return (ViewPortViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        object IViewFor.ViewModel
        {
            get { return ViewModel; }
            set { ViewModel = (ViewPortViewModel)value; }
        }

        public ViewPortView()
        {
            this.InitializeComponent();

            this.WhenActivated(d =>
            {
                // The view model drives this view's player. A snapshot renders the picture with
                // its overlay, on the UI thread since it reads the visual tree.
                d(this.WhenAnyValue(x => x.ViewModel).WhereNotNull().Subscribe(vm =>
                {
                    vm.CreateViewportImage = () => Observable.Start(() => Viewport.ToBitmap(), RxApp.MainThreadScheduler);
                }));

                // A view port that is not shown (the right one in single and one-up) gets no media,
                // and its player would stay unloaded and hold the master timer paused. The player
                // goes to the view model once the view port is first shown, and stays there.
                var shown = Observable.FromEvent<DependencyPropertyChangedEventHandler, bool>(
                        h => (s, e) => h((bool)e.NewValue), h => IsVisibleChanged += h, h => IsVisibleChanged -= h)
                    .StartWith(IsVisible).FirstAsync(visible => visible);
                d(this.WhenAnyValue(x => x.ViewModel).WhereNotNull().CombineLatest(shown, (vm, _) => vm).Subscribe(vm => vm.VideoPlayer = Player));

                d(this.OneWayBind(this.ViewModel, vm => vm.Subtitles, v => v.Subtitles.ViewModel));
                d(this.OneWayBind(this.ViewModel, vm => vm.NextIntervalInTime, v => v.NextIntervalMessage.Text));
                d(this.OneWayBind(this.ViewModel, vm => vm.ShouldShowNextIntervalMessage, v => v.NextIntervalMessage.Visibility));

                // The audio-only view port is heard, not seen: its picture would cover the left video.
                d(this.OneWayBind(this.ViewModel, vm => vm.Role, v => v.Player.Visibility, role => role == CameraPlaybackRole.AudioOnly ? Visibility.Hidden : Visibility.Visible));
            });
        }
    }
}
