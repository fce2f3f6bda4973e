// Stands in for ReactiveUI.Events (WPF): element.Events() gives the element's events as
// observables of their event args. Only the four events the code observes are here; Events()
// sits in System.Windows, where ReactiveUI.Events put it, so callers need no extra using.
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using ReactiveUI.Events;

namespace ReactiveUI.Events
{
    public class UIElementEvents
    {
        readonly UIElement element;

        public UIElementEvents(UIElement element)
        {
            this.element = element;
        }

        public IObservable<MouseEventArgs> MouseLeave => Observable.FromEvent<MouseEventHandler, MouseEventArgs>(
            h => (s, e) => h(e), h => element.MouseLeave += h, h => element.MouseLeave -= h);

        public IObservable<MouseButtonEventArgs> PreviewMouseDown => Observable.FromEvent<MouseButtonEventHandler, MouseButtonEventArgs>(
            h => (s, e) => h(e), h => element.PreviewMouseDown += h, h => element.PreviewMouseDown -= h);

        public IObservable<MouseButtonEventArgs> MouseLeftButtonUp => Observable.FromEvent<MouseButtonEventHandler, MouseButtonEventArgs>(
            h => (s, e) => h(e), h => element.MouseLeftButtonUp += h, h => element.MouseLeftButtonUp -= h);

        public IObservable<KeyEventArgs> KeyUp => Observable.FromEvent<KeyEventHandler, KeyEventArgs>(
            h => (s, e) => h(e), h => element.KeyUp += h, h => element.KeyUp -= h);
    }
}

namespace System.Windows
{
    public static class EventsMixin
    {
        public static UIElementEvents Events(this UIElement element) => new UIElementEvents(element);
    }
}
