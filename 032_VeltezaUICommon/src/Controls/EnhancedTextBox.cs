using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Velteza.UI.Common.Controls
{
    /// <summary>
    /// A text box that selects its whole text when it gets the keyboard focus, and clears it on Escape.
    /// </summary>
    public class EnhancedTextBox : TextBox
    {
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            SelectAll();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Escape && !string.IsNullOrEmpty(Text))
            {
                Clear();
                e.Handled = true;
                return;
            }

            base.OnKeyDown(e);
        }
    }
}
