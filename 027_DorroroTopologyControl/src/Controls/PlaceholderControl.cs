/*
 * A grid that shows or hides all its children together through one dependency property. Each
 * change to ContentVisibility is pushed onto every child present at that moment; children added
 * later keep their own visibility until the next change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;

namespace Dorroro.TopologyControl.Controls
{
    public class PlaceholderControl : Grid
    {
        /// <summary>
        /// Defaults to Collapsed, so the callback first runs only when the value is set to
        /// something else.
        /// </summary>
        public static readonly DependencyProperty ContentVisibilityProperty = DependencyProperty.Register(
            "ContentVisibility", typeof (Visibility), typeof (PlaceholderControl), new FrameworkPropertyMetadata(Visibility.Collapsed, new PropertyChangedCallback(ContentVisibilityChanged)));

        public Visibility ContentVisibility
        {
            get { return (Visibility)GetValue(ContentVisibilityProperty); }
            set { SetValue(ContentVisibilityProperty, value); }
        }

        protected static void ContentVisibilityChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is PlaceholderControl )
            {
                // Any value other than Visible, Collapsed included, maps to Hidden, so hidden
                // children still keep their layout space.
                Visibility visibility = ((Visibility)e.NewValue == Visibility.Visible ? Visibility.Visible : Visibility.Hidden);
                var placeholder = obj as PlaceholderControl;
                foreach (var child in placeholder.Children)
                {
                    (child as FrameworkElement).Visibility = visibility;
                }

            }
        }
    }
}
