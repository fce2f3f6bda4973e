/*
 * Hosts two browser controls, one for the HTML audit log and one for the legacy log, and shows
 * whichever the view model selects. Each control navigates to its path from the view model.
 * View-model signals run the expandAll and collapseAll page scripts or open the print dialog of
 * the loaded document. The wait cursor is shown while either browser is navigating.
 */
using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using log4net;
using mshtml;

using ReactiveUI;

using SyriRio.UI.Reactive;

namespace SyriRio.ExportPlayer.Audit
{
    public partial class AuditView : UserControl, IViewFor<AuditViewModel>
    {
        /// <summary>
        /// Backing dependency property so ViewModel can be set through WPF binding as well as in
        /// code.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register(nameof(ViewModel), typeof(AuditViewModel), typeof(AuditView), new PropertyMetadata(null));

        public AuditViewModel ViewModel
        {
            get { return (AuditViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        object IViewFor.ViewModel
        {
            get { return ViewModel; }
            set { ViewModel = (AuditViewModel)value; }
        }

        public AuditView()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                d(this.OneWayBind(ViewModel, vm => vm.Header, v => v.Header.ViewModel));

                // The two visibilities are opposite, so exactly one browser is shown at any time.
                d(this.OneWayBind(ViewModel, vm => vm.IsHtmlAuditLogVisible, v => v.AuditLog.Visibility, isHtml => isHtml ? Visibility.Visible : Visibility.Collapsed));
                d(this.OneWayBind(ViewModel, vm => vm.IsHtmlAuditLogVisible, v => v.LegacyAuditLog.Visibility, isHtml => isHtml ? Visibility.Collapsed : Visibility.Visible));

                // A blank or whitespace path navigates to about:blank rather than building a Uri
                // from it; for example a path of "" clears the page. Otherwise the local file path
                // is turned into a Uri.
                d(this.WhenAnyValue(v => v.ViewModel.AuditLogPath).Select(x => string.IsNullOrWhiteSpace(x) ? new Uri("about:blank") : new Uri(x)).Subscribe(x => AuditLog.Navigate(x)));
                d(this.WhenAnyValue(v => v.ViewModel.LegacyAuditLogPath).Select(x => string.IsNullOrWhiteSpace(x) ? new Uri("about:blank") : new Uri(x)).Subscribe(x => LegacyAuditLog.Navigate(x)));

                // Only the HTML browser is scripted, because the header shows the expand and
                // collapse buttons only while the HTML log is visible.
                d(this.WhenAnyObservable(x => x.ViewModel.ExpandAll).Subscribe(_ => AuditLog.InvokeScript("expandAll")));
                d(this.WhenAnyObservable(x => x.ViewModel.CollapseAll).Subscribe(_ => AuditLog.InvokeScript("collapseAll")));
                // When the browser holds no HTML document, the cast yields null and the print is
                // skipped; passing true asks for the print dialog.
                d(this.WhenAnyObservable(x => x.ViewModel.PrintHtmlLog).Subscribe(_ => (AuditLog.Document as IHTMLDocument2)?.execCommand("Print", true, null)));
                d(this.WhenAnyObservable(x => x.ViewModel.PrintLegacyAuditLog).Subscribe(_ => (LegacyAuditLog.Document as IHTMLDocument2)?.execCommand("Print", true, null)));

                // The wait cursor is set on Navigating and put back to the arrow on Navigated; the
                // legacy browser below gets the same pair.
                d(Observable.FromEventPattern<System.Windows.Navigation.NavigatingCancelEventHandler, System.Windows.Navigation.NavigatingCancelEventArgs>(h => AuditLog.Navigating += h, h => AuditLog.Navigating -= h)
                    .Subscribe(_ => { Cursor = Cursors.Wait; }));
                d(Observable.FromEventPattern<System.Windows.Navigation.NavigatedEventHandler, System.Windows.Navigation.NavigationEventArgs>(h => AuditLog.Navigated += h, h => AuditLog.Navigated -= h)
                    .Subscribe(_ => { Cursor = Cursors.Arrow; }));

                d(Observable.FromEventPattern<System.Windows.Navigation.NavigatingCancelEventHandler, System.Windows.Navigation.NavigatingCancelEventArgs>(h => LegacyAuditLog.Navigating += h, h => LegacyAuditLog.Navigating -= h)
                    .Subscribe(_ => { Cursor = Cursors.Wait; }));
                d(Observable.FromEventPattern<System.Windows.Navigation.NavigatedEventHandler, System.Windows.Navigation.NavigationEventArgs>(h => LegacyAuditLog.Navigated += h, h => LegacyAuditLog.Navigated -= h)
                    .Subscribe(_ => { Cursor = Cursors.Arrow; }));
            });
        }
    }
}
