using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Dorroro.Gui.Common.WpfControls.Controls
{
    /// <summary>
    /// Edits an IPv4 address or subnet mask as four decimal parts. The dotted text is bound
    /// through <see cref="IpAddress"/> or <see cref="Mask"/>; parts above 255 are clamped, and a
    /// dot, Tab or a third digit moves on to the next part.
    /// </summary>
    public partial class IpAddressControl : UserControl
    {
        private readonly TextBox[] parts;
        /// <summary>
        /// Set while the boxes are filled from a property or a property is written from the boxes,
        /// so neither side echoes back into the other.
        /// </summary>
        private bool isSettingParts;

        public IpAddressControl()
        {
            InitializeComponent();
            parts = new[] { txtboxFirstPart, txtboxSecondPart, txtboxThirdPart, txtboxFourthPart };
        }

        public static readonly DependencyProperty IpAddressProperty =
            DependencyProperty.Register("IpAddress", typeof(string), typeof(IpAddressControl),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnAddressPropertyChanged));

        public string IpAddress
        {
            get => (string)GetValue(IpAddressProperty);
            set => SetValue(IpAddressProperty, value);
        }

        public static readonly DependencyProperty MaskProperty =
            DependencyProperty.Register("Mask", typeof(string), typeof(IpAddressControl),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnAddressPropertyChanged));

        public string Mask
        {
            get => (string)GetValue(MaskProperty);
            set => SetValue(MaskProperty, value);
        }

        /// <summary>
        /// True while the last part has the focus, so a Tab there leaves the control.
        /// </summary>
        public static readonly DependencyProperty IsLastProperty =
            DependencyProperty.Register("IsLast", typeof(bool), typeof(IpAddressControl), new FrameworkPropertyMetadata(false));

        public bool IsLast
        {
            get => (bool)GetValue(IsLastProperty);
            set => SetValue(IsLastProperty, value);
        }

        public void SetFirstFocus()
        {
            txtboxFirstPart.Focus();
        }

        private static void OnAddressPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var control = (IpAddressControl)source;
            if (control.isSettingParts)
            {
                return;
            }

            // A value that is not four dotted parts empties the boxes.
            var text = e.NewValue as string ?? string.Empty;
            // For example, "10.0.0" gives three values and "1.2.3.4.5" gives five, so both empty
            // all four boxes.
            var values = text.Split('.');
            control.isSettingParts = true;
            // Each assignment raises PartTextChanged, which cleans the part but does not write
            // back while the flag is set.
            for (var i = 0; i < control.parts.Length; i++)
            {
                control.parts[i].Text = values.Length == 4 ? values[i] : string.Empty;
            }

            control.isSettingParts = false;
        }

        private void PartTextChanged(object sender, TextChangedEventArgs e)
        {
            var box = (TextBox)sender;
            var digits = new string(box.Text.Where(char.IsDigit).ToArray());
            // Any value above 255, such as 300 or 1234, becomes 255.
            if (digits.Length > 0 && int.Parse(digits) > 255)
            {
                digits = "255";
            }

            if (digits != box.Text)
            {
                // Reassigning raises TextChanged again with the cleaned text, which ends here.
                box.Text = digits;
                box.CaretIndex = digits.Length;
                return;
            }

            // TextChanged can fire during InitializeComponent, before the parts array is assigned.
            if (parts == null || isSettingParts)
            {
                return;
            }

            var text = string.Join(".", parts.Select(p => p.Text));
            // Keeps the property callback from refilling the boxes in the middle of this edit.
            isSettingParts = true;
            // Only one property is written: Mask if it has a binding, otherwise IpAddress, even
            // when both are bound.
            if (GetBindingExpressionOrNull(MaskProperty) != null)
            {
                Mask = text;
            }
            else
            {
                IpAddress = text;
            }

            isSettingParts = false;

            // Moves on only after a third digit is typed at the end of a focused part. From the
            // last part, MoveToPart ignores the index past the end.
            if (digits.Length == 3 && box.CaretIndex == 3 && box.IsKeyboardFocused)
            {
                MoveToPart(Array.IndexOf(parts, box) + 1);
            }
        }

        private BindingExpressionBase GetBindingExpressionOrNull(DependencyProperty property)
        {
            return BindingOperations.GetBindingExpressionBase(this, property);
        }

        private void PartPreviewKeyDown(object sender, KeyEventArgs e)
        {
            var index = Array.IndexOf(parts, (TextBox)sender);
            // Shift+Tab in the first part is not handled, so focus leaves the control backwards.
            if (e.Key == Key.Tab && Keyboard.Modifiers == ModifierKeys.Shift)
            {
                if (index > 0)
                {
                    MoveToPart(index - 1);
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Tab || e.Key == Key.OemPeriod || e.Key == Key.Decimal)
            {
                // Tab in the last part is left to the window, which moves on to the next field.
                if (index < parts.Length - 1)
                {
                    MoveToPart(index + 1);
                    e.Handled = true;
                }
                else if (e.Key != Key.Tab)
                {
                    // A dot in the last part is swallowed, so it is not typed into the part.
                    e.Handled = true;
                }
            }
        }

        private void PartGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var box = (TextBox)sender;
            IsLast = ReferenceEquals(box, txtboxFourthPart);
            // Selecting the whole part lets the next digits replace it.
            box.SelectAll();
        }

        private void FourthPartLostFocus(object sender, RoutedEventArgs e)
        {
            IsLast = false;
        }

        private void MoveToPart(int index)
        {
            // Indexes out of range do nothing, so moving back from the first part or on from the
            // last is a no-op.
            if (index >= 0 && index < parts.Length)
            {
                parts[index].Focus();
            }
        }
    }
}
