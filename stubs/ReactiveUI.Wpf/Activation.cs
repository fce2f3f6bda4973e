// Stands in for the ReactiveUI 6.x activation interfaces: ISupportsActivation (a view model with
// a ViewModelActivator) and IActivatable (a view marker), mapped onto ReactiveUI 20's
// IActivatableViewModel and IActivatableView, plus WhenActivated(d => ...) for such view models,
// which ReactiveUI 20 alone finds ambiguous.
using System;

namespace ReactiveUI
{
    public interface ISupportsActivation : IActivatableViewModel
    {
    }

    public interface IActivatable : IActivatableView
    {
    }

    public static class SupportsActivationMixins
    {
        /// <summary>
        /// The block runs each time the view model's view is activated; what it hands to its
        /// argument is disposed on deactivation.
        /// </summary>
        public static void WhenActivated(this ISupportsActivation item, Action<Action<IDisposable>> block)
        {
            ViewForMixins.WhenActivated(item, block);
        }
    }
}
