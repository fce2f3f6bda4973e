using ReactiveUI;
using SyriRio.UI.Reactive;

namespace SyriRio.ExportPlayer
{
    /// <summary>
    /// The start screen shown until an export is loaded. The shell feeds both commands into its own
    /// Open File and Open Folder commands.
    /// </summary>
    public class CleanSlateViewModel : ReactiveViewModel
    {
        public CleanSlateViewModel()
        {
            OpenFile = ReactiveCommand.Create();
            OpenFolder = ReactiveCommand.Create();
        }

        public ReactiveCommand<object> OpenFile { get; }
        public ReactiveCommand<object> OpenFolder { get; }
    }
}
