namespace SyriRio.UI
{
    /// <summary>
    /// Stacks its children in the given Orientation.
    /// </summary>
    public class StackPanel : System.Windows.Controls.StackPanel
    {
    }
}
