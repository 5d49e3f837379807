using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using Velteza.UI.Common.Services.ViewModels;

namespace Velteza.UI.Common.Services
{
    /// <summary>
    /// Shows a notice in a popup at the top right of the main window; it closes after a few seconds
    /// or when clicked. A new notice replaces the one still open.
    /// </summary>
    public class PopupService : IPopupService
    {
        private static readonly TimeSpan ShowTime = TimeSpan.FromSeconds(4);

        private Popup popup;
        private DispatcherTimer timer;

        public void ShowPopup(PopupSeverity severity, string message, Thickness margin)
        {
            var mainWindow = Application.Current?.MainWindow;
            // Without a main window, or with an empty message, nothing changes and an open notice
            // stays.
            if (mainWindow == null || string.IsNullOrEmpty(message))
                return;

            // Closes the old notice and its timer first. Otherwise the old timer's tick would
            // close the new notice early.
            Close();

            var text = new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, MaxWidth = 400, Margin = new Thickness(10, 6, 10, 6) };
            var border = new Border
            {
                Child = text,
                Background = Brushes.White,
                BorderBrush = BrushOf(severity),
                BorderThickness = new Thickness(2),
                CornerRadius = new CornerRadius(3)
            };
            border.MouseLeftButtonDown += (s, e) => Close();
            // Measuring with no limit gives the notice's width before it is placed. For example,
            // 400 wide text plus 20 margin plus 4 border gives 424.
            border.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

            // Offsets count from the window's top left. Math.Max keeps the notice inside a window
            // narrower than it. StaysOpen keeps clicks elsewhere from closing it, so only the
            // timer or a click does.
            popup = new Popup
            {
                Child = border,
                PlacementTarget = mainWindow,
                Placement = PlacementMode.Relative,
                HorizontalOffset = Math.Max(0, mainWindow.ActualWidth - border.DesiredSize.Width - margin.Right),
                VerticalOffset = margin.Top,
                AllowsTransparency = true,
                StaysOpen = true,
                IsOpen = true
            };

            timer = new DispatcherTimer { Interval = ShowTime };
            // DispatcherTimer ticks on the UI thread, so Close touches the popup on its own
            // thread.
            timer.Tick += (s, e) => Close();
            timer.Start();
        }

        private void Close()
        {
            timer?.Stop();
            timer = null;
            if (popup != null)
                popup.IsOpen = false;
            popup = null;
        }

        private static Brush BrushOf(PopupSeverity severity)
        {
            switch (severity)
            {
                case PopupSeverity.Error:
                    return Brushes.Firebrick;
                case PopupSeverity.Warning:
                    return Brushes.DarkOrange;
                default:
                    return Brushes.SteelBlue;
            }
        }
    }
}
