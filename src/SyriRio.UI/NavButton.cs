/*
 * A radio button that carries a view model in ViewModel; assigning one binds the button's Content
 * and Icon one-way to the model's DisplayName and Icon when it implements the matching interfaces.
 * A toggle first asks a view model that implements IConfirmDiactivation and proceeds only if the
 * answer is true.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SyriRio.UI
{
    public class NavButton : RadioButton
    {
        protected override void OnToggle()
        {
            if (ViewModel is IConfirmDiactivation confirming) 
            {
                // The base toggle is queued on the dispatcher and runs after the awaited answer,
                // so OnToggle returns at once and the checked state stays unchanged until
                // confirmation comes back true.
                Dispatcher.InvokeAsync(async () => 
                {
                    if (await confirming.ConfirmDeactivation())
                        base.OnToggle();
                });
            }
            else
            {
                base.OnToggle();
            }
        }

        /// <summary>
        /// Holds PackIconKind.None until it is set directly or bound from the view model.
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(PackIconKind), typeof(NavButton), new PropertyMetadata(PackIconKind.None));

        public PackIconKind Icon
        {
            get { return (PackIconKind)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }


        private static void OnViewModelChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            if (sender is NavButton nav)
            {
                // The two checks are independent, so a model implementing both interfaces gets
                // both bindings, each using the model instance as its source.
                if (args.NewValue is IHasDisplayName dn)
                {
                    Binding binding = new Binding("DisplayName") { Source = dn, Mode = BindingMode.OneWay };
                    nav.SetBinding(ContentProperty, binding);
                }
                if (args.NewValue is IHasDisplayIcon icn)
                {
                    Binding binding = new Binding("Icon") { Source = icn, Mode = BindingMode.OneWay };
                    nav.SetBinding(NavButton.IconProperty, binding);
                }
            }
        }
        
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(object), typeof(NavButton), 
            new PropertyMetadata(null, OnViewModelChanged));
        public object ViewModel
        {
            get => GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }
    }
}
