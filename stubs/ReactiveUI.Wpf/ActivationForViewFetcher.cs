// Stands in for ReactiveUI.Wpf's ActivationForViewFetcher: a WPF view counts as activated while
// it is loaded, so WhenActivated blocks run on Loaded and are disposed on Unloaded.
using System;
using System.Reactive.Linq;
using System.Windows;

namespace ReactiveUI
{
    public class ActivationForViewFetcher : IActivationForViewFetcher
    {
        public int GetAffinityForView(Type view) => typeof(FrameworkElement).IsAssignableFrom(view) ? 10 : 0;

        public IObservable<bool> GetActivationForView(IActivatableView view)
        {
            var element = (FrameworkElement)view;
            var loaded = Observable.FromEvent<RoutedEventHandler, bool>(
                h => (s, e) => h(true), h => element.Loaded += h, h => element.Loaded -= h);
            var unloaded = Observable.FromEvent<RoutedEventHandler, bool>(
                h => (s, e) => h(false), h => element.Unloaded += h, h => element.Unloaded -= h);

            return Observable.Defer(() => loaded.Merge(unloaded).StartWith(element.IsLoaded))
                             .DistinctUntilChanged();
        }
    }
}
