using System.Windows;

namespace SyriRio.UI
{
    public static class ControlsHelper
    {
        /// <summary>
        /// Attached so any control can carry an icon for its template to show; None until set.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.RegisterAttached("Icon", typeof(PackIconKind), typeof(ControlsHelper), new PropertyMetadata(PackIconKind.None));

        public static void SetIcon(DependencyObject element, PackIconKind value)
        {
            element.SetValue(IconProperty, value);
        }

        public static PackIconKind GetIcon(DependencyObject element)
        {
            return (PackIconKind)element.GetValue(IconProperty);
        }
    }
}
