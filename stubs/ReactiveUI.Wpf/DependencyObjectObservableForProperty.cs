// Stands in for ReactiveUI.Wpf's DependencyObjectObservableForProperty: WhenAnyValue and the
// bindings observe a dependency property (a view's ViewModel, a control's ActualWidth) through
// its DependencyPropertyDescriptor.
using System;
using System.ComponentModel;
using Expression = System.Linq.Expressions.Expression;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reflection;
using System.Windows;

namespace ReactiveUI
{
    public class DependencyObjectObservableForProperty : ICreatesObservableForProperty
    {
        public int GetAffinityForObject(Type type, string propertyName, bool beforeChanged = false)
        {
            // A dependency property reports only after it has changed. Types are matched by name, so
            // asking about a type outside WPF loads no WPF assembly.
            return !beforeChanged && FindField(type, propertyName)?.FieldType.FullName == "System.Windows.DependencyProperty" ? 4 : 0;
        }

        public IObservable<IObservedChange<object, object>> GetNotificationForProperty(
            object sender, Expression expression, string propertyName, bool beforeChanged = false, bool suppressWarnings = false)
        {
            var type = sender.GetType();
            var descriptor = DependencyPropertyDescriptor.FromProperty((DependencyProperty)FindField(type, propertyName).GetValue(null), type);
            return Observable.Create<IObservedChange<object, object>>(observer =>
            {
                EventHandler handler = (s, e) => observer.OnNext(new ObservedChange<object, object>(sender, expression, default));
                descriptor.AddValueChanged(sender, handler);
                return Disposable.Create(() => descriptor.RemoveValueChanged(sender, handler));
            });
        }

        /// <summary>
        /// The dependency property Name is held in the static field NameProperty of the type or a
        /// base type.
        /// </summary>
        static FieldInfo FindField(Type type, string propertyName)
            => type.GetField(propertyName + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
    }
}
