/*
 * A CheckBox that, while IsModified is true, acts like a momentary push button: it turns checked
 * when the left mouse button goes down and unchecked when the button is released or the pointer
 * leaves. While IsModified is false every handler does nothing, so the base CheckBox behaves
 * normally. Setting IsModified to true also clears IsChecked at once.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dorroro.Gui.Common.Controls
{
    public class ButtonDownCheckbox : CheckBox
    {
        /// <summary>
        /// UIPropertyMetadata gets only a callback here, so the default is false and a new control
        /// starts with the normal checkbox behaviour.
        /// </summary>
        public static readonly DependencyProperty IsModifiedProperty = DependencyProperty.Register("IsModified",
                                                                                                   typeof(bool),
                                                                                                   typeof(
                                                                                                       ButtonDownCheckbox
                                                                                                       ),
                                                                                                   new UIPropertyMetadata(IsModified_PropertyChanged));

        public ButtonDownCheckbox()
        {
            // Preview events reach these handlers before the CheckBox's own click handling, so
            // marking them handled keeps the base class from toggling the state itself.
            PreviewMouseLeftButtonDown += ButtonDownCheckbox_MouseLeftButtonDown;
            PreviewMouseLeftButtonUp += ButtonDownCheckbox_MouseLeftButtonUp;
            MouseLeave += ButtonDownCheckbox_MouseLeave;
        }

        protected static void IsModified_PropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var button = obj as ButtonDownCheckbox;
            // Only a change to true acts; switching IsModified back to false leaves IsChecked as
            // it is.
            if ((button != null) && ((bool)e.NewValue))
            {
                button.IsChecked = false;
            }
        }

        public bool IsModified
        {
            get { return (bool)GetValue(IsModifiedProperty); }
            set { SetValue(IsModifiedProperty, value); }
        }

        private void ButtonDownCheckbox_MouseLeave(object sender, MouseEventArgs e)
        {
            if (IsModified)
            {
                // GetValueOrDefault treats an indeterminate (null) state as unchecked, so that
                // state is left alone.
                if (IsChecked.GetValueOrDefault())
                {
                    IsChecked = false;
                }
                e.Handled = true;
            }
        }

        private void ButtonDownCheckbox_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsModified)
            {
                // On a nullable bool, null does not equal false, so an indeterminate box is not
                // checked on press.
                if (IsChecked == false)
                {
                    IsChecked = true;
                }
                e.Handled = true;
            }
        }

        private void ButtonDownCheckbox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (IsModified)
            {
                if (IsChecked.GetValueOrDefault())
                {
                    IsChecked = false;
                }
                e.Handled = true;
            }
        }
    }
}
