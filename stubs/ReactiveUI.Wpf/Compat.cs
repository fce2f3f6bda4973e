// Stands in for ReactiveUI 6.x members ReactiveUI 20 and Splat 15 lack: the OneWayBind overload
// with a fallbackValue before the conversion hint, RxApp.SupportsRangeNotifications,
// Splat.ModeDetector.InDesignMode(), and Splat's InitializeSplat/RegisterConstant reachable from
// the ReactiveUI namespace (the bootstrapper imports no Splat); also maps the XAML namespace
// http://reactiveui.net here.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Markup;
using Splat;

[assembly: XmlnsDefinition("http://reactiveui.net", "ReactiveUI")]

namespace ReactiveUI
{
    public static class LegacyPropertyBindingMixins
    {
        /// <summary>
        /// The 6.x shape (…, fallbackValue, conversionHint). ReactiveUI 20 has no fallback value, and
        /// the one caller passes null, so the binding is ReactiveUI 20's with the hint.
        /// </summary>
        public static IReactiveBinding<TView, TVProp> OneWayBind<TViewModel, TView, TVMProp, TVProp>(
            this TView view,
            TViewModel viewModel,
            Expression<Func<TViewModel, TVMProp>> vmProperty,
            Expression<Func<TView, TVProp>> viewProperty,
            Func<TVMProp> fallbackValue,
            object conversionHint = null)
            where TViewModel : class
            where TView : class, IViewFor
        {
            return PropertyBindingMixins.OneWayBind(view, viewModel, vmProperty, viewProperty, conversionHint);
        }
    }

    public static class LegacySplatMixins
    {
        public static void InitializeSplat(this IMutableDependencyResolver resolver)
            => ServiceLocationInitialization.InitializeSplat(resolver);

        public static void RegisterConstant(this IMutableDependencyResolver resolver, object value, Type serviceType, string contract = null)
            => Splat.DependencyResolverMixins.RegisterConstant(resolver, value, serviceType, contract);
    }

    public static class LegacyRxApp
    {
        static bool supportsRangeNotifications = true;

        extension(RxApp)
        {
            /// <summary>
            /// Whether lists may raise one change for many items. WPF cannot take those, and
            /// ReactiveList here only raises per-item changes, so the value is only kept.
            /// </summary>
            public static bool SupportsRangeNotifications
            {
                get => supportsRangeNotifications;
                set => supportsRangeNotifications = value;
            }
        }

        extension(ModeDetector)
        {
            /// <summary>
            /// True inside the XAML designer.
            /// </summary>
            public static bool InDesignMode() => DesignerProperties.GetIsInDesignMode(new DependencyObject());
        }
    }
}
