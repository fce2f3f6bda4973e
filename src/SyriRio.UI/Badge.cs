using System.Windows;
using System.Windows.Controls;

namespace SyriRio.UI
{
    /// <summary>
    /// Short text on a rounded box, beside a heading.
    /// </summary>
    public class Badge : ContentControl
    {
        static Badge()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Badge), new FrameworkPropertyMetadata(typeof(Badge)));
        }
    }
}
