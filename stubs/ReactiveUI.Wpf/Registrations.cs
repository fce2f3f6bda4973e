// Stands in for ReactiveUI.Wpf's Registrations: ReactiveUI 20 creates this class by name
// ("ReactiveUI.Wpf.Registrations, ReactiveUI.Wpf") when RxApp is first used and in every
// InitializeReactiveUI() call, and so installs the WPF services below.
using System;
using Splat;

namespace ReactiveUI.Wpf
{
    public class Registrations : IWantsToRegisterStuff
    {
        public void Register(Action<Func<object>, Type> registerFunction)
        {
            registerFunction(() => new ActivationForViewFetcher(), typeof(IActivationForViewFetcher));
            registerFunction(() => new DependencyObjectObservableForProperty(), typeof(ICreatesObservableForProperty));
            registerFunction(() => new BooleanToVisibilityTypeConverter(), typeof(IBindingTypeConverter));
            registerFunction(() => new AutoDataTemplateBindingHook(), typeof(IPropertyBindingHook));

            // Unit test runners keep the scheduler ReactiveUI chose for them.
            if (!ModeDetector.InUnitTestRunner())
                RxApp.MainThreadScheduler = new DispatcherScheduler();
        }
    }
}
