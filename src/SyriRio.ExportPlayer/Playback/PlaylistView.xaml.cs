/*
 * WPF view for the playlist. On activation it fills the RecordedEvents list from CameraGroups,
 * enables or disables that list and picks the cursor from IsEnabled, and scrolls to the top
 * whenever Cameras changes. Each binding is handed to the activation disposable and released on
 * deactivation.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using System.Windows.Input;
using ReactiveUI;

namespace SyriRio.ExportPlayer.Playback;

public partial class PlaylistView : UserControl, IViewFor<PlaylistViewModel>
{
    public static readonly System.Windows.DependencyProperty ViewModelProperty = System.Windows.DependencyProperty.Register(nameof(ViewModel), typeof(PlaylistViewModel), typeof(PlaylistView));

    public PlaylistView()
    {
        InitializeComponent();

        this.WhenActivated(d =>
        {
            d(this.OneWayBind(ViewModel,
                vm  => vm.CameraGroups,
                v   => v.RecordedEvents.ItemsSource));

            d(this.OneWayBind(ViewModel,
                vm  => vm.IsEnabled,
                v   => v.RecordedEvents.IsEnabled));

            // IsEnabled doubles as the loaded flag here: false puts the wait cursor over the whole
            // view.
            d(this.OneWayBind(ViewModel,
                vm  => vm.IsEnabled,
                v   => v.Cursor,
                isLoaded => isLoaded
                    ? System.Windows.Input.Cursors.Arrow
                    : System.Windows.Input.Cursors.Wait));

            // WhenAnyValue emits the current value on subscribe, so the view also scrolls to the
            // top each time it activates.
            d(this.WhenAnyValue(x => x.ViewModel.Cameras)
                .Subscribe(_ => ScrollViewer.ScrollToTop()));
        });
    }

    public PlaylistViewModel ViewModel
    {
        [SuppressMessage("ReSharper", "UnusedMember.Global")]
        get => (PlaylistViewModel) GetValue(ViewModelProperty);
        set => SetValue(ViewModelProperty, value);
    }

    object IViewFor.ViewModel { get => ViewModel; set => ViewModel = (PlaylistViewModel) value; }
}
