/*
 * Header view model holding the event info and three plain signal commands; AuditViewModel
 * subscribes to those commands and supplies AreDomTogglesVisible.
 */
using System.Windows;

using ReactiveUI;
using ReactiveUI.Fody.Helpers;

using SyriRio.UI.Playback;
using SyriRio.UI.Reactive;

namespace SyriRio.ExportPlayer.Audit
{
    public class AuditHeaderViewModel : ReactiveViewModel
    {
        public AuditHeaderViewModel(HeaderEventInfoViewModel eventInfo)
        {
            this.EventInfo = eventInfo;
            this.PrintAuditLog = ReactiveCommand.Create();
            this.ExpandAll = ReactiveCommand.Create();
            this.CollapseAll = ReactiveCommand.Create();
        }

        public HeaderEventInfoViewModel EventInfo { get; }
        public ReactiveCommand<object> PrintAuditLog { get; }
        public ReactiveCommand<object> ExpandAll { get; }
        public ReactiveCommand<object> CollapseAll { get; }
        
        /// <summary>
        /// No pipeline in this class feeds this property; AuditViewModel sets it from the HTML
        /// log's visibility.
        /// </summary>
        [ObservableAsProperty]
        public bool AreDomTogglesVisible { get; }

    }
}
