using System;
using System.Windows;
using System.Windows.Controls;

namespace Dorroro.Gui.Common.WpfControls.Controls
{
    /// <summary>
    /// UserDefined is the zero value, so default(SplitterState) is the user-resizable state.
    /// </summary>
    [Serializable]
    public enum SplitterState
    {
        // Splitter with user resizable content-panes
        UserDefined,
        // Maximized Content of the parentPane
        Maximized,
        // minimized Content of the parentPane
        Minimized,
        // Names the modules set a details pane by
        Close = Minimized,
        Collapsed = Minimized,
        Expanded = UserDefined,
        // Names the IO check's device selection sets: a device selected shows its details beside
        // the list (SplitterEnabled), none selected gives the list the whole pane (IsRightVisible).
        SplitterEnabled = UserDefined,
        IsRightVisible = Maximized,
    }

    [Serializable]
    public enum SplitterOrientation
    {
        LeftFromContent,
        RightFromContent,
    }
}
