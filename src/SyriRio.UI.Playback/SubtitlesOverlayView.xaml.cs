/*
 * Draws an overlay of recording details over playback. On activation it one-way binds the view
 * model's time, department, officer, device, GPS and speed values into labels, and its vehicle and
 * microphone flags into status indicators. Every binding goes to the activation callback, so the
 * bindings are released when the view deactivates and made again on the next activation.
 */
namespace SyriRio.UI.Playback
{
    using System.Windows;
    using System.Windows.Controls;
    using ReactiveUI;

    public partial class SubtitlesOverlayView : IViewFor<SubtitlesOverlayViewModel>
    {
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(nameof(ViewModel), typeof(SubtitlesOverlayViewModel), typeof(SubtitlesOverlayView), new PropertyMetadata(null));

        public SubtitlesOverlayView()
        {
            this.InitializeComponent();

            this.WhenActivated(
                disposables =>
                {
                    // A bool is bound to Visibility here, which relies on ReactiveUI's type
                    // conversion, so a false IsVisible hides the whole overlay rather than single
                    // labels.
                    disposables(this.OneWayBind(ViewModel, vm => vm.IsVisible, view => view.Visibility));

                    disposables(this.OneWayBind(ViewModel, vm => vm.CurrentTime, view => view.CurrentTime.Content));

                    disposables(this.OneWayBind(ViewModel, vm => vm.Department, view => view.Department.Content));

                    disposables(this.OneWayBind(ViewModel, vm => vm.Officer, view => view.Officer.Content));

                    disposables(this.OneWayBind(ViewModel, vm => vm.DeviceName, view => view.DeviceName.Content));

                    disposables(this.OneWayBind(ViewModel, vm => vm.GpsCoordinates, view => view.GpsCoordinates.Content));

                    disposables(this.OneWayBind(ViewModel, vm => vm.PatrolSpeed, view => view.PatrolSpeed.Content));

                    disposables(this.OneWayBind(ViewModel, vm => vm.TargetSpeed, view => view.TargetSpeed.Content));

                    disposables(this.OneWayBind(ViewModel, vm => vm.FastLockSpeed, view => view.FastLockSpeed.Content));

                    // One flag governs the lights, brakes and siren indicators together. The
                    // microphone indicator is not tied to this flag.
                    disposables(this.OneWayBind(ViewModel, vm => vm.ShowVehicleStatusIndicators, view => view.LightsOn.Visibility));

                    disposables(this.OneWayBind(ViewModel, vm => vm.ShowVehicleStatusIndicators, view => view.BrakesOn.Visibility));

                    disposables(this.OneWayBind(ViewModel, vm => vm.ShowVehicleStatusIndicators, view => view.SirenOn.Visibility));

                    // Each indicator shows Good when its flag is true and Bad when it is false.
                    // For example, SirenOn false gives the siren indicator Status.Bad, even while
                    // ShowVehicleStatusIndicators keeps it visible.
                    disposables(this.OneWayBind(this.ViewModel, vm => vm.MicOn, v => v.MicOn.Status, on => on ? Status.Good : Status.Bad));
                    disposables(this.OneWayBind(this.ViewModel, vm => vm.SirenOn, v => v.SirenOn.Status, on => on ? Status.Good : Status.Bad));
                    disposables(this.OneWayBind(this.ViewModel, vm => vm.LightsOn, v => v.LightsOn.Status, on => on ? Status.Good : Status.Bad));
                    disposables(this.OneWayBind(this.ViewModel, vm => vm.BrakesOn, v => v.BrakesOn.Status, on => on ? Status.Good : Status.Bad));
                });
        }

        public SubtitlesOverlayViewModel ViewModel
        {
            get => (SubtitlesOverlayViewModel)this.GetValue(ViewModelProperty);
            set => this.SetValue(ViewModelProperty, value);
        }

        object IViewFor.ViewModel
        {
            get => this.ViewModel;
            set => this.ViewModel = (SubtitlesOverlayViewModel)value;
        }
    }
}
