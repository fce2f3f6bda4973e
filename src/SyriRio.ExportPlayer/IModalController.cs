using SyriRio.UI.Reactive;

namespace SyriRio.ExportPlayer
{
    /// <summary>
    /// Holds the one modal shown over the shell; null means no modal.
    /// </summary>
    public interface IModalController
    {
        ReactiveModal Modal { get; }

        void ShowModal(ReactiveModal modal);
    }
}
