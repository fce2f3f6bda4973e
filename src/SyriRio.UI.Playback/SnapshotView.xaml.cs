/*
 * Shows a snapshot preview. When the view is activated, it wires its Close and Save buttons to the
 * view model's commands and shows the view model's BitmapImage in the image holder. Each binding
 * is handed to the activation callback, so it is disposed when the view deactivates.
 */
namespace SyriRio.UI.Playback
{
    using System.Windows;
    using System.Windows.Controls;
    using ReactiveUI;

    public partial class SnapshotView : IViewFor<SnapshotViewModel>
    {
        /// <summary>
        /// This is stored as a dependency property, so the view model can be assigned through WPF
        /// binding as well as from code. It stays null until one is set.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(nameof(ViewModel), typeof(SnapshotViewModel), typeof(SnapshotView), new PropertyMetadata(null));

        public SnapshotView()
        {
            this.InitializeComponent();

            this.WhenActivated(
                disposables =>
                {
                    // Bind the command buttons on the view to the
                    // commands on the ViewModel
                    disposables(this.BindCommand(
                            this.ViewModel,
                            viewModel => viewModel.Close,
                            view => view.Close));

                    disposables(this.BindCommand(
                            this.ViewModel,
                            viewModel => viewModel.Save,
                            view => view.Save));

                    disposables(this.OneWayBind(this.ViewModel, vm => vm.BitmapImage, v => v.SnapShotImageHolder.Source));
                });
        }

        public SnapshotViewModel ViewModel
        {
            get => (SnapshotViewModel)this.GetValue(ViewModelProperty);
            set => this.SetValue(ViewModelProperty, value);
        }

        object IViewFor.ViewModel
        {
            get => this.ViewModel;
            set => this.ViewModel = (SnapshotViewModel)value;
        }
    }
}
