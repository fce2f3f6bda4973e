/*
 * Defines an attached Note property that any dependency object can carry, with an object value
 * defaulting to null and the usual static Set and Get accessors.
 */
using System.Windows;

namespace SyriRio.UI
{
    public static class NoteAssist
    {
        public static readonly DependencyProperty NoteProperty =
            DependencyProperty.RegisterAttached("Note", typeof(object), typeof(NoteAssist), new PropertyMetadata(null));

        public static void SetNote(DependencyObject element, object value)
        {
            element.SetValue(NoteProperty, value);
        }

        public static object GetNote(DependencyObject element)
        {
            return element.GetValue(NoteProperty);
        }
    }
}
