/*
 * A Button that carries an Image, a first and a second text row, and a visibility for the second
 * row as dependency properties. Bindings or a control template can read these values, but this
 * class does not draw them itself. On each click it makes itself the focused element of the main
 * window's focus scope and also gives itself keyboard focus.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dorroro.Gui.Common.Controls
{
    public class ButtonWithImage : Button
    {
        /// <summary>
        /// The value is an Image element, not an image source, and it defaults to null, so the
        /// button has no image unless one is set.
        /// </summary>
        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register("Image", typeof(Image),
                                                                                              typeof(ButtonWithImage),
                                                                                              new PropertyMetadata(null)
                                                                                              );

        /// <summary>
        /// The text rows default to an empty string rather than null, so bindings on unset rows
        /// receive "".
        /// </summary>
        public static readonly DependencyProperty FirstRowProperty = DependencyProperty.Register("FirstRow",
                                                                                                 typeof(string),
                                                                                                 typeof(
                                                                                                     ButtonWithImage),
                                                                                                 new FrameworkPropertyMetadata(
                                                                                                     string.Empty));

        public static readonly DependencyProperty SecondRowProperty = DependencyProperty.Register("SecondRow",
                                                                                                  typeof(string),
                                                                                                  typeof(
                                                                                                      ButtonWithImage),
                                                                                                  new FrameworkPropertyMetadata
                                                                                                      (string.Empty));

        /// <summary>
        /// The second row defaults to Visible, so it shows unless it is set to Collapsed or Hidden.
        /// </summary>
        public static readonly DependencyProperty SecondRowVisibilityProperty =
            DependencyProperty.Register("SecondRowVisibility", typeof(Visibility),
                                        typeof(ButtonWithImage),
                                        new FrameworkPropertyMetadata(Visibility.Visible));

        public ButtonWithImage()
        {
            Click += ButtonWithImage_Click;
        }

        private void ButtonWithImage_Click(object sender, RoutedEventArgs e)
        {
            // Logical focus is set first in the main window's focus scope, so that scope remembers
            // this button. Keyboard.Focus then moves actual keyboard input to it.
            FocusManager.SetFocusedElement(Application.Current.MainWindow, this);
            Keyboard.Focus(this);
        }

        /// <summary>
        /// These CLR wrappers only forward to GetValue and SetValue. XAML and bindings set the
        /// dependency properties directly, so any logic added to a wrapper would be skipped.
        /// </summary>
        public Image Image
        {
            get { return (Image)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        public string FirstRow
        {
            get { return (string)GetValue(FirstRowProperty); }
            set { SetValue(FirstRowProperty, value); }
        }

        public string SecondRow
        {
            get { return (string)GetValue(SecondRowProperty); }
            set { SetValue(SecondRowProperty, value); }
        }

        public Visibility SecondRowVisibility
        {
            get { return (Visibility)GetValue(SecondRowVisibilityProperty); }
            set { SetValue(SecondRowVisibilityProperty, value); }
        }
    }
}
