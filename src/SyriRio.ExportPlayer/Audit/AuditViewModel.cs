/*
 * Turns the recorded main event into paths for the HTML and legacy audit logs and decides which
 * one is shown. The choice is pushed to the header's AreDomTogglesVisible. Header commands are
 * routed here: print goes to the command for the visible log, and close, expand and collapse are
 * forwarded as they are. AuditView subscribes to the resulting properties and commands.
 */
using System;
using System.Reactive.Linq;

using log4net;

using ReactiveUI;
using ReactiveUI.Fody.Helpers;

using SuccincT.Options;

using SyriRio.Elx;
using SyriRio.UI.Playback;
using SyriRio.UI.Reactive;

namespace SyriRio.ExportPlayer.Audit
{
    public class AuditViewModel : ReactiveViewModel
    {
        public AuditViewModel(AuditHeaderViewModel header, IPlaybackRecordedEventService recordedEventService)
        {
            Header = header;
            PrintHtmlLog = ReactiveCommand.Create();
            PrintLegacyAuditLog = ReactiveCommand.Create();
            ExpandAll = ReactiveCommand.Create();
            CollapseAll = ReactiveCommand.Create();

            recordedEventService.MainEvent
                .Select(x => x?.AuditLogPath ?? Option<Uri>.None())
                .Select(x => x.HasValue ? x.Value.LocalPath : string.Empty)
                .ApplyUiSchedulers()
                .ToPropertyEx(this, x => x.AuditLogPath);

            recordedEventService.MainEvent
                .Select(x => x?.LegacyAuditLogPath ?? Option<Uri>.None())
                .Select(x => x.HasValue ? x.Value.LocalPath : string.Empty)
                .ApplyUiSchedulers()
                .ToPropertyEx(this, x => x.LegacyAuditLogPath);

            // The HTML log counts as visible only when its path is non-blank, and starts as false
            // before the first event arrives.
            this.WhenAnyValue(vm => vm.AuditLogPath)
                .Select(x => !string.IsNullOrWhiteSpace(x))
                .Do(x => this.Log().Debug($"The html audit log's visibility has been set to {x}"))
                .ToPropertyEx(this, vm => vm.IsHtmlAuditLogVisible, false);

            // The result is written onto the header's property, so the header's toggles follow the
            // HTML log's visibility.
            this.WhenAnyValue(vm => vm.IsHtmlAuditLogVisible)
                .ApplyUiSchedulers()
                .ToPropertyEx(header, vm => vm.AreDomTogglesVisible, false);

            // Visibility is read when the print command fires, and this pipeline and the next one
            // filter true and false, so each press prints exactly one log.
            Header.PrintAuditLog.Select(_ => IsHtmlAuditLogVisible)
                .WhenTrue()
                .ApplyUiSchedulers()
                .InvokeCommand(PrintHtmlLog);

            Header.PrintAuditLog.Select(_ => IsHtmlAuditLogVisible)
                .WhenFalse()
                .ApplyUiSchedulers()
                .InvokeCommand(PrintLegacyAuditLog);
                
            Header.Close.InvokeCommand(Close);
            header.ExpandAll.InvokeCommand(this.ExpandAll);
            header.CollapseAll.InvokeCommand(this.CollapseAll);
        }

        public AuditHeaderViewModel Header { get; }

        [ObservableAsProperty]
        public string AuditLogPath { get; }
        [ObservableAsProperty]
        public string LegacyAuditLogPath { get; }
        [ObservableAsProperty]
        public bool IsBusy { get; }
        [ObservableAsProperty]
        public bool IsHtmlAuditLogVisible { get; }

        public ReactiveCommand<object> PrintHtmlLog { get; }
        public ReactiveCommand<object> PrintLegacyAuditLog { get; }
        public ReactiveCommand<object> ExpandAll { get; }
        public ReactiveCommand<object> CollapseAll { get; }
    }
}
