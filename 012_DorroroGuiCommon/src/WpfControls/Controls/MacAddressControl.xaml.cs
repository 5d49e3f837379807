/*
 * Edits a six-byte hardware address through six hex text boxes and keeps three views in step: the
 * box contents, a colon-separated Text string and a PhysicalAddress value. Typing in a box filters
 * and clamps it, then rebuilds Text. A Text change from outside splits the string back into the
 * boxes. Either way the Text callback validates the string, sets IsNotValid and, when valid,
 * pushes the parsed address into MacAddress, while setting MacAddress formats it back into Text.
 * The TextChanged and isSettingText flags break the loops these property callbacks would otherwise
 * form, and the key, mouse, focus, copy and paste handlers move caret and focus between the parts.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Dorroro.Gui.Common.Properties;
using Velteza.Common.Extensions;


namespace Dorroro.Gui.Common.WpfControls.Controls
{
    public partial class MacAddressControl : UserControl
    {
        /// <summary>
        /// Raised while one property callback writes the other (validation writing MacAddress, or
        /// MacAddress writing Text), so OnMacAddressPropertyChanged returns early instead of
        /// formatting the address back into Text again.
        /// </summary>
        private bool isSettingText;

        public MacAddressControl()
        {
            InitializeComponent();
            // Every part box gets its own Paste and Copy bindings, so a pasted full address can
            // fill all six boxes and a copy with no selection takes the whole Text;
            // BindingCanExecute keeps both enabled.
            txtboxFirstPart.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, OnPasteCommand, BindingCanExecute));
            txtboxSecondPart.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, OnPasteCommand, BindingCanExecute));
            txtboxThirdPart.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, OnPasteCommand, BindingCanExecute));
            txtboxFourthPart.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, OnPasteCommand, BindingCanExecute));
            txtboxFifthPart.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, OnPasteCommand, BindingCanExecute));
            txtboxSixthPart.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, OnPasteCommand, BindingCanExecute));

            txtboxFirstPart.CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, OnCopyCommand, BindingCanExecute));
            txtboxSecondPart.CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, OnCopyCommand, BindingCanExecute));
            txtboxThirdPart.CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, OnCopyCommand, BindingCanExecute));
            txtboxFourthPart.CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, OnCopyCommand, BindingCanExecute));
            txtboxFifthPart.CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, OnCopyCommand, BindingCanExecute));
            txtboxSixthPart.CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, OnCopyCommand, BindingCanExecute));
        }

        /// <summary>
        /// Normalises one part box in place: drops every non-hex character, puts the caret back
        /// where it was, then clamps the parsed value to one byte. Example: typing "1g0" leaves
        /// "10"; "1ff" parses as 511 and becomes "ff" with the caret at the end.
        /// </summary>
        private static void TextboxTextCheck(object sender)
        {
            var myTextBox = (TextBox)sender;

            var pos = myTextBox.CaretIndex;
            myTextBox.Text = GetHecNumberFromString(myTextBox.Text);
            myTextBox.CaretIndex = pos;

            if (!string.IsNullOrWhiteSpace(myTextBox.Text))
            {
                try
                {
                    // In the Int32 base-16 parse, eight digits with the top bit set come out
                    // negative, e.g. "ffffffff" is -1 and is reset to "0"; nine or more digits
                    // overflow, and the catch leaves the filtered text as it is.
                    var number = Convert.ToInt32(myTextBox.Text, 16);
                    if (number > 0xff)
                    {
                        myTextBox.Text = "ff";
                        myTextBox.CaretIndex = myTextBox.Text.Length;
                    }
                    else if (number < 0)
                    {
                        myTextBox.Text = "0";
                        myTextBox.CaretIndex = myTextBox.Text.Length;
                    }
                }
                catch
                {
                    // ignore
                }
            }
        }

        /// <summary>
        /// Keeps the characters for which the IsHex extension returns true, in their original
        /// order.
        /// </summary>
        private static string GetHecNumberFromString(string str)
        {
            var sb = new StringBuilder();
            foreach (var c in str.Where(f => f.IsHex()))
            {
                sb.Append(c);
            }
            return sb.ToString();
        }




        /// <summary>
        /// Runs after a part box's text changes: cleans that box, then rebuilds Text as the six
        /// parts joined by colons. TextChanged stays true meanwhile, so OnTextPropertyChanged,
        /// raised by the Text assignment, only validates and does not write the string back into
        /// the boxes while the user is typing.
        /// </summary>
        private void TxtboxTextChanged(object sender, TextChangedEventArgs e)
        {
            TextChanged = true;

            TextboxTextCheck(sender);

            // The null checks let this run while not every part field is assigned yet; until then
            // Text is left unchanged.
            if (txtboxFirstPart != null && txtboxSecondPart != null && txtboxThirdPart != null && txtboxFourthPart != null && txtboxFifthPart != null && txtboxSixthPart != null)
            {
                var first = TryParseHexChars(txtboxFirstPart.Text);
                var second = TryParseHexChars(txtboxSecondPart.Text);
                var third = TryParseHexChars(txtboxThirdPart.Text);
                var fourth = TryParseHexChars(txtboxFourthPart.Text);
                var fifth = TryParseHexChars(txtboxFifthPart.Text);
                var sixth = TryParseHexChars(txtboxSixthPart.Text);

                // Parts are joined without padding, e.g. boxes "a", "0b", "", "1", "2", "3" give
                // "a:0b::1:2:3"; validation pads them later.
                Text = $"{first}:{second}:{third}:{fourth}:{fifth}:{sixth}";
            }

            // Focus advances here only when the box holds exactly five characters (such as
            // "000ff", which survives clamping), the caret sits after the last one and nothing is
            // selected; advancing after two characters is done by TextBoxPreviewKeyUp.
            if (sender is TextBox txtBox && txtBox.Text.Length == 5 && txtBox.CaretIndex == 5 && txtBox.SelectedText.Length == 0)
            {
                MoveFocusToNextPart(txtBox);
            }

            TextChanged = false;
        }

        /// <summary>
        /// Returns the text unchanged when every character is hex, the empty string included, and
        /// an empty string otherwise, so one stray character blanks the whole part.
        /// </summary>
        private string TryParseHexChars(string text)
        {
            return text.All(c => c.IsHex()) ? text : string.Empty;
        }

        /// <summary>
        /// Held true by TxtboxTextChanged while it rebuilds Text from the boxes;
        /// OnTextPropertyChanged reads it to tell typing apart from an outside assignment.
        /// </summary>
        public bool TextChanged { get; set; }

        /// <summary>
        /// Address string, normally colon-separated; hyphens are accepted as separators too. Each
        /// change runs OnTextPropertyChanged, which fills the boxes and validates.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(MacAddressControl),
                new FrameworkPropertyMetadata("00:00:00:00:00:00", OnTextPropertyChanged));


        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// Parsed address, defaulting to six zero bytes; setting it from outside reformats Text
        /// through OnMacAddressPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty MacAddressProperty =
            DependencyProperty.Register("MacAddress", typeof(PhysicalAddress), typeof(MacAddressControl),
                new FrameworkPropertyMetadata(new PhysicalAddress(new byte[6]), OnMacAddressPropertyChanged));

        public PhysicalAddress MacAddress
        {
            get => (PhysicalAddress)GetValue(MacAddressProperty);
            set => SetValue(MacAddressProperty, value);
        }

        public static readonly DependencyProperty IsDefaultStyleProperty = DependencyProperty.Register("IsDefaultStyle", typeof(bool), typeof(MacAddressControl));


        /// <summary>
        /// A bool dependency property exposed as a string: the getter yields "True" or "False", and
        /// the setter accepts only what bool.Parse accepts, throwing on anything else, such as
        /// "yes".
        /// </summary>
        public string IsDefaultStyle
        {
            get => GetValue(IsDefaultStyleProperty).ToString();
            set => SetValue(IsDefaultStyleProperty, bool.Parse(value));
        }

        /// <summary>
        /// Set by OnTextPropertyChanged after every Text change: true when Text does not parse to a
        /// six-byte address.
        /// </summary>
        public static readonly DependencyProperty IsNotValidProperty =
            DependencyProperty.Register("IsNotValid", typeof(bool), typeof(MacAddressControl),
                new FrameworkPropertyMetadata(false));

        public bool IsNotValid
        {
            get => (bool)GetValue(IsNotValidProperty);
            set => SetValue(IsNotValidProperty, value);
        }

        public static readonly DependencyProperty IsNotValidMessageProperty =
            DependencyProperty.Register("IsNotValidMessage", typeof(string), typeof(MacAddressControl));


        public string IsNotValidMessage
        {
            get => (string)GetValue(IsNotValidMessageProperty);
            set => SetValue(IsNotValidMessageProperty, value);
        }

        /// <summary>
        /// Handles every Text change. An outside assignment (TextChanged false) is split and copied
        /// into the boxes; each box assignment re-enters TxtboxTextChanged, which rebuilds Text
        /// from the boxes with TextChanged set, so those nested calls only validate. The final part
        /// validates the current Text and, on success, stores the address in MacAddress.
        /// </summary>
        private static void OnTextPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (source is MacAddressControl user)
            {
                if (!user.TextChanged)
                {
                    var newText = e.NewValue as string;
                    if (!string.IsNullOrEmpty(newText))
                    {
                        // Example: "AA-BB-CC-DD-EE-FF" gives six parts; when at least one box
                        // changes, the nested rebuilds leave Text in colon form as
                        // "AA:BB:CC:DD:EE:FF".
                        var parts = newText.Split(new[] { ':', '-' });
                        if (parts.Length == 6)
                        {
                            user.txtboxFirstPart.Text = parts[0];
                            user.txtboxSecondPart.Text = parts[1];
                            user.txtboxThirdPart.Text = parts[2];
                            user.txtboxFourthPart.Text = parts[3];
                            user.txtboxFifthPart.Text = parts[4];
                            user.txtboxSixthPart.Text = parts[5];
                            user.SetFirstSelection();
                        }
                        else
                        {
                            // Without six parts, every box is reset to "00" except the focused
                            // one, which receives the first piece, i.e. the whole string when it
                            // has no separator: setting "1f" while the third box has focus gives
                            // 00, 00, 1f, 00, 00, 00.
                            user.txtboxFirstPart.Text = user.txtboxFirstPart.IsFocused ? parts[0] : "00";
                            user.txtboxSecondPart.Text = user.txtboxSecondPart.IsFocused ? parts[0] : "00";
                            user.txtboxThirdPart.Text = user.txtboxThirdPart.IsFocused ? parts[0] : "00";
                            user.txtboxFourthPart.Text = user.txtboxFourthPart.IsFocused ? parts[0] : "00";
                            user.txtboxFifthPart.Text = user.txtboxFifthPart.IsFocused ? parts[0] : "00";
                            user.txtboxSixthPart.Text = user.txtboxSixthPart.IsFocused ? parts[0] : "00";
                            user.SetFirstSelection();
                        }
                    }
                    else
                    {
                        // A null or empty Text clears every part to "00".
                        user.txtboxFirstPart.Text = "00";
                        user.txtboxSecondPart.Text = "00";
                        user.txtboxThirdPart.Text = "00";
                        user.txtboxFourthPart.Text = "00";
                        user.txtboxFifthPart.Text = "00";
                        user.txtboxSixthPart.Text = "00";
                    }
                }

                var isValid = false;
                if (!string.IsNullOrWhiteSpace(user.Text))
                {
                    // Each part is left-padded to two digits and the pieces concatenated, e.g.
                    // "a:b:c:d:e:f" becomes "0A0B0C0D0E0F" after ToUpper, which
                    // PhysicalAddress.Parse reads as six bytes; an empty part counts as "00".
                    var splitted = user.Text.Split(new[] { ':', '-' }).Select(p => p.PadLeft(2, '0')).ToList();
                    var text = string.Join("", splitted);

                    try
                    {
                        var address = PhysicalAddress.Parse(text.ToUpper());

                        // Only a parse result of exactly six bytes sets MacAddress; any other
                        // length, or a parse exception, leaves isValid false.
                        if (address.GetAddressBytes().Length == 6)
                        {
                            isValid = true;
                            // isSettingText stops OnMacAddressPropertyChanged from formatting this
                            // address back into Text while Text is still being processed.
                            user.isSettingText = true;
                            user.MacAddress = address;
                            user.isSettingText = false;
                        }
                    }
                    catch
                    {
                        //ignore
                    }
                }

                user.IsNotValid = !isValid;
                // The message is assigned on every pass regardless of validity, so IsNotValid
                // alone tells the two cases apart.
                user.IsNotValidMessage = Properties.Resources.Tooltip_DorroroGuiCommon_WpfControls_Controls_MacAddress_InvalidMac;
            }
        }

        /// <summary>
        /// Formats a newly set MacAddress into Text as uppercase two-digit hex bytes joined by
        /// colons, e.g. bytes 0A 1B 2C 3D 4E 5F give "0A:1B:2C:3D:4E:5F"; that Text change then
        /// refills the boxes and revalidates.
        /// </summary>
        private static void OnMacAddressPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (source is MacAddressControl user)
            {
                // avoid setting text twice
                if (user.isSettingText) return;

                // A null value is replaced by PhysicalAddress.None; that assignment re-enters this
                // callback, and None's empty byte array formats as an empty Text.
                if (user.MacAddress == null)
                {
                    user.MacAddress = PhysicalAddress.None;
                }

                // With the flag up, the MacAddress assignment in OnTextPropertyChanged's
                // validation returns early from this callback, so the round trip ends after one
                // pass.
                user.isSettingText = true;
                user.Text = string.Join(":", user.MacAddress.GetAddressBytes().Select(b => b.ToString("X2")));
                user.isSettingText = false;
            }
        }

        public static readonly DependencyProperty IsLastProperty =
            DependencyProperty.Register("IsLast", typeof(bool), typeof(MacAddressControl),
                new FrameworkPropertyMetadata(false));


        public bool IsLast
        {
            get => (bool)GetValue(IsLastProperty);
            set => SetValue(IsLastProperty, value);
        }

        /// <summary>
        /// Shift+Tab from the first part leaves the control backwards; Tab, the period key or the
        /// numpad decimal key jump to the second part. Modifiers must be exactly Shift, so Tab with
        /// Ctrl+Shift takes the forward branch. Other keys go to TextBoxPreviewKeyUp, with this box
        /// as its own previous part so Left at the start stays here.
        /// </summary>
        private void TxtboxFirstPartPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (Keyboard.Modifiers == ModifierKeys.Shift && e.Key == Key.Tab)
            {
                MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                e.Handled = true;
            }
            else if ((e.Key == Key.Tab || e.Key == Key.OemPeriod || e.Key == Key.Decimal))
            {
                txtboxSecondPart.Focus();
                e.Handled = true;
            }
            else
            {
                TextBoxPreviewKeyUp(txtboxFirstPart, txtboxFirstPart, txtboxSecondPart, e);
            }
        }

        /// <summary>
        /// Same scheme as the first part: Shift+Tab goes back one part; Tab, period or numpad
        /// decimal go forward one part; any other key goes to TextBoxPreviewKeyUp with the
        /// neighbouring boxes.
        /// </summary>
        private void TxtboxSecondPartPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (Keyboard.Modifiers == ModifierKeys.Shift && e.Key == Key.Tab)
            {
                txtboxFirstPart.Focus();
                e.Handled = true;
            }
            else if ((e.Key == Key.Tab || e.Key == Key.OemPeriod || e.Key == Key.Decimal))
            {
                txtboxThirdPart.Focus();
                e.Handled = true;
            }
            else
            {
                TextBoxPreviewKeyUp(txtboxSecondPart, txtboxFirstPart, txtboxThirdPart, e);
            }
        }

        private void TxtboxThirdPartPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (Keyboard.Modifiers == ModifierKeys.Shift && e.Key == Key.Tab)
            {
                txtboxSecondPart.Focus();
                e.Handled = true;
            }
            else if ((e.Key == Key.Tab || e.Key == Key.OemPeriod || e.Key == Key.Decimal))
            {
                txtboxFourthPart.Focus();
                e.Handled = true;
            }
            else
            {
                TextBoxPreviewKeyUp(txtboxThirdPart, txtboxSecondPart, txtboxFourthPart, e);
            }
        }

        private void TxtboxFourthPartPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (Keyboard.Modifiers == ModifierKeys.Shift && e.Key == Key.Tab)
            {
                txtboxThirdPart.Focus();
                e.Handled = true;
            }
            else if ((e.Key == Key.Tab || e.Key == Key.OemPeriod || e.Key == Key.Decimal))
            {
                txtboxFifthPart.Focus();
                e.Handled = true;
            }
            else
            {
                TextBoxPreviewKeyUp(txtboxFourthPart, txtboxThirdPart, txtboxFifthPart, e);
            }
        }

        private void TxtboxFifthPartPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (Keyboard.Modifiers == ModifierKeys.Shift && e.Key == Key.Tab)
            {

                txtboxFourthPart.Focus();
                e.Handled = true;
            }
            else if ((e.Key == Key.Tab || e.Key == Key.OemPeriod || e.Key == Key.Decimal))
            {
                txtboxSixthPart.Focus();
                e.Handled = true;
            }
            else
            {
                TextBoxPreviewKeyUp(txtboxFifthPart, txtboxFourthPart, txtboxSixthPart, e);
            }
        }

        /// <summary>
        /// Mirror of the first part at the other end: Tab, period or decimal leave the control
        /// forwards, and this box is passed as its own next part, so Right or a third digit at the
        /// end does not move focus.
        /// </summary>
        private void TxtboxSixthPartPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (Keyboard.Modifiers == ModifierKeys.Shift && e.Key == Key.Tab)
            {

                txtboxFifthPart.Focus();
                e.Handled = true;
            }
            else if ((e.Key == Key.Tab || e.Key == Key.OemPeriod || e.Key == Key.Decimal))
            {
                MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
            else
            {
                TextBoxPreviewKeyUp(txtboxSixthPart, txtboxFifthPart, txtboxSixthPart, e);
            }
        }

        /// <summary>
        /// Handles caret-driven navigation for any part. Left with the caret at position 0 moves to
        /// the previous part with its caret at the end. At the end of the text, Right moves to the
        /// next part and is swallowed. A hex key typed into a part that already holds two
        /// characters moves to the next part and selects all of it, so typing carries on there; the
        /// last part selects its own text instead.
        /// </summary>
        private void TextBoxPreviewKeyUp(TextBox source, TextBox previous, TextBox next, KeyEventArgs e)
        {
            if (e.Key != Key.Tab && e.Key != Key.OemPeriod)
            {
                // hex covers top-row digits, numpad digits and the A to F letter keys, whatever
                // modifiers are held.
                var hex = ((e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || (e.Key >= Key.A && e.Key <= Key.F));
                // An empty part skips all of this, so arrow keys in an empty box do not change
                // parts.
                if (!string.IsNullOrEmpty(source.Text))
                {
                    var caretPos = source.CaretIndex;
                    var textLen = source.Text.Length;
                    if (e.Key == Key.Left && caretPos == 0)
                    {
                        e.Handled = true;
                        // The first and last parts pass themselves as previous or next, and Equals
                        // keeps them from refocusing themselves.
                        if (!Equals(previous, source))
                        {
                            previous.Focus();
                            previous.CaretIndex = previous.Text.Length;
                        }
                    }

                    if (caretPos == textLen)
                    {
                        if (e.Key == Key.Right || (hex && source.Text.Length == 2))
                        {
                            if (!Equals(next, source))
                            {
                                next.Focus();
                            }

                            if (hex)
                            {
                                next.SelectAll();
                            }
                            else
                            {
                                // Only Right is swallowed, so the caret stays put; a hex key still
                                // reaches the text box.
                                e.Handled = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a part to the following one; the sixth hands focus to the next element after the
        /// control.
        /// </summary>
        private void MoveFocusToNextPart(TextBox currentTxtBox)
        {
            if (currentTxtBox.Equals(txtboxFirstPart))
            {
                txtboxSecondPart.Focus();
            }
            else if (currentTxtBox.Equals(txtboxSecondPart))
            {
                txtboxThirdPart.Focus();
            }
            else if (currentTxtBox.Equals(txtboxThirdPart))
            {
                txtboxFourthPart.Focus();
            }
            else if (currentTxtBox.Equals(txtboxFourthPart))
            {
                txtboxFifthPart.Focus();
            }
            else if (currentTxtBox.Equals(txtboxFifthPart))
            {
                txtboxSixthPart.Focus();
            }
            else if (currentTxtBox.Equals(txtboxSixthPart))
            {
                MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// Selecting all on focus lets a typed digit replace the part. IsLast records whether the
        /// sixth part holds focus, and TxtboxSixthPartLostFocus clears it.
        /// </summary>
        private void TextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox txtBox)
            {
                IsLast = Equals(txtBox, txtboxSixthPart);
                txtBox.SelectAll();
            }
        }

        /// <summary>
        /// A click on a part that does not yet own keyboard focus is swallowed and turned into a
        /// focus change, so TextBoxGotFocus selects the whole part instead of the click placing the
        /// caret; later clicks behave normally.
        /// </summary>
        private void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            if (sender is TextBox txtBox)
            {
                if (!txtBox.IsKeyboardFocusWithin)
                {
                    e.Handled = true;
                    txtBox.Focus();
                }
            }
        }

        private void TxtboxSixthPartLostFocus(object sender, RoutedEventArgs e)
        {
            IsLast = false;
        }

        public void SetFirstFocus()
        {
            txtboxFirstPart.Focus();
        }

        /// <summary>
        /// Selects the first part's text without moving focus.
        /// </summary>
        public void SetFirstSelection()
        {
            txtboxFirstPart.SelectAll();
        }

        /// <summary>
        /// GotFocus also bubbles up from the parts; the IsFocused checks in SetFocus make it do
        /// nothing then.
        /// </summary>
        private void MacControlGotFocus(object sender, RoutedEventArgs e)
        {
            SetFocus(null);
        }

        /// <summary>
        /// Pulls focus into the first part when none of the six parts has it, e.g. when the control
        /// itself receives focus. With a key event, the key's enum name (Key.A gives "A") replaces
        /// the first part and the caret moves to its end.
        /// </summary>
        private void SetFocus(KeyEventArgs e)
        {
            if (!txtboxFirstPart.IsFocused && !txtboxSecondPart.IsFocused && !txtboxThirdPart.IsFocused && !txtboxFourthPart.IsFocused && !txtboxFifthPart.IsFocused && !txtboxSixthPart.IsFocused)
            {
                SetFirstFocus();
                SetFirstSelection();
                if (e != null)
                {
                    txtboxFirstPart.Text = e.Key.ToString();
                    txtboxFirstPart.Select(txtboxFirstPart.Text.Length, 0);
                }
            }
        }
        /// <summary>
        /// Copies the selected text of each part whose IsSelectionActive is true, concatenated with
        /// no separators; when that yields nothing, it copies the full Text, e.g.
        /// "0A:1B:2C:3D:4E:5F".
        /// </summary>
        private void OnCopyCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var first = txtboxFirstPart.IsSelectionActive ? txtboxFirstPart.SelectedText : string.Empty;
            var second = txtboxSecondPart.IsSelectionActive ? txtboxSecondPart.SelectedText : string.Empty;
            var third = txtboxThirdPart.IsSelectionActive ? txtboxThirdPart.SelectedText : string.Empty;
            var fourth = txtboxFourthPart.IsSelectionActive ? txtboxFourthPart.SelectedText : string.Empty;
            var fifth = txtboxFifthPart.IsSelectionActive ? txtboxFifthPart.SelectedText : string.Empty;
            var sixth = txtboxSixthPart.IsSelectionActive ? txtboxSixthPart.SelectedText : string.Empty;

            var cpyValue = first + second + third + fourth + fifth + sixth;
            if (string.IsNullOrEmpty(cpyValue))
            {
                Clipboard.SetDataObject(Text);
            }
            else
            {
                Clipboard.SetDataObject(cpyValue);
            }
        }

        /// <summary>
        /// A clipboard string with six colon- or hyphen-separated pieces replaces Text, which
        /// refills every part. Anything else goes into the box that raised the command, as its
        /// first piece or as the whole string when it has no separator, e.g. "aa:bb" puts "aa"
        /// there.
        /// </summary>
        public void OnPasteCommand(object sender, ExecutedRoutedEventArgs e)
        {
            if (Clipboard.ContainsText())
            {
                var txt = Clipboard.GetText();
                if (!string.IsNullOrEmpty(txt))
                {
                    var tmp = txt.Split(new[] { ':', '-' });
                       if (tmp.Length == 6)
                    {
                        Text = Clipboard.GetText();
                    }
                    else
                    {
                        if (sender is TextBox txtBox)
                        {
                            txtBox.Text = tmp[0];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps Copy and Paste enabled at all times and marks the query handled, so it goes no
        /// further up the tree.
        /// </summary>
        private void BindingCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        /// <summary>
        /// Runs for key releases anywhere inside the control; the released key is typed into the
        /// first part only when no part had focus.
        /// </summary>
        private void MacControlPreviewKeyUp(object sender, KeyEventArgs e)
        {
            SetFocus(e);
        }

        private void MacControlGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            SetFocus(null);
        }
    }
}
