/*
 * A lookless content control whose look comes from its default style. ModalContent is an ordinary
 * settable property, while IsModal is read-only from outside and changes only through
 * ShowModalContent and HideModalContent, so the style can react to it.
 */
using System.Windows;
using System.Windows.Controls;

namespace SyriRio.UI
{
    /// <summary>
    /// Shows its Content and, while ShowModalContent is in effect, ModalContent over it. The
    /// content beneath is disabled meanwhile, so it takes no input until HideModalContent.
    /// </summary>
    public class ModalContentPresenter : ContentControl
    {
        static ModalContentPresenter()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ModalContentPresenter), new FrameworkPropertyMetadata(typeof(ModalContentPresenter)));
        }

        public static readonly DependencyProperty ModalContentProperty = DependencyProperty.Register("ModalContent", typeof(object), typeof(ModalContentPresenter), new PropertyMetadata(null));

        /// <summary>
        /// The key stays private so that only the two methods below can write IsModal; it starts
        /// false.
        /// </summary>
        static readonly DependencyPropertyKey IsModalPropertyKey = DependencyProperty.RegisterReadOnly("IsModal", typeof(bool), typeof(ModalContentPresenter), new PropertyMetadata(false));

        public static readonly DependencyProperty IsModalProperty = IsModalPropertyKey.DependencyProperty;

        public object ModalContent
        {
            get { return GetValue(ModalContentProperty); }
            set { SetValue(ModalContentProperty, value); }
        }

        public bool IsModal => (bool)GetValue(IsModalProperty);

        public void ShowModalContent()
        {
            // Calls are not counted, so two shows are still ended by a single HideModalContent.
            SetValue(IsModalPropertyKey, true);
        }

        public void HideModalContent()
        {
            SetValue(IsModalPropertyKey, false);
        }
    }
}
