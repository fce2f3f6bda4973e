namespace SyriRio.UI.Reactive
{
    /// <summary>
    /// A view model shown as a modal over the current screen; it is taken down when its Close
    /// command runs.
    /// </summary>
    public class ReactiveModal : ReactiveViewModel
    {
    }
}
