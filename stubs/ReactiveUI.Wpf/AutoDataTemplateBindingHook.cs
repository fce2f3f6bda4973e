// Stands in for ReactiveUI.Wpf's AutoDataTemplateBindingHook: an ItemsControl whose ItemsSource
// is bound by OneWayBind, and which has no item template of its own, shows each item through a
// ViewModelViewHost, i.e. in the view registered for the item's view model.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ReactiveUI
{
    public class AutoDataTemplateBindingHook : IPropertyBindingHook
    {
        public bool ExecuteHook(
            object source,
            object target,
            Func<IObservedChange<object, object>[]> getCurrentViewModelProperties,
            Func<IObservedChange<object, object>[]> getCurrentViewProperties,
            BindingDirection direction)
        {
            var viewProperty = getCurrentViewProperties().LastOrDefault();
            if (viewProperty?.Sender is ItemsControl itemsControl
                && viewProperty.GetPropertyName() == nameof(ItemsControl.ItemsSource)
                && itemsControl.ItemTemplate == null
                && itemsControl.ItemTemplateSelector == null
                && string.IsNullOrEmpty(itemsControl.DisplayMemberPath))
            {
                itemsControl.ItemTemplate = CreateItemTemplate();
            }

            // The hook never vetoes a binding.
            return true;
        }

        static DataTemplate CreateItemTemplate()
        {
            var host = new FrameworkElementFactory(typeof(ViewModelViewHost));
            host.SetBinding(ViewModelViewHost.ViewModelProperty, new Binding { Mode = BindingMode.OneWay });
            host.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch);
            host.SetValue(Control.VerticalContentAlignmentProperty, VerticalAlignment.Stretch);
            return new DataTemplate { VisualTree = host };
        }
    }
}
