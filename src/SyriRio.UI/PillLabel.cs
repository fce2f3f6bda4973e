using System.Windows;
using System.Windows.Controls;

namespace SyriRio.UI
{
    /// <summary>
    /// A label drawn as a pill, for a state such as offline.
    /// </summary>
    public class PillLabel : ContentControl
    {
        static PillLabel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PillLabel), new FrameworkPropertyMetadata(typeof(PillLabel)));
        }
    }
}
