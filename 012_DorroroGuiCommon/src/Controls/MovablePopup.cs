/*
 * A Popup that, once loaded, finds the window holding the element in Tag, or the main window when
 * Tag is null. Each time that window moves, it briefly shifts HorizontalOffset and restores it, so
 * the popup repositions itself with the window.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Dorroro.Gui.Common.Controls
{
    public class MovablePopup : Popup
    {
        public MovablePopup()
        {
            Loaded += MovablePopup_Loaded;
        }

        public void MovablePopup_Loaded(object sender, RoutedEventArgs e)
        {
            // Tag must be null or a DependencyObject; any other value makes this cast throw an
            // InvalidCastException.
            var parent = (DependencyObject)Tag;
            if (parent == null)
            {
                parent = Application.Current.MainWindow;
            }

            if (parent != null)
            {
                var window = Window.GetWindow(parent);
                if (window != null)
                {
                    window.LocationChanged += (sender2, args) =>
                        {
                            double horizontalOffset = HorizontalOffset;
                            // Setting the same value again would not count as a change. Moving the
                            // offset by 1.0 and back causes two updates with no net offset change.
                            HorizontalOffset = horizontalOffset + 1.0;
                            HorizontalOffset = horizontalOffset;
                        };
                }
            }
        }
    }
}
