/*
 * Wires the start screen's two buttons to the view model's OpenFile and OpenFolder commands while
 * the view is activated, so a click executes the command. The ViewModel is kept in a dependency
 * property that both IViewFor accessors share, and the non-generic setter casts, so any other type
 * throws.
 */
using System.Windows;
using System.Windows.Controls;
using ReactiveUI;

namespace SyriRio.ExportPlayer
{
    public partial class CleanSlateView : UserControl, IViewFor<CleanSlateViewModel>
    {
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register(nameof(ViewModel), typeof(CleanSlateViewModel), typeof(CleanSlateView));

        public CleanSlateView()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                d(this.BindCommand(ViewModel, vm => vm.OpenFile, v => v.OpenFile));
                d(this.BindCommand(ViewModel, vm => vm.OpenFolder, v => v.OpenFolder));
            });
        }

        object IViewFor.ViewModel
        {
            get { return ViewModel; }
            set { ViewModel = (CleanSlateViewModel)value; }
        }

        public CleanSlateViewModel ViewModel
        {
            get { return (CleanSlateViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }
    }
}
