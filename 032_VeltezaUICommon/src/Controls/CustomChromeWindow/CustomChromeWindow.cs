using System.Windows;
using System.Windows.Input;
using System.Windows.Shell;

namespace Velteza.UI.Common.Controls.CustomChromeWindow
{
    /// <summary>
    /// A main window that draws its own frame: the client area reaches the window edge, the top
    /// strip serves as caption to drag and double-click, and the edges still resize the window.
    /// </summary>
    public class CustomChromeWindow : Window
    {
        /// <summary>
        /// Height of the strip at the top that acts as the caption.
        /// </summary>
        public static readonly DependencyProperty CaptionHeightProperty =
            DependencyProperty.Register(nameof(CaptionHeight), typeof(double), typeof(CustomChromeWindow),
                                        new PropertyMetadata(32.0, (d, e) => ((CustomChromeWindow)d).UpdateChrome()));

        public CustomChromeWindow()
        {
            UpdateChrome();
            CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, (s, e) => SystemCommands.CloseWindow(this)));
            CommandBindings.Add(new CommandBinding(SystemCommands.MinimizeWindowCommand, (s, e) => SystemCommands.MinimizeWindow(this)));
            CommandBindings.Add(new CommandBinding(SystemCommands.MaximizeWindowCommand, (s, e) => SystemCommands.MaximizeWindow(this)));
            CommandBindings.Add(new CommandBinding(SystemCommands.RestoreWindowCommand, (s, e) => SystemCommands.RestoreWindow(this)));
        }

        public double CaptionHeight
        {
            get => (double)GetValue(CaptionHeightProperty);
            set => SetValue(CaptionHeightProperty, value);
        }

        private void UpdateChrome()
        {
            WindowChrome.SetWindowChrome(this, new WindowChrome
            {
                CaptionHeight = CaptionHeight,
                ResizeBorderThickness = SystemParameters.WindowResizeBorderThickness,
                GlassFrameThickness = new Thickness(0),
                UseAeroCaptionButtons = false
            });
        }
    }
}
