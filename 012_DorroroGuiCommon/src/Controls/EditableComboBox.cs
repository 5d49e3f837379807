/*
 * A ComboBox that keeps the text box named PART_EditableTextBox from its template, so that
 * SetCaret can focus it and select its whole text.
 */
using System.Windows.Controls;

namespace Dorroro.Gui.Common.Controls
{
    public class EditableComboBox : ComboBox
    {
        private TextBox editableTextBox;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            var textBox = GetTemplateChild("PART_EditableTextBox") as TextBox;
            // The field is only overwritten when the template supplies a TextBox with that name.
            // Until then it stays null.
            if (textBox != null)
            {
                this.editableTextBox = textBox;
            }
        }

        public void SetCaret()
        {
            // Before a template has been applied the call does nothing.
            if (this.editableTextBox != null)
            {
                this.editableTextBox.Focus();
                this.editableTextBox.CaretIndex = 0;
                this.editableTextBox.SelectionStart = 0;
                // The selection runs from 0 to the text length, so the whole text is selected and
                // typing replaces it.
                this.editableTextBox.SelectionLength = this.editableTextBox.Text.Length;
            }
        }
    }
}
