/*
 * A CheckBox subclass that adds two WPF dependency properties, LedOnBackground and LedOnBorder,
 * holding brushes that styles and templates can set or bind. Both default to white and are
 * registered without change callbacks or coercion.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ModulesInterop.Controls
{
    public class LedCheckBox : CheckBox
    {
        #region Dependency 

        /// <summary>
        /// The default brush in the metadata is a single instance shared by every LedCheckBox that
        /// doesn't set its own value.
        /// </summary>
        public static readonly DependencyProperty LedOnBackgroundProperty =
            DependencyProperty.Register("LedOnBackground", typeof(SolidColorBrush), typeof(LedCheckBox),
            new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(0xFF, 0xFF, 0xFF))));

        public SolidColorBrush LedOnBackground
        {
            // The CLR wrapper only forwards to GetValue/SetValue; bindings and styles go through
            // the dependency property directly.
            get { return (SolidColorBrush)GetValue(LedOnBackgroundProperty); }
            set { SetValue(LedOnBackgroundProperty, value); }
        }

        public static readonly DependencyProperty LedOnBorderProperty =
            DependencyProperty.Register("LedOnBorder", typeof(SolidColorBrush), typeof(LedCheckBox),
            new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(0xFF, 0xFF, 0xFF))));

        public SolidColorBrush LedOnBorder
        {
            get { return (SolidColorBrush)GetValue(LedOnBorderProperty); }
            set { SetValue(LedOnBorderProperty, value); }
        }

        #endregion
    }
}
