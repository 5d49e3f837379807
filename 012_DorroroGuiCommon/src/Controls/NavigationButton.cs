using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace Dorroro.Gui.Common.Controls
{
    /// <summary>
    /// A toggle button of the navigation bars: its icon and text side by side; checked while the
    /// screen or section it opens is shown.
    /// </summary>
    public class NavigationButton : ToggleButton
    {
        public static readonly DependencyProperty ButtonIconProperty =
            DependencyProperty.Register("ButtonIcon", typeof(ImageSource), typeof(NavigationButton), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty ButtonTextProperty =
            DependencyProperty.Register("ButtonText", typeof(string), typeof(NavigationButton), new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Whether the section this button opens is the one shown; setting it checks or unchecks the button.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register("IsExpanded", typeof(bool), typeof(NavigationButton),
                new FrameworkPropertyMetadata(false, (d, e) => ((NavigationButton)d).IsChecked = (bool)e.NewValue));

        public NavigationButton()
        {
            var icon = new Image { Width = 24, Height = 24 };
            icon.SetBinding(Image.SourceProperty, new Binding(nameof(ButtonIcon)) { Source = this });
            var text = new TextBlock { Margin = new Thickness(6, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
            text.SetBinding(TextBlock.TextProperty, new Binding(nameof(ButtonText)) { Source = this });

            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(icon);
            panel.Children.Add(text);
            Content = panel;
        }

        public ImageSource ButtonIcon
        {
            get => (ImageSource)GetValue(ButtonIconProperty);
            set => SetValue(ButtonIconProperty, value);
        }

        public string ButtonText
        {
            get => (string)GetValue(ButtonTextProperty);
            set => SetValue(ButtonTextProperty, value);
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }
    }
}
