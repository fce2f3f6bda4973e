using System.Windows.Controls;

namespace SyriRio.UI
{
    /// <summary>
    /// Wraps one field of a form so the field and its label show and hide together.
    /// </summary>
    public class FormControl : ContentControl
    {
    }
}
