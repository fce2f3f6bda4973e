// Stands in for ReactiveUI.Wpf's BooleanToVisibilityTypeConverter and BooleanToVisibilityHint:
// bindings from a bool to Visibility give Visible for true and Collapsed for false, reversed by
// the Inverse hint.
using System;
using System.Windows;

namespace ReactiveUI
{
    [Flags]
    public enum BooleanToVisibilityHint
    {
        None = 0,
        Inverse = 1 << 1,
    }

    public class BooleanToVisibilityTypeConverter : IBindingTypeConverter
    {
        public int GetAffinityForObjects(Type fromType, Type toType)
            => fromType == typeof(bool) && toType == typeof(Visibility) ? 10 : 0;

        public bool TryConvert(object from, Type toType, object conversionHint, out object result)
        {
            var hint = conversionHint is BooleanToVisibilityHint given ? given : BooleanToVisibilityHint.None;
            var visible = (bool)from ^ hint.HasFlag(BooleanToVisibilityHint.Inverse);
            result = visible ? Visibility.Visible : Visibility.Collapsed;
            return true;
        }
    }
}
