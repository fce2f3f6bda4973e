// Stands in for ReactiveUI.Wpf's ViewModelViewHost: a ContentControl that shows the view the
// registered IViewLocator finds for its ViewModel, with that view's ViewModel set.
using System.Windows;
using System.Windows.Controls;
using Splat;

namespace ReactiveUI
{
    public class ViewModelViewHost : ContentControl
    {
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
            nameof(ViewModel), typeof(object), typeof(ViewModelViewHost), new PropertyMetadata(null, OnViewModelChanged));

        public object ViewModel
        {
            get => GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }

        static void OnViewModelChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var host = (ViewModelViewHost)sender;
            var viewModel = args.NewValue;
            if (viewModel == null)
            {
                host.Content = null;
                return;
            }

            // An object no view is registered for is shown as itself, as a plain ContentControl
            // would show it.
            var view = Locator.Current.GetService<IViewLocator>()?.ResolveView(viewModel);
            if (view == null)
            {
                host.Content = viewModel;
                return;
            }

            view.ViewModel = viewModel;
            host.Content = view;
        }
    }
}
