using System.Windows;
using System.Windows.Controls;

namespace SyriRio.UI
{
    /// <summary>
    /// Icon of the given Kind. No icon art ships with the program, so every kind draws the blank
    /// placeholder of Themes/Generic.xaml.
    /// </summary>
    public class PackIcon : Control
    {
        static PackIcon()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PackIcon), new FrameworkPropertyMetadata(typeof(PackIcon)));
        }

        public static readonly DependencyProperty KindProperty = DependencyProperty.Register("Kind", typeof(PackIconKind), typeof(PackIcon), new PropertyMetadata(PackIconKind.None));

        public PackIconKind Kind
        {
            get { return (PackIconKind)GetValue(KindProperty); }
            set { SetValue(KindProperty, value); }
        }
    }
}
