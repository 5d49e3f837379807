using System;

namespace Dorroro.Gui.Common.Controls
{
    /// <summary>
    /// The state a navigation toggle button is to show: the button's name and whether it is checked.
    /// </summary>
    public class ToggleButtonEventArgs : EventArgs
    {
        public ToggleButtonEventArgs(string buttonName, bool isChecked)
        {
            ButtonName = buttonName;
            IsChecked = isChecked;
        }

        public string ButtonName { get; }

        public bool IsChecked { get; }
    }
}
