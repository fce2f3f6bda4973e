/*
 * Shows the about facts in a window. While the view is activated, each AboutViewModel string is
 * bound one way into the text block of the same name. Each binding is handed to the activation's
 * disposer, so it is removed when the view deactivates. The ViewModel lives in a dependency
 * property, and the non-generic IViewFor accessor reaches it by casting.
 */
using System.Windows;
using ReactiveUI;

namespace SyriRio.ExportPlayer
{
    /// <summary>
    /// A dialog window; the OK button is the cancel button, so it and Escape close it.
    /// </summary>
    public partial class AboutView : Window, IViewFor<AboutViewModel>
    {
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register(nameof(ViewModel), typeof(AboutViewModel), typeof(AboutView));

        public AboutView()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                d(this.OneWayBind(ViewModel, vm => vm.AssemblyVersion, v => v.AssemblyVersion.Text));
                d(this.OneWayBind(ViewModel, vm => vm.FileVersion, v => v.FileVersion.Text));
                d(this.OneWayBind(ViewModel, vm => vm.AssemblyLocation, v => v.AssemblyLocation.Text));
                d(this.OneWayBind(ViewModel, vm => vm.RunningAs, v => v.RunningAs.Text));
                d(this.OneWayBind(ViewModel, vm => vm.NetworkHost, v => v.NetworkHost.Text));
                d(this.OneWayBind(ViewModel, vm => vm.WindowsVersion, v => v.WindowsVersion.Text));
            });
        }

        object IViewFor.ViewModel
        {
            get { return ViewModel; }
            // A value of any other type throws InvalidCastException here; null passes the cast and
            // clears the view model.
            set { ViewModel = (AboutViewModel)value; }
        }

        public AboutViewModel ViewModel
        {
            get { return (AboutViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }
    }
}
