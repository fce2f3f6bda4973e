// Stands in for SpicyTaco.AutoGrid's StackPanel: children stacked in the given Orientation.
namespace SpicyTaco.AutoGrid
{
    public class StackPanel : System.Windows.Controls.StackPanel
    {
    }
}
