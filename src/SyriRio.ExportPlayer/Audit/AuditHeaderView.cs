/*
 * Header bar of the audit screen that wires the view model's event info, its print, expand,
 * collapse and close commands, and the expand/collapse buttons' visibility and tooltips onto the
 * XAML controls. All bindings are made inside WhenActivated and handed to the disposal callback,
 * so they last only while the control is activated.
 */
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;

using ReactiveUI;

namespace SyriRio.ExportPlayer.Audit
{
    public partial class AuditHeaderView : UserControl, IViewFor<AuditHeaderViewModel>
    {
        /// <summary>
        /// Backing dependency property so ViewModel can be set through WPF binding as well as in
        /// code.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register(nameof(ViewModel), typeof(AuditHeaderViewModel), typeof(AuditHeaderView));

        object IViewFor.ViewModel
        {
            get { return ViewModel; }
            // The cast throws if anything other than an AuditHeaderViewModel is assigned through
            // the IViewFor interface.
            set { ViewModel = (AuditHeaderViewModel)value; }
        }
        
        public AuditHeaderViewModel ViewModel
        {
            get { return (AuditHeaderViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }
        
        public AuditHeaderView()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                d(this.OneWayBind(ViewModel, vm => vm.EventInfo, v => v.EventInfo.ViewModel));
                d(this.OneWayBind(ViewModel, vm => vm.AreDomTogglesVisible, v => v.ExpandAll.Visibility));
                d(this.OneWayBind(ViewModel, vm => vm.AreDomTogglesVisible, v => v.CollapseAll.Visibility));
                d(this.BindCommand(ViewModel, vm => vm.PrintAuditLog, v => v.PrintAuditLog));
                d(this.BindCommand(ViewModel, vm => vm.ExpandAll, v => v.ExpandAll));
                // The tooltip is cleared when the toggles are hidden, so a collapsed button keeps
                // no stale hint.
                d(this.OneWayBind(ViewModel, vm => vm.AreDomTogglesVisible, v => v.ExpandAll.ToolTip, (isVisible) => isVisible ? "Expand all of the items in the audit log." : null));
                d(this.OneWayBind(ViewModel, vm => vm.AreDomTogglesVisible, v => v.CollapseAll.ToolTip, (isVisible) => isVisible ? "Collapse all of the items in the audit log." : null));
                d(this.BindCommand(ViewModel, vm => vm.CollapseAll, v => v.CollapseAll));
                d(this.BindCommand(ViewModel, vm => vm.Close, v => v.Close));
            });
        }
    }
}
