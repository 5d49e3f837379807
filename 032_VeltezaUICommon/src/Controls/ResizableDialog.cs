using System.Windows;

namespace Velteza.UI.Common.Controls
{
    /// <summary>
    /// The base of the program's dialogs: a resizable window with a grip, owned by and centred on
    /// the main window when there is one, and kept out of the task bar.
    /// </summary>
    public class ResizableDialog : Window
    {
        public ResizableDialog()
        {
            ResizeMode = ResizeMode.CanResizeWithGrip;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            var mainWindow = Application.Current?.MainWindow;
            if (mainWindow != null && !ReferenceEquals(mainWindow, this) && mainWindow.IsLoaded)
                Owner = mainWindow;
            else
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }
    }
}
