using ReactiveUI;

namespace SyriRio.UI.Reactive
{
    /// <summary>
    /// Base of the view models: it is activated while a view showing it is loaded, and Close is
    /// the command a screen or modal runs to ask its owner to close it; subscribers receive the
    /// command parameter.
    /// </summary>
    public class ReactiveViewModel : ReactiveObject, ISupportsActivation
    {
        public ReactiveViewModel()
        {
            Close = ReactiveCommand.Create();
        }

        public ViewModelActivator Activator { get; } = new ViewModelActivator();

        public ReactiveCommand<object> Close { get; }
    }
}
