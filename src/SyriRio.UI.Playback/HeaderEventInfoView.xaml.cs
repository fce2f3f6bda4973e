/*
 * WPF code-behind that, while the view is active, one-way binds the header's labels and device
 * icon to a HeaderEventInfoViewModel. The bindings are released when the view deactivates. The
 * view model is kept in a dependency property that backs both the typed and the IViewFor ViewModel
 * properties.
 */
using System.Reactive.Disposables;
using System.Windows;
using SyriRio.Elx;
using SyriRio.Elx.Enumerations;
using SyriRio.UI.Playback.Extensions;
using ReactiveUI;

namespace SyriRio.UI.Playback
{
    public partial class HeaderEventInfoView : IViewFor<HeaderEventInfoViewModel>
    {
        /// <summary>
        /// Backing store for ViewModel, with a default of null until a view model is assigned.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register( "ViewModel", typeof( HeaderEventInfoViewModel ), typeof( HeaderEventInfoView ), new PropertyMetadata( null ) );

        public HeaderEventInfoView()
        {
            InitializeComponent();

            // Each binding is handed to d, so it is disposed when the view deactivates and created
            // again on the next activation.
            this.WhenActivated( d =>
                                {
                                    d( this.OneWayBind( ViewModel, vm => vm.PartInformation, v => v.PartInformation.Content ) );
                                    // The part label collapses when PartInformation is null or
                                    // empty, as it is for an unsplit event, so it takes no layout
                                    // space.
                                    d( this.OneWayBind( ViewModel, vm => vm.PartInformation, v => v.PartInformation.Visibility, info => string.IsNullOrEmpty( info ) ? Visibility.Collapsed : Visibility.Visible ) );
                                    d( this.OneWayBind( ViewModel, vm => vm.CategoryName, v => v.Category.Text ) );
                                    d( this.OneWayBind( ViewModel, vm => vm.StartDate, v => v.StartDate.Text ) );
                                    d( this.OneWayBind( ViewModel, vm => vm.StartTime, v => v.StartTime.Text ) );
                                    d( this.OneWayBind( ViewModel, vm => vm.OfficerName, v => v.Officer.Text ) );
                                    d( this.OneWayBind( ViewModel, vm => vm.DeviceName, v => v.DeviceName.Text ) );
                                    // The device type is mapped through GetPackIconKind to choose
                                    // which icon is shown.
                                    d( this.OneWayBind( ViewModel, vm => vm.DvrDeviceType, v => v.DeviceIcon.Kind, type => type.GetPackIconKind() ) );
                                } );

        }

        public HeaderEventInfoViewModel ViewModel
        {
            get => (HeaderEventInfoViewModel)GetValue( ViewModelProperty );
            set => SetValue( ViewModelProperty, value );
        }

        /// <summary>
        /// Explicit IViewFor implementation used by ReactiveUI. The setter casts, so assigning an
        /// object of another type throws InvalidCastException.
        /// </summary>
        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (HeaderEventInfoViewModel)value;
        }
    }
}
